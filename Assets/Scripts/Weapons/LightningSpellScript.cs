/*
 * Casts a chain lightning spell. It hits Target at full power, then, depending on Bounces, hits up
 * to two random enemies near the spell at two thirds and one third power. The owning side chooses
 * and damages the chain, then sends the chain to the other peers with the SetLightningSpellData
 * RPC, so every peer holds the same targets list. Each frame, Update draws one jagged polyline
 * through the emitting point and each target in list order, smoothing it against the previous
 * frame. Teardown through StopEmitter matches the life drain spell.
 */
using System.Collections.Generic;
using Assets.Scripts.Units;
using UnityEngine;

namespace Assets.Scripts.Weapons
{
	public class LightningSpellScript : MonoBehaviour
	{
		public int AttackPower = 30;
		public DestroyableObjectScript Attacker;
		public DestroyableObjectScript Target;
		public Assets.Scripts.CombatSystem.DamageBonus[] DamageBonuses;

		/// <summary>
		/// The chain in hit order: the primary target first, then the bounce targets. Update draws
		/// segments in this order.
		/// </summary>
		private List<DestroyableObjectScript> targets = new List<DestroyableObjectScript>();

		public float EmitTime = 0.9f;
		public float DamageDistance = 20.0f;
		public float CoolDownTime = 2.0f;
		public int Bounces = 1;

		public GameObject LightningEmittingObject;
		public Vector3 LightningEmittingPoint;

		private float timeSinceAttack;
		private Vector3[] lightningHistory;
		private bool isDestroying = false;

		// Use this for initialization
		void Start()
		{
			if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine)
				return;

			UnitScript attackerUnit = Attacker.GetComponent<UnitScript>();

			List<DestroyableObjectScript> allObjects = DestroyableObjectScript.AliveDestroyableObjects;
			List<DestroyableObjectScript> targetsInRange = new List<DestroyableObjectScript>();
			foreach (DestroyableObjectScript target in allObjects)
			{
				// Candidates exclude the primary target, allies and the dead. Because && binds
				// tighter than ||, the damage-per-second check applies only when the attacker has
				// a UnitScript.
				if (target == Target || target.Team == Attacker.Team || target.IsDead || attackerUnit != null && attackerUnit.GetDamagePerSecond(target) <= 0)
					continue;

				// Range is measured from the spell's own position, not from the primary target.
				float distance = (target.transform.position - transform.position).magnitude;
				if (distance < DamageDistance)
					targetsInRange.Add(target);
			}
			if (Target != null)
			{
				targets.Add(Target);
				Target.DoAttack(Attacker, AttackPower, DamageBonuses, 0);
			}
			// With Bounces 1 only the primary is hit. The first bounce target is removed from the
			// candidates so the second bounce picks a different one. With AttackPower 30 the hits
			// deal 30, 20 and 10.
			if (targetsInRange.Count > 0 && Bounces >= 2)
			{
				DestroyableObjectScript bounceTarget = targetsInRange[Random.Range(0, targetsInRange.Count)];
				targetsInRange.Remove(bounceTarget);
				targets.Add(bounceTarget);
				bounceTarget.DoAttack(Attacker, (int)(AttackPower * (2.0f / 3.0f)), DamageBonuses, 0);
			}
			if (targetsInRange.Count > 0 && Bounces >= 3)
			{
				DestroyableObjectScript bounceTarget = targetsInRange[Random.Range(0, targetsInRange.Count)];
				targets.Add(bounceTarget);
				// Integer division: 30 / 3 gives 10.
				bounceTarget.DoAttack(Attacker, AttackPower / 3, DamageBonuses, 0);
			}
			if (PlayHelper.Instance.IsNetworkPlay)
			{
				// Slots with no target stay unassigned, and the receiver skips those.
				NetworkViewID targetId = NetworkViewID.unassigned;
				NetworkViewID target1Id = NetworkViewID.unassigned;
				NetworkViewID target2Id = NetworkViewID.unassigned;
				if (Target != null)
				{
					targetId = Target.networkView.viewID;
				}
				if (targets.Count >= 2)
				{
					target1Id = targets[1].networkView.viewID;
				}
				if (targets.Count >= 3)
				{
					target2Id = targets[2].networkView.viewID;
				}
				// The arguments go in the order the RPC handler reads them: spell view, attacker,
				// up to three chain ids, then the emitting point.
				networkView.RPC("SetLightningSpellData", RPCMode.Others, this.networkView.viewID, Attacker.networkView.viewID, targetId, target1Id, target2Id, LightningEmittingPoint);
			}
		}

