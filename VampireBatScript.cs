/*
 * A flying unit animated with the legacy Animation component. PerformAttack sets attackState to 1,
 * and Update moves it through integer stages: play the attack clip, spawn a spell bolt after 0.44
 * s, then return to the fly clip after 1.2 s. Only the owner runs these stages. Upgrades apply by
 * level: range and health are raised once in Start, and bolt power is raised on each shot.
 */
using UnityEngine;

using System.Collections.Generic;

using Assets.Scripts;
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Units;
using Assets.Scripts.Weapons;

public class VampireBatScript : UnitScript
{
    /// <summary>
    /// These must match clip names on the Animation component.
    /// </summary>
    private const string FlyState = "FlyCycle";
    private const string AttackState = "Attack";
    private const string DieState = "Die";
    private const string GetHitState = "GetDamage";

    public Animation Animation;

    public GameObject SpellBoltPrefab;

    public float AttackCoolDownTime = 6.0f;

    private float timeSinceAttack;

    private DestroyableObjectScript attackedEnemy;

    /// <summary>
    /// Stage 0 is idle, 1 is an attack request, 2 is the wind-up and 3 is the recovery.
    /// </summary>
    private int attackState;

    private readonly string[] animationStates = new[] { FlyState, AttackState, DieState, GetHitState };

    private Dictionary<string, int> animationStateLookup = new Dictionary<string, int>();

    /// <summary>
    /// Bolt prefab script cached in Start for GetDamagePerSecond.
    /// </summary>
    private SpellBoltScript spellBoltPrefabScript;

    /// <summary>
    /// This ignores attackState: attackedEnemy is only replaced by PerformAttack, so navigation
    /// stays off while the last target is alive, even after the attack ends.
    /// </summary>
    public override bool IsNavigating
    {
        get
        {
            return this.attackedEnemy == null || this.attackedEnemy.IsDead;
        }
    }

    public override bool CanBeUpgradedToLevel1
    {
        get
        {
            return MainLogic.Instance.TeamPlayers[this.Team].HasUnlocked(Unlockables.VampireBatLevel1.FeatureName);
        }
    }

    public override bool CanBeUpgradedToLevel2
    {
        get
        {
            return MainLogic.Instance.TeamPlayers[this.Team].HasUnlocked(Unlockables.VampireBatLevel2.FeatureName);
        }
    }

    public override bool CanBeUpgradedToLevel3
    {
        get
        {
            return MainLogic.Instance.TeamPlayers[this.Team].HasUnlocked(Unlockables.VampireBatLevel3.FeatureName);
        }
    }

    public override Unlockables.UnlockableFeature Level1Upgrade
    {
        get
        {
            return Unlockables.VampireBatLevel1;
        }
    }

    public override Unlockables.UnlockableFeature Level2Upgrade
    {
        get
        {
            return Unlockables.VampireBatLevel2;
        }
    }

    public override Unlockables.UnlockableFeature Level3Upgrade
    {
        get
        {
            return Unlockables.VampireBatLevel3;
        }
    }

