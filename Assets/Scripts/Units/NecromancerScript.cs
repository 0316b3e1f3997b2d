/*
 * A spell-casting unit that drives its attacks through a per-frame state machine. PerformAttack
 * picks life drain, shield or lightning bolt and sets attackState, and Update then moves through
 * that spell's stages. Each stage waits on a timer, or on the Animator entering a state, before it
 * spawns the spell and returns to None. Every peer drives walk animation speed from a velocity
 * measured each frame, but only the owning peer runs the attack stages. The RPC methods let other
 * peers fill in spells that were spawned on the owner.
 */
namespace Assets.Scripts.Units
{
    using System.Collections.Generic;

    using UnityEngine;

    using Assets.Scripts.Weapons;

    internal class NecromancerScript : UnitScript
    {
        /// <summary>
        /// Returned to the caller of PerformAttack and used as the divisor in GetDamagePerSecond; a
        /// bolt dealing 50 damage gives 50 / 5 = 10 per second.
        /// </summary>
        public float AttackCoolDownTime = 5.0f;

        /// <summary>
        /// Strict distance limit, in world units, used by FindShieldTarget when it collects allies.
        /// </summary>
        public float ShieldSpellRange = 20;

        /// <summary>
        /// Seconds of shield given to the target; Update takes the Max, so a longer shield already
        /// running is never shortened.
        /// </summary>
        public float ShieldSpellTime = 8f;

        public Animator Animator;

        public GameObject SpellBoltPrefab;

        public GameObject LifeDrainSpellPrefab;

        /// <summary>
        /// These hashes are compared with nameHash of the current layer-0 state, so each string
        /// must match the controller's full state path.
        /// </summary>
        private static readonly int WalkState = Animator.StringToHash("Base Layer.walk");

        private static readonly int IdleState = Animator.StringToHash("Base Layer.idle");

        private static readonly int AttackState = Animator.StringToHash("Base Layer.spell01");

        private static readonly int ShieldBuffState = Animator.StringToHash("Base Layer.DrainAttack");

        private static readonly int DrainAttackState = Animator.StringToHash("Base Layer.DrainAttack");

        private static readonly int DieState = Animator.StringToHash("Base Layer.die");

        private static readonly int GetHitState = Animator.StringToHash("Base Layer.GetHit");

        public GameObject ClothAddon;

        public GameObject LegsAddon;

        /// <summary>
        /// Spawn point and emitting object for the life drain spell, both on the owner and in
        /// SetDrainSpellData.
        /// </summary>
        public GameObject SpellHand;

        public GameObject ShieldSpellPrefab;

        /// <summary>
        /// Grows by Time.deltaTime every frame and is reset at some stage changes, so each stage's
        /// threshold counts from the last reset.
        /// </summary>
        private float timeSinceAttack;

        /// <summary>
        /// Target of the current cast: an enemy for bolt and drain, but a friendly unit for shield.
        /// </summary>
        private DestroyableObjectScript attackedEnemy;

        private NecromancerScript.ActionState attackState;

        private Vector3 lastPosition;

        /// <summary>
        /// Speed estimated from the position change since the last frame, clamped to 0..10.
        /// </summary>
        private float velocity;

        /// <summary>
        /// Each spell's stages are consecutive values (bolt 1-3, drain 10-12, shield 20-23); Update
        /// moves through them in order and then back to None.
        /// </summary>
        private enum ActionState
        {
            None = 0,

            CastLightningBolt = 1,

            CastLightningBolt2 = 2,

            CastLightningBolt3 = 3,

            CastLifeDrain = 10,

            CastLifeDrain2 = 11,

            CastLifeDrain3 = 12,

            CastShield = 20,

            CastShield2 = 21,

            CastShield3 = 22,

            CastShield4 = 23,
        }

