/*
 * Drives a kamikaze unit. On the owning instance, Update starts the dash animation when
 * PerformAttack arms an attack, waits 1 s, then flies straight at the target's collider center at
 * 10 units per second. Once the eye comes within 1 unit of that point or would pass it, it spawns
 * an explosion, damages every living object of another team within BlastRadius, and dies. If the
 * target is lost, AbortAttack returns it to flying. Start applies the level bonuses to attack
 * power, blast radius and hit points.
 */
using Assets.Scripts;
using Assets.Scripts.CombatSystem;
using System.Collections.Generic;
using UnityEngine;

///<summary>
///Handles States of Evil Eye, and performs Dash Movements, collision detection and explosion
///</summary>

public class EvilEyeScript : Assets.Scripts.Units.UnitScript
{
    #region Constants

    private const string FlyState = "flyForward";
    private const string AttackState = "dashForward";
    private const string DieState = "death";
    private const string GetHitState = "getHit";

    #endregion

    #region Attributes

    public Animation Animation;
    /// <summary>
    /// Level 1 adds Level1AttackPowerBonus to this value in Start.
    /// </summary>
    public int AttackPower = 1;
    /// <summary>
    /// Gets or sets the bonuses in combat.
    /// </summary>
    /// <value>The damage bonuses.</value>
    public DamageBonus[] DamageBonuses;
    /// <summary>
    /// Compared against the distance between the eye's position and each object's transform
    /// position.
    /// </summary>
    public float BlastRadius = 6.0f;
    public float AttackCoolDownTime = 10.0f;
    public int Level1AttackPowerBonus = 35;
    public int Level2BlastRadiusBonus = 4;
    public int Level3BlastRadiusBonus = 5;

    public GameObject ExplodeObject;

    /// <summary>
    /// Advances only while an attack is in progress; AbortAttack resets it to 0.
    /// </summary>
    public float timeSinceAttack = 0;

    public DestroyableObjectScript attackedEnemy = null;

    // 0: no attack
    // 1: attack is started
    // 2: aiming/attacking
    public int attackState = 0;

    /// <summary>
    /// Holds the most recent aim point computed during the dash.
    /// </summary>
    private Vector3 storedTargetPos;

    #endregion

    #region Properties

    public override string UnlockableFeatureName
    {
        get
        {
            return Unlockables.EvilEye.FeatureName;
        }
    }

    public override bool IsNavigating
    {
        get
        {
            // Navigation stops whenever a living target is set, including during the wind-up and
            // the dash.
            return attackedEnemy == null || attackedEnemy.IsDead;
        }
    }

