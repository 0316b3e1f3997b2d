// The hit points of a unit, portal or tower: takes the weapons' damage (at once or over time), keeps its shield and dies.
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Achievements;
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Units;

public class DestroyableObjectScript : MonoBehaviour
{
	/// <summary>
	/// The objects not dead yet. Replaced rather than changed, so that a death while a caller walks through it does no harm.
	/// </summary>
	public static List<DestroyableObjectScript> AliveDestroyableObjects = new List<DestroyableObjectScript>();

	public string Team;
	public int HitPoints = 100;
	public int MaxHitPoints = 100;
	public float ShieldTime;

	public bool IsDead
	{
		get;
		private set;
	}

	private class DamageOverTime
	{
		public float Damage;
		public float Time;
	}

	/// <summary>
	/// At most one running damage-over-time per attacker. A new one from the same attacker replaces
	/// it.
	/// </summary>
	private Dictionary<DestroyableObjectScript, DamageOverTime> damagesOverTime = new Dictionary<DestroyableObjectScript, DamageOverTime>();
	/// <summary>
	/// Fraction of a hit point carried between frames, because HitPoints is an int.
	/// </summary>
	private float pendingDamage;

	void Awake()
	{
		// Builds a new list with this object added, keeping the rule that AliveDestroyableObjects
		// is replaced rather than changed.
		AliveDestroyableObjects = new List<DestroyableObjectScript>(AliveDestroyableObjects) { this };
	}

	void Update()
	{
		// Keeps going below zero. Only a value above zero matters, in DoAttack.
		this.ShieldTime -= Time.deltaTime;

		// Walks a copy of the keys because the loop removes finished entries, and TakeDamage can
		// kill this object partway.
		foreach (DestroyableObjectScript attacker in new List<DestroyableObjectScript>(this.damagesOverTime.Keys))
		{
			if (this.IsDead)
			{
				return;
			}

			DamageOverTime damageOverTime = this.damagesOverTime[attacker];
			// Keeps the rate constant. For example, Damage 30 over Time 3 with deltaTime 0.5 deals
			// 5, leaving 25 over 2.5. The clamp makes the last frame deal exactly the rest.
			float step = Mathf.Min(Time.deltaTime, damageOverTime.Time);
			float damage = damageOverTime.Damage * step / damageOverTime.Time;
			damageOverTime.Damage -= damage;
			damageOverTime.Time -= step;
			if (damageOverTime.Time <= 0)
			{
				this.damagesOverTime.Remove(attacker);
			}

			this.pendingDamage += damage;
			// Only the whole part is applied. For example, pending 2.7 applies 2 and keeps 0.7 for
			// later frames.
			int hit = (int)this.pendingDamage;
			this.pendingDamage -= hit;
			this.TakeDamage(attacker, hit);
		}
	}

	void OnDestroy()
	{
		this.LeaveAliveList();
	}

	/// <summary>
	/// A click on one of the local player's own portals or units selects it, unless a construction site or a button has taken the click.
	/// </summary>
	void OnMouseDown()
	{
		if (!MainLogic.ClickHasBeenHandled && this.Team == MainLogic.Instance.Player.Team && (this.GetComponent<SpawnBuildingScript>() != null || this.GetComponent<NavAgentBase>() != null))
		{
			MainLogic.Instance.SelectedObject = this.gameObject;
			MainLogic.ClickHasBeenHandled = true;
		}
	}

	/// <summary>
	/// Takes an attack's damage: at once, or with a damage time spread over that many seconds (replacing the attacker's attack still running).
	/// </summary>
	public void DoAttack(DestroyableObjectScript attacker, int attackPower, DamageBonus[] damageBonuses, float damageTime = 0)
	{
		// Hits during a shield are dropped, not queued. Dead objects ignore them too.
		if (this.IsDead || this.ShieldTime > 0)
		{
			return;
		}

		int damage = CombatSystem.CalculateDamage(this, attackPower, damageBonuses);
		if (damageTime > 0)
		{
			// Any undealt rest of this attacker's earlier damage-over-time is lost.
			this.damagesOverTime[attacker] = new DamageOverTime { Damage = damage, Time = damageTime };
		}
		else
		{
			this.TakeDamage(attacker, damage);
		}

		UnitScript unit = this.GetComponent<UnitScript>();
		// The hit reaction plays only on survivors. Units that died got Die instead.
		if (!this.IsDead && unit != null)
		{
			unit.GetHit();
		}
	}

	private void TakeDamage(DestroyableObjectScript attacker, int damage)
	{
		this.HitPoints -= damage;
		// Zero or less counts as dead.
		if (this.HitPoints > 0)
		{
			return;
		}

		// Set first, so the Update loop and later DoAttack calls stop acting on this object.
		this.IsDead = true;
		this.LeaveAliveList();

		// Achievements count only objects not on the local player's team.
		if (this.Team != MainLogic.Instance.Player.Team)
		{
			AchievementAccountant.OnObjectDestroyed(this, attacker != null ? attacker.GetComponent<UnitScript>() : null);
		}

		UnitScript unit = this.GetComponent<UnitScript>();
		if (unit != null)
		{
			unit.Die();
		}
		else
		{
			// Objects without a UnitScript are destroyed at once. Units leave through their own
			// Die.
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Called from both TakeDamage and OnDestroy. On the second call, Remove finds nothing and the
	/// list stays the same.
	/// </summary>
	private void LeaveAliveList()
	{
		List<DestroyableObjectScript> alive = new List<DestroyableObjectScript>(AliveDestroyableObjects);
		alive.Remove(this);
		AliveDestroyableObjects = alive;
	}
}
