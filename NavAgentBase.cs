// The common fighting and walking of a unit: attacks the closest enemy it can hurt when in range, moves toward it when in sight, otherwise marches on the enemy tower.
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Units;

/// <summary>
/// Subclasses supply the actual movement through MoveTo and Stand; each frame Update here decides
/// whether to attack, chase, march or stand.
/// </summary>
public abstract class NavAgentBase : MonoBehaviour
{
	public float AttackDistance = 2;
	public float SightDistance = 20;
	public float StopDistance = 1;
	public float speed = 3.5f;
	/// <summary>
	/// Seconds until the next attack, set from the value PerformAttack returns.
	/// </summary>
	public float attackCooldown;

	/// <summary>
	/// Finds the tower of the team.
	/// </summary>
	public static GameObject FindFortress(string team)
	{
		// Returns the first match, or null once that team's tower is no longer alive.
		foreach (DestroyableObjectScript destroyableObject in DestroyableObjectScript.AliveDestroyableObjects)
		{
			if (destroyableObject.Team == team && destroyableObject.GetComponent<MainBuildingScript>() != null)
			{
				return destroyableObject.gameObject;
			}
		}

		return null;
	}

	protected abstract void MoveTo(Vector3 destination, float stopDistance);

	protected abstract void Stand();

	void Update()
	{
		DestroyableObjectScript self = this.GetComponent<DestroyableObjectScript>();
		UnitScript unit = this.GetComponent<UnitScript>();
		// A unit owned by the other machine is driven there, not here.
		if (PlayHelper.Instance.IsRemote(self))
		{
			return;
		}

		if (unit.IsDead || MainLogic.IsGameOver)
		{
			this.Stand();
			return;
		}

		this.attackCooldown = Mathf.Max(0, this.attackCooldown - Time.deltaTime);

		DestroyableObjectScript target = null;
		// Starting at SightDistance means only enemies strictly closer than that can become the
		// target.
		float closestDistance = this.SightDistance;
		foreach (DestroyableObjectScript enemy in DestroyableObjectScript.AliveDestroyableObjects)
		{
			// Skips allies, the dead, enemies this unit can't damage, and flying enemies when this
			// unit fights in melee.
			if (enemy.Team == self.Team || enemy.IsDead || unit.GetDamagePerSecond(enemy) <= 0 || (unit.IsMelee && enemy.GetComponent<FlyingNavAgentScript>() != null))
			{
				continue;
			}

			float distance = (enemy.transform.position - this.transform.position).magnitude;
			if (distance < closestDistance)
			{
				target = enemy;
				closestDistance = distance;
			}
		}

		// An enemy strictly inside AttackDistance makes the unit stop and attack once its cooldown
		// is over. With AttackDistance 2, an enemy 1.5 away is attacked.
		if (target != null && closestDistance < this.AttackDistance)
		{
			this.Stand();
			if (this.attackCooldown <= 0)
			{
				this.attackCooldown = unit.PerformAttack(target);
			}
		}
		else if (!unit.IsNavigating)
		{
			// A unit that isn't navigating stands still unless an enemy is within attack range.
			this.Stand();
		}
		else if (target != null)
		{
			this.MoveTo(target.transform.position, this.StopDistance);
		}
		else
		{
			// The enemy tower belongs to whichever of Blue and Red is not this unit's team.
			GameObject fortress = FindFortress(self.Team == "Blue" ? "Red" : "Blue");
			if (fortress != null)
			{
				this.MoveTo(fortress.transform.position, this.StopDistance);
			}
		}
	}
}
