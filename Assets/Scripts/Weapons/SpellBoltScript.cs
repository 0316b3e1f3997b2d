/*
 * Moves a projectile toward Target at BoltSpeed each frame and resolves the impact when the next
 * step would pass the aim point. On impact, the bolt stops its particles. Only the owner (or any
 * instance outside network play) applies damage, while every instance spawns the impact effect and
 * sound. The bolt then destroys itself after ImpactCoolDownTime. Target, Attacker and
 * IsWaitingForStart reach other peers through OnSerializeNetworkView, and SetSpellBoltData sets
 * the first Attacker and Target.
 */
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Units;
using UnityEngine;

namespace Assets.Scripts.Weapons
{
	public class SpellBoltScript : MonoBehaviour
	{
		public DestroyableObjectScript Target;
		public DestroyableObjectScript Attacker;
		public DamageBonus[] DamageBonuses;
		
		public int AttackPower = 1;

		public float BoltSpeed = 10.0f;
		public GameObject ImpactObject;
		public AudioClip ImpactAudio;
		public bool UseStickyImpactObject;
		public bool ImpactOnBounds = true;
		public float ImpactObjectLifetime = 3.0f;
		public float DamageTime;
		/// <summary>
		/// While true, Update holds the bolt in place. The flag is also serialized to remote
		/// copies.
		/// </summary>
		public bool IsWaitingForStart;

		public float ImpactCoolDownTime = 1.0f;

		private Vector3 storedTargetPos;

		private Vector3 previousForward;
		private bool isDestroying = false;

		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			// A remote copy does nothing until the stream has supplied an attacker or a target.
			if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine && Attacker == null && Target == null)
				return;

			if (isDestroying)
				return;

			if (IsWaitingForStart)
				return;

			if (Target == null)
			{
				// Destroy takes effect at the end of the frame, so the rest of Update still runs
				// and aims at storedTargetPos.
				Destroy(gameObject);
			}

			Vector3 targetPos;
			float bounds = 0;
			if (Target != null)
			{
				Collider targetCollider = Target.GetComponent<Collider>();
				if (targetCollider != null && ImpactOnBounds)
				{
					targetPos = targetCollider.bounds.center;
					// bounds is the horizontal radius of the collider's box: extents x 3 and z 4
					// give 5.
					bounds = Mathf.Sqrt(targetCollider.bounds.extents.x * targetCollider.bounds.extents.x + targetCollider.bounds.extents.z * targetCollider.bounds.extents.z);
				}
				else
				{
					targetPos = Target.transform.position;
				}
				storedTargetPos = targetPos;
			}
			else
			{
				targetPos = storedTargetPos;
			}
			// The aim point is pulled back from the center by bounds along the previous travel
			// direction, so the bolt hits the collider's edge. On the first frame previousForward
			// is zero and no pullback happens.
			Vector3 curForward = targetPos - previousForward.normalized * bounds - transform.position;
			Vector3 effectStep = transform.position + curForward.normalized * BoltSpeed * Time.deltaTime;
			Vector3 remainingVector = targetPos - effectStep;

			// Passed the target
			if (Vector3.Dot(curForward, remainingVector) < 0)
			{
				Destroy(gameObject, ImpactCoolDownTime);
				isDestroying = true;
				ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem ps in particleSystems)
				{
					ps.enableEmission = false;
				}

				if (Target != null)
				{
					if (!PlayHelper.Instance.IsNetworkPlay || networkView.isMine)
					{
						// Do the attack
						Target.DoAttack(Attacker, AttackPower, DamageBonuses, DamageTime);
					}

					if (ImpactObject != null)
					{
						// The impact effect faces back along the bolt's last travel direction,
						// flattened to the horizontal plane.
						GameObject go = Instantiate(ImpactObject, transform.position, Quaternion.LookRotation(new Vector3(-previousForward.x, 0, -previousForward.z), new Vector3(0, 1, 0))) as GameObject;
						PlayHelper.Instance.UnifiedDestroy(go, ImpactObjectLifetime);

						if (UseStickyImpactObject && go != null && Target != null)
						{
							// A sticky impact is parented to the target, so it follows the target
							// while it lives.
							go.transform.parent = Target.transform;
						}
						if (ImpactAudio != null)
						{
							GetComponent<AudioSource>().PlayOneShot(ImpactAudio);
						}
					}
				}
			}
			else
			{
				// previousForward is only updated on moving frames, so the impact faces the last
				// real travel direction.
				previousForward = curForward;
				transform.position = effectStep;
			}
		}

		/// <summary>
		/// The writer and reader must serialize the same fields in the same order. Null references
		/// are sent as unassigned ids. On reading, an unassigned id clears the field, but an id
		/// that cannot be found leaves the current value in place.
		/// </summary>
		void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
		{
			if (stream.isWriting)
			{
				NetworkViewID targetId = NetworkViewID.unassigned;
				NetworkViewID attackerId = NetworkViewID.unassigned;
				if (Target != null)
				{
					targetId = Target.networkView.viewID;
				}
				if (Attacker != null)
				{
					attackerId = Attacker.networkView.viewID;
				}
				stream.Serialize(ref targetId);
				stream.Serialize(ref attackerId);
				stream.Serialize(ref IsWaitingForStart);
			}
			else
			{
				NetworkViewID targetId = NetworkViewID.unassigned;
				NetworkViewID attackerId = NetworkViewID.unassigned;
				stream.Serialize(ref targetId);
				stream.Serialize(ref attackerId);
				stream.Serialize(ref IsWaitingForStart);
				if (targetId != NetworkViewID.unassigned)
				{
					NetworkView targetView = NetworkView.Find(targetId);
					if (targetView != null)
						Target = targetView.GetComponent<DestroyableObjectScript>();
				}
				else
				{
					Target = null;
				}
				if (attackerId != NetworkViewID.unassigned)
				{
					NetworkView attackerView = NetworkView.Find(attackerId);
					if (attackerView != null)
						Attacker = attackerView.GetComponent<DestroyableObjectScript>();
				}
				else
				{
					Attacker = null;
				}
			}
		}

		public static void SetSpellBoltData(NetworkViewID spellBoltId, NetworkViewID attackerId, NetworkViewID targetId)
		{
			// Resolves all three view ids on this peer. Each must be found, because the lookups
			// are used directly.
			SpellBoltScript spellBolt = NetworkView.Find(spellBoltId).GetComponent<SpellBoltScript>();
			DestroyableObjectScript attacker = NetworkView.Find(attackerId).GetComponent<DestroyableObjectScript>();
			DestroyableObjectScript target = NetworkView.Find(targetId).GetComponent<DestroyableObjectScript>();
			spellBolt.Attacker = attacker;
			spellBolt.Target = target;
		}

		/// <summary>
		/// Sets the references locally. On network play it also sends the bolt, attacker and target
		/// view ids to the other peers through an RPC named SetSpellBoltData, so both arguments
		/// need network views there.
		/// </summary>
		internal void SetSpellBoltData(NetworkView instantiatingNetworkView, DestroyableObjectScript attacker, DestroyableObjectScript attackedEnemy)
		{
			Attacker = attacker;
			Target = attackedEnemy;

			if (PlayHelper.Instance.IsNetworkPlay)
			{
				instantiatingNetworkView.RPC("SetSpellBoltData", RPCMode.Others, this.networkView.viewID, attacker.networkView.viewID, Target.networkView.viewID);
			}
		}
	}
}
