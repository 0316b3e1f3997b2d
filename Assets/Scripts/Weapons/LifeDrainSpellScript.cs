/*
 * Drains life from a target once, then draws a wobbling beam toward it until the effect fades out.
 * On start, only the owning instance (or any instance outside network play) applies damage, and it
 * heals the attacker by half of the damage that could land. Each frame, every child LineRenderer
 * is reshaped from a point on DrainEmittingObject to the target's collider center. The beam width
 * follows a half sine over EmitTime. After that, StopEmitter turns off particle emission and
 * destroys the object after CoolDownTime.
 */
using Assets.Scripts.Units;
using UnityEngine;

namespace Assets.Scripts.Weapons
{
	public class LifeDrainSpellScript : MonoBehaviour
	{
		public int AttackPower = 25;
		public DestroyableObjectScript Attacker;
		public DestroyableObjectScript Target;
		public Assets.Scripts.CombatSystem.DamageBonus[] DamageBonuses;

		public float EmitTime = 0.9f;
		public float CoolDownTime = 2.0f;

		public GameObject DrainEmittingObject;
		public Vector3 DrainEmittingPoint;

		private float timeSinceAttack;
		private bool isDestroying = false;

		// Use this for initialization
		void Start()
		{
			if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine)
				return;

			if (Target != null)
			{
				// The computed damage is clamped between zero and the target's current hit points,
				// so overkill gives no extra healing: with 10 HP left and 25 computed damage,
				// actualDamage is 10.
				int actualDamage = Mathf.Max(0, Mathf.Min(Target.HitPoints, CombatSystem.CombatSystem.CalculateDamage(Attacker, AttackPower, DamageBonuses)));
				Target.DoAttack(Attacker, AttackPower, DamageBonuses, 0);
				// The attacker heals by half the clamped damage, truncated to an int and capped at
				// MaxHitPoints: 15 damage gives 7 HP.
				Attacker.HitPoints = Mathf.Min(Attacker.MaxHitPoints, (int)(Attacker.HitPoints + actualDamage * 0.5f));
			}
		}
		
		// Update is called once per frame
		void Update()
		{
			timeSinceAttack += Time.deltaTime;
			// isDestroying makes StopEmitter run only once, even though the time check stays true
			// every later frame.
			if (timeSinceAttack > EmitTime && !isDestroying)
			{
				StopEmitter();
			}

			if (Target != null)
			{
				int numberOfNodes = 13;
				LineRenderer[] lineRenderers = GetComponentsInChildren<LineRenderer>();
				foreach (LineRenderer lineRenderer in lineRenderers)
				{
					lineRenderer.SetVertexCount(numberOfNodes + 1);
					Vector3 sourcePos = DrainEmittingObject.transform.position + DrainEmittingObject.transform.rotation * DrainEmittingPoint;
					Vector3 targetPos = Target.transform.position;
					Collider targetCollider = Target.GetComponent<Collider>();
					if (targetCollider != null)
						targetPos = targetCollider.bounds.center;

					Vector3 lightningDir = targetPos - sourcePos;

					for (int node = 0; node <= numberOfNodes; node++)
					{
						Vector3 pos = sourcePos + node * lightningDir / numberOfNodes;
						// The two endpoints stay on the source and target. Interior nodes sway
						// along the object's up axis, scaled by the sine of their distance from
						// the source.
						if (node != 0 && node != numberOfNodes)
						{
							float multiplier = Mathf.Sin((pos - sourcePos).magnitude);
							pos += gameObject.transform.up * Mathf.Sin(Time.time*25 + node*0.26f) * 0.3f * multiplier;
						}
						lineRenderer.SetPosition(node, pos);
					}

					float diffFactor = timeSinceAttack/EmitTime;
					// Width rises from 0 to 0.5 at half of EmitTime and back to 0 at EmitTime.
					// Later frames force 0, because the sine would turn negative.
					float mult = Mathf.Sin(Mathf.PI * diffFactor) * 0.5f;
					if (timeSinceAttack > EmitTime)
						mult = 0;
					lineRenderer.SetWidth(mult, mult);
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
			// Shrinking EmitTime to the elapsed time means the next Update finds timeSinceAttack
			// past it, so the width drops to zero at once.
			EmitTime = Mathf.Min(timeSinceAttack, EmitTime);
			StopEmitter();
		}
	}
}