        /// <summary>
        /// With no Animator the unit always navigates; otherwise it stops only while a cast is
        /// running against a target that is still alive.
        /// </summary>
        public override bool IsNavigating
        {
            get
            {
                if (this.Animator != null)
                {
                    return (this.attackState == NecromancerScript.ActionState.None) || (this.attackedEnemy == null)
                           || this.attackedEnemy.IsDead;
                }

                return true;
            }
        }

        /// <summary>
        /// Upgrade availability comes from the unlocks of the player who owns this unit's Team,
        /// taken from DestroyableObjectScript.
        /// </summary>
        public override bool CanBeUpgradedToLevel1
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[this.Team].HasUnlocked(Unlockables.NecromancerLevel1.FeatureName);
            }
        }

        public override bool CanBeUpgradedToLevel2
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[this.Team].HasUnlocked(Unlockables.NecromancerLevel2.FeatureName);
            }
        }

        public override bool CanBeUpgradedToLevel3
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[this.Team].HasUnlocked(Unlockables.NecromancerLevel3.FeatureName);
            }
        }

        public override Unlockables.UnlockableFeature Level1Upgrade
        {
            get
            {
                return Unlockables.NecromancerLevel1;
            }
        }

        public override Unlockables.UnlockableFeature Level2Upgrade
        {
            get
            {
                return Unlockables.NecromancerLevel2;
            }
        }

        public override Unlockables.UnlockableFeature Level3Upgrade
        {
            get
            {
                return Unlockables.NecromancerLevel3;
            }
        }

        /// <summary>
        /// Stores the start position so that the first velocity in Update isn't measured from a
        /// stale value. At quality level 0 the cloth and leg addons are switched off.
        /// </summary>
        private void Start()
        {
            this.lastPosition = this.transform.position;

            if (QualitySettings.GetQualityLevel() == 0)
            {                
                if (this.ClothAddon != null)
                {
                    this.ClothAddon.SetActive(false);
                }

                if (this.LegsAddon != null)
                {
                    this.LegsAddon.SetActive(false);
                }
            }
        }

        private void Update()
        {
            if (!this.Animator || this.IsDead)
            {
                return;
            }

            // With a zero deltaTime, as when the game is paused, the division is skipped and the
            // previous velocity is kept.
            if (Time.deltaTime > 0)
            {
                // Moving 0.05 units in 0.02 s gives 2.5; a jump of 1 unit in 0.02 s gives 50,
                // which is clamped to 10.
                this.velocity = (this.transform.position - this.lastPosition).magnitude / Time.deltaTime;
                this.velocity = Mathf.Max(0, this.velocity);
                this.velocity = Mathf.Min(10, this.velocity);
            }

            this.lastPosition = this.transform.position;

            this.Animator.SetFloat("Velocity", this.velocity);

            // Non-owning peers stop here, so spells are spawned only once, by the owner.
            if (PlayHelper.Instance.IsNetworkPlay && !this.networkView.isMine)
            {
                return;
            }

            if (MainLogic.IsGameOver)
            {
                return;
            }

            var animatorState = this.Animator.GetCurrentAnimatorStateInfo(0);

            if (animatorState.nameHash == WalkState)
            {
                // Walk playback follows speed: a velocity of 2 gives 1.2, while a velocity of 0.2
                // gives 0.12, which is raised to the 0.3 floor.
                this.Animator.speed = Mathf.Max(0.6f * this.velocity, 0.3f);
            }
            else
            {
                this.Animator.speed = 1;
            }

            // Walk is forced only while idle and moving above 0.1, so a running cast is never
            // interrupted by it.
            if (this.attackState == NecromancerScript.ActionState.None && this.velocity > 0.1f)
            {
                this.Animator.Play(WalkState);
            }

            this.timeSinceAttack += Time.deltaTime;

            // The y components are zeroed so the unit turns only about the vertical axis toward
            // its target.
            if (this.attackState != NecromancerScript.ActionState.None && this.attackedEnemy != null)
            {
                this.gameObject.transform.rotation = Quaternion.LookRotation(
                    new Vector3(this.attackedEnemy.transform.position.x, 0, this.attackedEnemy.transform.position.z)
                    - new Vector3(this.gameObject.transform.position.x, 0, this.gameObject.transform.position.z),
                    new Vector3(0, 1, 0));
            }

            // The crossfade takes several frames, so stage 2 waits for the Animator to report the
            // attack state before starting its timer.
            if (this.attackState == ActionState.CastLightningBolt)
            {
                this.Animator.CrossFade(AttackState, 0.04f);

                this.Animator.speed = 1;
                this.attackState = ActionState.CastLightningBolt2;
            }

            // This runs in the same frame as the stage-1 change. The timer reset here makes the 1
            // s delay count from when the attack state is entered.
            if (this.attackState == ActionState.CastLightningBolt2
                     && this.Animator.GetCurrentAnimatorStateInfo(0).nameHash == AttackState)
            {
                this.timeSinceAttack = 0;
                this.attackState = ActionState.CastLightningBolt3;
            }
            else if (this.attackState == ActionState.CastLightningBolt3 && this.timeSinceAttack > 1.0f)
            {
                // The bolt appears 0.9 ahead, 1.7 up and 0.5 to the left of the unit's origin,
                // along its local axes.
                var spellBoltPosition = this.gameObject.transform.position + this.gameObject.transform.forward * 0.9f
                                        + this.gameObject.transform.up * 1.7f - this.gameObject.transform.right * 0.5f;
                var spellBoltInstance = PlayHelper.Instance.UnifiedInstantiate(
                    null,
                    this.SpellBoltPrefab,
                    spellBoltPosition,
                    Quaternion.identity);
                // If the target is gone, the bolt is still spawned but gets no data, and the state
                // still returns to None.
                if (spellBoltInstance != null && this.attackedEnemy != null)
                {
                    var script = spellBoltInstance.GetComponent<SpellBoltScript>();
                    script.SetSpellBoltData(this.networkView, this.GetComponent<DestroyableObjectScript>(), this.attackedEnemy);
                }

                this.timeSinceAttack = 0;
                this.attackState = ActionState.None;
            }

            // Drain doesn't wait for the Animator: the timer is reset at the crossfade and the
            // spell spawns once 0.2 s have passed.
            if (this.attackState == ActionState.CastLifeDrain)
            {
                this.Animator.CrossFade(DrainAttackState, 0.05f);
                this.timeSinceAttack = 0;
                this.attackState = ActionState.CastLifeDrain2;
            }
            else if (this.attackState == ActionState.CastLifeDrain2 && this.timeSinceAttack > 0.2f)
            {
                var drainSpellPosition = this.SpellHand.transform.position;
                var drainSpellInstance = PlayHelper.Instance.UnifiedInstantiate(
                    null,
                    this.LifeDrainSpellPrefab,
                    drainSpellPosition,
                    this.gameObject.transform.rotation);
                if (drainSpellInstance != null && this.attackedEnemy != null)
                {
                    var script = drainSpellInstance.GetComponent<LifeDrainSpellScript>();
                    script.Attacker = this.GetComponent<DestroyableObjectScript>();
                    script.Target = this.attackedEnemy;
                    script.DrainEmittingObject = this.SpellHand;
                    script.DrainEmittingPoint = new Vector3(0, 0, 0);

                    // Level 3 adds half again, so an AttackPower of 20 becomes 30.
                    if (this.Level >= 3)
                    {
                        script.AttackPower += (script.AttackPower / 2);
                    }

                    // Other peers get the view IDs of the spell, the attacker and the target so
                    // that SetDrainSpellData can set up their copy; all three need network views.
                    if (PlayHelper.Instance.IsNetworkPlay)
                    {
                        this.networkView.RPC(
                            "SetDrainSpellData",
                            RPCMode.Others,
                            script.networkView.viewID,
                            script.Attacker.networkView.viewID,
                            this.attackedEnemy.networkView.viewID);
                    }
                }

                this.attackState = ActionState.CastLifeDrain3;
            }
            else if (this.attackState == ActionState.CastLifeDrain3 && this.timeSinceAttack > 1.2f)
            {
                this.Animator.CrossFade(IdleState, 0.2f);
                this.timeSinceAttack = 0;
                this.attackState = ActionState.None;
            }

            // Like the bolt, shield waits for the Animator to enter its state. The spell lands 1.7
            // s after that, and idle returns at 3.5 s counted from the same point, since the timer
            // isn't reset in between.
            if (this.attackState == ActionState.CastShield)
            {
                this.Animator.CrossFade(ShieldBuffState, 0.04f);
                this.attackState = ActionState.CastShield2;
            }

            if (this.attackState == ActionState.CastShield2
                     && this.Animator.GetCurrentAnimatorStateInfo(0).nameHash == ShieldBuffState)
            {
                this.timeSinceAttack = 0;
                this.attackState = ActionState.CastShield3;
            }
            else if (this.attackState == ActionState.CastShield3 && this.timeSinceAttack > 1.7f)
            {
                // The target is checked again because it may have died during the wind-up; the
                // stage advances either way.
                if (this.attackedEnemy != null && !this.attackedEnemy.IsDead)
                {
                    var attackedCollider = this.attackedEnemy.GetComponent<Collider>();
                    var spellPosition = this.attackedEnemy.transform.position;
                    if (attackedCollider != null)
                    {
                        // The effect is centred on the collider's bounds rather than the transform
                        // pivot when a collider exists.
                        spellPosition = attackedCollider.bounds.center;
                    }

                    PlayHelper.Instance.UnifiedInstantiate(
                        this.attackedEnemy.gameObject,
                        this.ShieldSpellPrefab,
                        spellPosition,
                        this.attackedEnemy.transform.rotation);

                    this.attackedEnemy.ShieldTime = Mathf.Max(this.attackedEnemy.ShieldTime, this.ShieldSpellTime);
                }

                this.attackState = ActionState.CastShield4;
            }
            else if (this.attackState == ActionState.CastShield4 && this.timeSinceAttack > 3.5f)
            {
                this.Animator.CrossFade(IdleState, 0.2f);
                this.timeSinceAttack = 0;
                this.attackState = ActionState.None;
            }
        }

        /// <summary>
        /// Receives three view IDs and passes them unchanged to SpellBoltScript's static
        /// SetSpellBoltData.
        /// </summary>
        [RPC]
        private void SetSpellBoltData(NetworkViewID spellBoltId, NetworkViewID attackerId, NetworkViewID targetId)
        {
            SpellBoltScript.SetSpellBoltData(spellBoltId, attackerId, targetId);
        }

        /// <summary>
        /// On receiving peers, resolves each ID with NetworkView.Find. The necromancer is found on
        /// the attacker's object so that its SpellHand can be used as the emitting object.
        /// </summary>
        [RPC]
        private void SetDrainSpellData(NetworkViewID lifeDrainSpellId, NetworkViewID attackerId, NetworkViewID targetId)
        {
            var lifeDrainSpell = NetworkView.Find(lifeDrainSpellId).GetComponent<LifeDrainSpellScript>();

            var attacker = NetworkView.Find(attackerId).GetComponent<DestroyableObjectScript>();
            var target = NetworkView.Find(targetId).GetComponent<DestroyableObjectScript>();
            var necromancer = attacker.GetComponent<NecromancerScript>();

            lifeDrainSpell.Attacker = attacker;
            lifeDrainSpell.Target = target;
            lifeDrainSpell.DrainEmittingObject = necromancer.SpellHand;
        }

        /// <summary>
        /// Life drain is chosen whenever the unit is level 1 or higher and below full health.
        /// Otherwise a 1-in-5 roll at level 2 or higher tries the shield, and the bolt is the
        /// fallback. The shield case replaces attackedEnemy with the chosen ally.
        /// </summary>
        public override float PerformAttack(DestroyableObjectScript enemy)
        {
            this.attackedEnemy = enemy;

            var destroyableObjectScript = this.GetComponent<DestroyableObjectScript>();

            // If necro is low on hit points he has an incentive to cast life drain.
            if (this.Level >= 1 && destroyableObjectScript != null && destroyableObjectScript.HitPoints < destroyableObjectScript.MaxHitPoints)
            {
                this.attackState = NecromancerScript.ActionState.CastLifeDrain;
            }
            else
            {
                // If necro is stronger he can cast shield.
                bool rollShield = Random.Range(0, 5) == 0;
                // The int overload of Random.Range excludes its maximum, so it returns 0..4 and
                // the roll succeeds 20% of the time.
                if (this.Level >= 2 && rollShield)
                {
                    var shieldCandidate = this.FindShieldTarget();
                    if (shieldCandidate != null)
                    {
                        this.attackedEnemy = shieldCandidate;
                        this.attackState = NecromancerScript.ActionState.CastShield;
                    }
                }

                // Start lightning bolt attack in case the cannot cast life drain or shield (no targets for shieling)
                if (this.attackState == NecromancerScript.ActionState.None)
                {
                    this.attackState = NecromancerScript.ActionState.CastLightningBolt;
                }
            }

            return AttackCoolDownTime;
        }

        /// <summary>
        /// attackedEnemy is kept, but IsNavigating becomes true because the state is None.
        /// </summary>
        public override void AbortAttack()
        {
            this.Animator.CrossFade(WalkState, 0.1f);
            this.attackState = ActionState.None;
        }

        public override void GetHit()
        {
            this.Animator.CrossFade(GetHitState, 0.05f);
        }

        /// <summary>
        /// Root motion is turned on so that the death animation can move the body. The object is
        /// removed after DieRemovalDelay rather than at once.
        /// </summary>
        public override void Die()
        {
            this.CommonDie();

            if (this.Animator != null)
            {
                this.Animator.applyRootMotion = true;
                this.Animator.CrossFade(DieState, 0.2f);
            }

            PlayHelper.Instance.UnifiedDestroy(gameObject, this.DieRemovalDelay);
        }

        /// <summary>
        /// The estimate counts only the bolt prefab's damage spread over the cooldown. If the
        /// prefab has no SpellBoltScript, it falls back to the base value of 0.
        /// </summary>
        public override float GetDamagePerSecond(DestroyableObjectScript enemy)
        {
            var spellBoltScript = this.SpellBoltPrefab.GetComponent<SpellBoltScript>();
            if (spellBoltScript != null)
            {
                return CombatSystem.CombatSystem.CalculateDamage(enemy, spellBoltScript.AttackPower, spellBoltScript.DamageBonuses) / this.AttackCoolDownTime;
            }

            return base.GetDamagePerSecond(enemy);
        }

        /// <summary>
        /// Candidates are living allies that are damaged, unshielded and within ShieldSpellRange;
        /// one is picked uniformly at random, or null when none qualify.
        /// </summary>
        private DestroyableObjectScript FindShieldTarget()
        {
            var destroyableObjects = DestroyableObjectScript.AliveDestroyableObjects;
            var shieldCandidates = new List<DestroyableObjectScript>();
            var self = this.GetComponent<DestroyableObjectScript>();

            foreach (var unit in destroyableObjects)
            {
                // If the necromancer has no DestroyableObjectScript, every unit is skipped and
                // null is returned.
                if (self == null || unit.Team != self.Team || unit.IsDead || unit.HitPoints == unit.MaxHitPoints
                    || unit.ShieldTime > 0)
                {
                    continue;
                }

                float distance = (unit.transform.position - this.transform.position).magnitude;

                if (distance < this.ShieldSpellRange)
                {
                    shieldCandidates.Add(unit);
                }
            }

            if (shieldCandidates.Count > 0)
            {
                return shieldCandidates[Random.Range(0, shieldCandidates.Count)];
            }

            return null;
        }
    }
}