    private void Start()
    {
        if (PlayHelper.Instance.IsNetworkPlay)
        {
            // During network play, animation runs even when the bat is off screen.
            this.Animation.cullingType = AnimationCullingType.AlwaysAnimate;
        }

        for (var i = 0; i < this.animationStates.Length; i++)
        {
            this.animationStateLookup[this.animationStates[i]] = i;
        }

        if (this.Level >= 2)
        {
            // Apply 2nd upgrades.
            var navAgent = this.GetComponent<FlyingNavAgentScript>();
            if (navAgent != null)
            {
                // Level 2 extends both the attack and stop distances by 3 units.
                navAgent.AttackDistance += 3.0f;
                navAgent.StopDistance += 3.0f;
            }
        }

        if (this.Level >= 3)
        {
            // Apply 3rd upgrades.
            var destroyableObject = this.GetComponent<DestroyableObjectScript>();
            if (destroyableObject != null)
            {
                // Level 3 raises the maximum by 75% of current hit points, truncated, then heals
                // to full: 100 gives a maximum of 175.
                destroyableObject.MaxHitPoints += (int)(destroyableObject.HitPoints * 0.75f);
                destroyableObject.HitPoints = destroyableObject.MaxHitPoints;
            }
        }

        this.spellBoltPrefabScript = this.SpellBoltPrefab.GetComponent<SpellBoltScript>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (this.IsDead)
        {
            return;
        }

        if (PlayHelper.Instance.IsNetworkPlay && !this.networkView.isMine)
        {
            return;
        }

        this.timeSinceAttack += Time.deltaTime;

        if (this.attackState != 0 && this.attackedEnemy != null)
        {
            this.gameObject.transform.rotation = Quaternion.LookRotation(
                new Vector3(this.attackedEnemy.transform.position.x, 0, this.attackedEnemy.transform.position.z)
                - new Vector3(this.gameObject.transform.position.x, 0, this.gameObject.transform.position.z),
                new Vector3(0, 1, 0));
        }

        // The timer resets with the clip, so the later thresholds count from the start of the
        // attack.
        if (this.attackState == 1)
        {
            this.Animation.CrossFade(AttackState, 0.5f);
            this.timeSinceAttack = 0;
            this.attackState = 2;
        }
        else if (this.attackState == 2 && this.timeSinceAttack > 0.44f)
        {
            // The bolt appears 1 unit ahead of the bat and 0.25 above it.
            var spellPosition = this.transform.position + this.transform.forward * 1f
                                + this.transform.up * 0.25f;
            var spellInstance = PlayHelper.Instance.UnifiedInstantiate(
                null,
                this.SpellBoltPrefab,
                spellPosition,
                Quaternion.identity);
            if (spellInstance != null && this.attackedEnemy != null)
            {
                var script = spellInstance.GetComponent<SpellBoltScript>();
                script.SetSpellBoltData(this.networkView, this.GetComponent<DestroyableObjectScript>(), this.attackedEnemy);
                if (this.Level >= 1)
                {
                    // Level 1 adds 75%, truncated: 20 becomes 20 + 15 = 35.
                    script.AttackPower += (int)(script.AttackPower * 0.75f);
                }
            }

            this.attackState = 3;
        }
        else if (this.attackState == 3 && this.timeSinceAttack > 1.2f)
        {
            this.Animation.CrossFade(FlyState, 0.5f);
            this.timeSinceAttack = 0;
            this.attackState = 0;
        }
    }

    [RPC]
    private void SetSpellBoltData(NetworkViewID spellBoltId, NetworkViewID attackerId, NetworkViewID targetId)
    {
        SpellBoltScript.SetSpellBoltData(spellBoltId, attackerId, targetId);
    }

    /// <summary>
    /// This restarts at stage 1 even in the middle of an attack, and tells the caller to wait 6
    /// seconds.
    /// </summary>
    public override float PerformAttack(DestroyableObjectScript enemy)
    {
        this.attackState = 1;
        this.attackedEnemy = enemy;

        return this.AttackCoolDownTime;
    }

    public override void AbortAttack()
    {
        // The state is reset only when an Animation is assigned.
        if (this.Animation != null)
        {
            this.Animation.CrossFade(FlyState, 0.3f);
            this.attackState = 0;
        }
    }

    public override void GetHit()
    {
        // The hit clip plays at once and then blends back to flying over 0.8 s.
        this.Animation.Play(GetHitState);
        this.Animation.CrossFade(FlyState, 0.8f);
    }

    public override void Die()
    {
        this.CommonDie();
        if (this.Animation != null)
        {
            this.Animation.CrossFade(DieState, 0.1f);
        }

        // Removal is delayed by DieRemovalDelay so the Die clip can be seen.
        PlayHelper.Instance.UnifiedDestroy(gameObject, this.DieRemovalDelay);
    }

    public override float GetDamagePerSecond(DestroyableObjectScript enemy)
    {
        if (this.spellBoltPrefabScript != null)
        {
            // A bolt dealing 30 damage with a 6 s cooldown gives 5 per second; the level 1 power
            // bonus isn't included.
            return CombatSystem.CalculateDamage(enemy, this.spellBoltPrefabScript.AttackPower, this.spellBoltPrefabScript.DamageBonuses)
                   / this.AttackCoolDownTime;
        }

        return base.GetDamagePerSecond(enemy);
    }
}