    public override bool CanBeUpgradedToLevel1
    {
        get
        {
            return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.EvilEyeLevel1.FeatureName);
        }
    }

    public override bool CanBeUpgradedToLevel2
    {
        get
        {
            return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.EvilEyeLevel2.FeatureName);
        }
    }

    public override bool CanBeUpgradedToLevel3
    {
        get
        {
            return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.EvilEyeLevel3.FeatureName);
        }
    }

    public override Unlockables.UnlockableFeature Level1Upgrade
    {
        get
        {
            return Unlockables.EvilEyeLevel1;
        }
    }

    public override Unlockables.UnlockableFeature Level2Upgrade
    {
        get
        {
            return Unlockables.EvilEyeLevel2;
        }
    }

    public override Unlockables.UnlockableFeature Level3Upgrade
    {
        get
        {
            return Unlockables.EvilEyeLevel3;
        }
    }

    #endregion

    #region MonoBehavior methods

    void Start()
    {
        if (PlayHelper.Instance.IsNetworkPlay)
        {
            Animation.cullingType = AnimationCullingType.AlwaysAnimate; // necessary because of network syncing
        }

        if (Level >= 1) // Level1
        {
            // The level bonuses are cumulative; with the defaults, a level 3 eye has AttackPower
            // 36 and BlastRadius 6 + 4 + 5 = 15.
            AttackPower += Level1AttackPowerBonus;

        }
        if (Level >= 2) // Level2
        {
            BlastRadius += Level2BlastRadiusBonus;
        }
        if (Level >= 3) // Level3
        {
            BlastRadius += Level3BlastRadiusBonus;
            DestroyableObjectScript destroyableObject = GetComponent<DestroyableObjectScript>();
            if (destroyableObject != null)
            {
                // Level 3 triples hit points; for example, 40/40 becomes 120/120.
                destroyableObject.HitPoints *= 3;
                destroyableObject.MaxHitPoints *= 3;
            }
        }
    }

    void Update()
    {
        if (IsDead)
            return;

        if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine) // skip logic when not the owner of this network view
            return;

        // The timer is not reset when an attack starts, so it relies on AbortAttack having set it
        // to 0.
        if (attackState != 0)
        {
            timeSinceAttack += Time.deltaTime;
        }

        // face the enemy
        if (attackState != 0 && attackedEnemy != null)
        {
            // The Y components are zeroed so the eye only yaws toward the target and keeps level.
            var desiredDirection = (new Vector3(attackedEnemy.transform.position.x, 0, attackedEnemy.transform.position.z) - new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z));
            gameObject.transform.rotation = Quaternion.LookRotation(desiredDirection, new Vector3(0, 1, 0));
        }

        if (attackState == 1) // initial state
        {
            // State 1 lasts a single frame, starting the dash animation; the flight begins once
            // the timer passes 1 s.
            Animation.CrossFade(AttackState, 0.5f);

            attackState = 2;
        }
        else if (attackState == 2 && timeSinceAttack > 1.0f)
        {

            // A target that disappears or dies during the wind-up ends the attack without
            // exploding.
            if (attackedEnemy == null || attackedEnemy.IsDead)
            {
                AbortAttack();
                return;
            }

            Vector3 targetPos;
            if (attackedEnemy != null)
            {
                // Aims at the collider's bounds center rather than the pivot, so a tall target is
                // hit in its middle.
                var collider = attackedEnemy.GetComponent<Collider>();
                if (collider != null)
                {
                    targetPos = collider.bounds.center;
                }
                else
                {
                    targetPos = attackedEnemy.transform.position;
                }
                storedTargetPos = targetPos;
            }
            else
            {
                targetPos = storedTargetPos;
            }

            Vector3 direction = targetPos - transform.position;
            // Moves 10 units per second; at a 0.02 s frame the step is 0.2.
            Vector3 walkVector = direction.normalized * 10.0f * Time.deltaTime;
            Vector3 nextPosition = transform.position + walkVector;
            var remainingDirectionVector = targetPos - nextPosition;

            float distanceToTarget = (targetPos - transform.position).magnitude;
            // A negative dot product means the next step would pass the target. For example, with
            // the target 0.15 ahead and a step of 0.2, the remaining vector points back, so the
            // eye explodes instead of overshooting.
            if (Vector3.Dot(direction, remainingDirectionVector) < 0 || distanceToTarget < 1.0f)
            {
                // explode

                ExperiencePoints = 0;

                // The explosion effect spawns at the eye's own position, not at the target.
                PlayHelper.Instance.UnifiedInstantiate(null, ExplodeObject, gameObject.transform.position, gameObject.transform.rotation);

                // damage units in area
                DestroyableObjectScript evilEye = GetComponent<DestroyableObjectScript>();

                if (attackedEnemy != null && evilEye != null)
                {
                    // Scans the shared list of alive objects, skipping the eye's own team and dead
                    // entries.
                    List<DestroyableObjectScript> enemies = DestroyableObjectScript.AliveDestroyableObjects;

                    foreach (DestroyableObjectScript other in enemies)
                    {
                        if (other.Team == evilEye.Team || other.IsDead)
                            continue;

                        // Uses the distance between transform positions, so large targets count
                        // from their pivot.
                        float distance = GetDistanceToObject(other);

                        if (distance < BlastRadius)
                        {
                            other.DoAttack(evilEye, AttackPower, DamageBonuses, 0);
                        }
                    }
                }


                // Calls UnitScript's Die directly rather than this class's override.
                base.Die();
            }
            else
            {
                // Otherwise the eye advances one step toward the target this frame.
                transform.position = nextPosition;
            }
        }
        else if (attackState == 2 && timeSinceAttack > 20.0f)
        {
            AbortAttack();
        }
    }

    #endregion

    #region Private methods

    private float GetDistanceToObject(DestroyableObjectScript enemy)
    {
        // The full 3D distance between the two transform positions.
        return (transform.position - enemy.transform.position).magnitude;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Tries to perform an attack on the specified enemy.
    /// </summary>
    /// <returns>Cool down time</returns>
    public override float PerformAttack(DestroyableObjectScript enemy)
    {
        // Only arms the attack; Update carries out the wind-up and the dash.
        attackState = 1;
        attackedEnemy = enemy;
        return AttackCoolDownTime;
    }

    /// <summary>
    /// Aborts the attack (interrupts the attack)
    /// </summary>
    public override void AbortAttack()
    {
        // The state is reset only when an Animation is assigned.
        if (Animation != null)
        {
            Animation.CrossFade(FlyState, 0.3f);
            timeSinceAttack = 0;
            attackState = 0;
            attackedEnemy = null;
        }
    }

    /// <summary>
    /// Plays the hit animation.
    /// </summary>
    public override void GetHit()
    {
        // Plays the hit clip, then blends back to flying over 1 s.
        Animation.Play(GetHitState);
        Animation.CrossFade(FlyState, 1.0f);
    }

    /// <summary>
    /// Die animation and remove network object.
    /// </summary>
    public override void Die()
    {
        CommonDie(); // process death at beginning, so that this will not happen twice (gets called over network)

        if (Animation != null)
        {
            // Cross-fades into the death clip over 0.1 s.
            Animation.CrossFade(DieState, 0.1f);
        }

        // The object is removed after DieRemovalDelay.
        PlayHelper.Instance.UnifiedDestroy(gameObject, DieRemovalDelay);
    }

    /// <summary>
    /// Gets the damage per second, this unit can achieve against a specified unit.
    /// </summary>
    /// <returns>Damage per second.</returns>
    public override float GetDamagePerSecond(DestroyableObjectScript enemy)
    {
        // Returns the damage of a single blast, not divided by AttackCoolDownTime.
        return Assets.Scripts.CombatSystem.CombatSystem.CalculateDamage(enemy, AttackPower, DamageBonuses);
    }

    #endregion
}