		/// <summary>
		/// Runs on the other peers and rebuilds the chain from view ids. The first id also becomes
		/// Target, which Update needs in order to draw. If the attacker has a WizardScript, the
		/// beam starts at its staff; otherwise LightningEmittingObject keeps its value.
		/// </summary>
		[RPC]
		private void SetLightningSpellData(NetworkViewID lightningSpellId, NetworkViewID attackerId, NetworkViewID target1Id, NetworkViewID target2Id, NetworkViewID target3Id, Vector3 lightningEmittingPoint)
		{
			LightningSpellScript lightningSpell = NetworkView.Find(lightningSpellId).GetComponent<LightningSpellScript>();
			DestroyableObjectScript attacker = NetworkView.Find(attackerId).GetComponent<DestroyableObjectScript>();
			if (target1Id != NetworkViewID.unassigned)
			{
				NetworkView target1View = NetworkView.Find(target1Id);
				lightningSpell.Target = target1View.GetComponent<DestroyableObjectScript>();
				lightningSpell.targets.Add(target1View.GetComponent<DestroyableObjectScript>());
			}
			if (target2Id != NetworkViewID.unassigned)
			{
				NetworkView target2View = NetworkView.Find(target2Id);
				lightningSpell.targets.Add(target2View.GetComponent<DestroyableObjectScript>());
			}
			if (target3Id != NetworkViewID.unassigned)
			{
				NetworkView target3View = NetworkView.Find(target3Id);
				lightningSpell.targets.Add(target3View.GetComponent<DestroyableObjectScript>());
			}

			lightningSpell.Attacker = attacker;
			lightningSpell.LightningEmittingPoint = lightningEmittingPoint;
			WizardScript wizard = attacker.GetComponent<WizardScript>();
			if (wizard != null)
			{
				lightningSpell.LightningEmittingObject = wizard.StaffObject;
			}
		}

		// Update is called once per frame
		void Update()
		{
			// On network play, remote copies wait here until the RPC has assigned Attacker.
			if (PlayHelper.Instance.IsNetworkPlay && Attacker == null)
				return;

			timeSinceAttack += Time.deltaTime;
			if (timeSinceAttack > EmitTime && !isDestroying)
			{
				StopEmitter();
			}

			if (Target != null)
			{
				// Eight nodes per chain link: two targets give 16 nodes and 17 vertices.
				int numberOfNodes = targets.Count * 8;
				if (lightningHistory == null)
				{
					// Sized from the chain length on the first drawn frame and reused afterwards,
					// so the smoothing below can compare against last frame's points.
					lightningHistory = new Vector3[numberOfNodes + 1];
				}

				Vector3 offsetBasis1 = new Vector3(0, 0, 0);
				Vector3 offsetBasis2 = new Vector3(0, 0, 0);

				LineRenderer[] lineRenderers = GetComponentsInChildren<LineRenderer>();
				foreach (LineRenderer lineRenderer in lineRenderers)
				{
					lineRenderer.SetVertexCount(numberOfNodes + 1);
					// sourcePos starts at the emitting point and is moved to each target in turn,
					// so each segment starts where the previous one ended.
					Vector3 sourcePos = LightningEmittingObject.transform.position + LightningEmittingObject.transform.rotation * LightningEmittingPoint;
					for (int targetIndex = 0; targetIndex < targets.Count; targetIndex++)
					{
						if (targets[targetIndex] == null)
						{
							targets.RemoveAt(targetIndex);
							continue;
						}
						Vector3 targetPos = targets[targetIndex].transform.position;
						Collider targetCollider = targets[targetIndex].GetComponent<Collider>();
						if (targetCollider != null)
							targetPos = targetCollider.bounds.center;

						Vector3 lightningDir = targetPos - sourcePos;
						// Two directions perpendicular to the segment, used for the random jitter
						// of interior nodes.
						Vector3 offsetDir1 = Vector3.Cross(lightningDir, LightningEmittingObject.transform.right).normalized;
						Vector3 offsetDir2 = Vector3.Cross(lightningDir, offsetDir1).normalized;

						// Segment i covers nodes i*N/count through (i+1)*N/count inclusive, so
						// neighboring segments share one node. With N=16 and two targets, the
						// segments cover 0–8 and 8–16, and node 8 is the first target's position
						// from both sides.
						for (int node = targetIndex * numberOfNodes / targets.Count; node <= (targetIndex + 1) * numberOfNodes / targets.Count; node++)
						{
							// The node's fraction along this segment is count*(node-start)/N: in
							// the example above, node 12 sits halfway along the second segment.
							Vector3 pos = sourcePos + targets.Count * (node - targetIndex * numberOfNodes / targets.Count) * lightningDir / numberOfNodes;
							if (node != targetIndex * numberOfNodes / targets.Count && node != (targetIndex + 1) * numberOfNodes / targets.Count)
							{
								pos += offsetBasis1 * 0.9f + offsetDir1 * Random.Range(-11f, 11f) * 0.1f;
								pos += offsetBasis2 * 0.9f + offsetDir2 * Random.Range(-11f, 11f) * 0.1f;
								// Interior nodes jitter up to 1.1 units along each perpendicular.
								// Once a history point exists (nonzero), the position is 80% last
								// frame's point, which calms the flicker.
								if (lightningHistory[node].magnitude > 0)
								{
									pos = lightningHistory[node] * 0.8f + pos * 0.2f;
								}
							}
							lineRenderer.SetPosition(node, pos);
							// Stores the final drawn position, not the raw jittered one, so the
							// smoothing builds up over frames.
							lightningHistory[node] = pos;
						}

						sourcePos = targetPos;
					}
				}
			}

		}

		public void StopEmitter()
		{
			Destroy(gameObject, CoolDownTime);
			isDestroying = true;
			ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in particleSystems)
			{
				ps.enableEmission = false;
			}
		}

		public void AbortAttack()
		{
			// Shrinking EmitTime to the elapsed time makes the spell count as finished.
			EmitTime = Mathf.Min(timeSinceAttack, EmitTime);
			StopEmitter();
		}
	}
}
