/*
 * Runs a caster unit whose attack spawns a lightning spell object rather than dealing damage
 * itself. PerformAttack arms state 1. Update then starts the spell clip, instantiates
 * LightningPrefab after 0.48 s, hands the spell its attacker, target, staff and one extra bounce
 * per upgrade level, and returns to idle after 1.2 s. GetHit holds a hurt state (10) for 1.1 s.
 * Walk or idle follows the speed measured over the last frame, and in network play only the owning
 * instance runs Update. Upgrade availability is read from the team player's unlocked features,
 * with two levels at most.
 */
using Assets.Scripts.Weapons;
using UnityEngine;

namespace Assets.Scripts.Units
{
    class WizardScript : UnitScript
    {
        private const string WalkState = "M_walk";
        private const string IdleState = "M_combat_mode_A";
        private const string AttackState = "M_magic_light_spell";
        private const string DieState = "M_Dying_A";
        private const string GetHitState = "M_taking_hit";

        public Animation Animation;
        public GameObject StaffObject;
        public float timeSinceAttack;
        public GameObject LightningPrefab;
        public float AttackCoolDownTime = 5;

        private DestroyableObjectScript attackedEnemy;
        /// <summary>
        /// Uses the same phase codes as the warrior: 0 idle, 1 requested, 2 casting, 3 spell
        /// launched, 10 hurt.
        /// </summary>
        public int attackState;
        private Vector3 lastPosition;
        private float velocity;
        private LightningSpellScript currentLightningSpell;

        public override string UnlockableFeatureName
        {
            get { return Unlockables.Wizard.FeatureName; }
        }

        public override bool IsNavigating
        {
            get
            {
                // Reads whether the spell clip is playing rather than the phase. The wizard
                // therefore keeps navigating in state 1 until Update has started the clip, and
                // again once the clip stops, even before the phase returns to 0.
                return !Animation.IsPlaying(AttackState) || this.attackedEnemy == null || this.attackedEnemy.IsDead;
            }
        }

        public override bool CanBeUpgradedToLevel1
        {
            get { return MainLogic.Instance.TeamPlayers[this.Team].HasUnlocked(Unlockables.WizardLevel1.FeatureName); }
        }

        public override bool CanBeUpgradedToLevel2
        {
            get { return MainLogic.Instance.TeamPlayers[this.Team].HasUnlocked(Unlockables.WizardLevel2.FeatureName); }
        }

        public override bool CanBeUpgradedToLevel3
        {
            get { return false; }
        }

        public override Unlockables.UnlockableFeature Level1Upgrade
        {
            get { return Unlockables.WizardLevel1; }
        }

        public override Unlockables.UnlockableFeature Level2Upgrade
        {
            get { return Unlockables.WizardLevel2; }
        }

        // Use this for initialization
        void Start()
        {
            if (PlayHelper.Instance.IsNetworkPlay)
                Animation.cullingType = AnimationCullingType.AlwaysAnimate; // This is not okay, but is needed to sync the animation!

            lastPosition = transform.position;
        }

        // Update is called once per frame
        void Update()
        {
            if (Animation == null || IsDead)
                return;

            if (PlayHelper.Instance.IsNetworkPlay && !this.networkView.isMine)
                return;

            // Uses a single-frame speed with no smoothing, so any movement above zero selects the
            // walk clip. On a frame with zero deltaTime the previous speed is kept.
            if (Time.deltaTime > 0)
            {
                velocity = (this.gameObject.transform.position - lastPosition).magnitude / Time.deltaTime;
                velocity = Mathf.Max(0, velocity);
                velocity = Mathf.Min(10, velocity);
            }

            if (velocity > 0 && attackState == 0)
            {
                Animation.CrossFade(WalkState, 0.3f);
            }
            else if (attackState == 0)
            {
                Animation.CrossFade(IdleState, 0.9f);
            }

            lastPosition = this.gameObject.transform.position;

            this.timeSinceAttack += Time.deltaTime;
            if (this.attackState != 0 && this.attackedEnemy != null)
            {
                this.gameObject.transform.rotation = Quaternion.LookRotation(
                    new Vector3(attackedEnemy.transform.position.x, 0, attackedEnemy.transform.position.z) -
                        new Vector3(this.gameObject.transform.position.x, 0, this.gameObject.transform.position.z),
                    new Vector3(0, 1, 0));
            }

            if (attackState == 1)
            {
                Animation.CrossFade(AttackState, 0.5f);
                this.timeSinceAttack = 0;
                attackState = 2;
            }
            else if (this.attackState == 2 && this.timeSinceAttack > 0.48f)
            {
                // The spawn point is 0.2 in front of and 2.8 above the unit's origin, along the
                // unit's own axes.
                Vector3 position = this.gameObject.transform.position + this.gameObject.transform.forward * 0.2f + this.gameObject.transform.up * 2.8f;

                var lightning = PlayHelper.Instance.UnifiedInstantiate(null, this.LightningPrefab, position, this.gameObject.transform.rotation);
                // If instantiation yields null, no spell is configured, yet the phase still
                // advances to 3 and recovery runs as usual.
                if (lightning != null)
                {
                    currentLightningSpell = lightning.GetComponent<LightningSpellScript>();
                    currentLightningSpell.Attacker = this.GetComponent<DestroyableObjectScript>();
                    currentLightningSpell.Target = attackedEnemy;
                    currentLightningSpell.LightningEmittingObject = this.StaffObject;
                    currentLightningSpell.LightningEmittingPoint = new Vector3(-1.1f, 0, 0);
                    // The two checks are cumulative. A level 2 wizard adds two bounces to the
                    // count the prefab's spell carries, and a level 1 wizard adds one.
                    if (this.Level >= 1)
                        currentLightningSpell.Bounces += 1;
                    if (this.Level >= 2)
                        currentLightningSpell.Bounces += 1;
                }
                attackState = 3;
            }
            else if (this.attackState == 3 && this.timeSinceAttack > 1.2f)
            {
                // Recovery ends 1.2 s after the cast began, which is 0.72 s after the spell was
                // launched.
                Animation.CrossFade(IdleState, 0.9f);
                attackState = 0;
            }
            else if (attackState == 10 && timeSinceAttack > 1.1f)
            {
                Animation.CrossFade(IdleState, 0.1f);
                attackState = 0;
            }
        }

        public override float PerformAttack(DestroyableObjectScript enemy)
        {
            attackState = 1;
            attackedEnemy = enemy;
            return AttackCoolDownTime;
        }

        public override void AbortAttack()
        {
            // Only states 0 and 1 can be cancelled. Once the spell clip starts the cast completes,
            // and a hurt wizard (state 10) is not reset here either.
            if (attackState < 2)
            {
                Animation.CrossFade(WalkState, 0.3f);
                attackedEnemy = null;
                attackState = 0;
            }
        }

        public override void GetHit()
        {
            Animation.Play(GetHitState);
            this.timeSinceAttack = 0;
            this.attackState = 10;
        }

        public override void Die()
        {
            CommonDie();

            if (Animation != null)
            {
                Animation.CrossFade(DieState, 0.2f);
            }
            // Removal uses Destroy with a fixed 30 s, not UnifiedDestroy with DieRemovalDelay as
            // in WarriorScript.
            Destroy(gameObject, 30f);
        }

        public override float GetDamagePerSecond(DestroyableObjectScript enemy)
        {
            // Estimates damage for one target from the prefab's spell settings and ignores
            // bounces. Without a LightningSpellScript on the prefab it defers to the base class.
            var spell = LightningPrefab.GetComponent<LightningSpellScript>();
            if (spell != null)
            {
                return CombatSystem.CombatSystem.CalculateDamage(enemy, spell.AttackPower, spell.DamageBonuses) / AttackCoolDownTime;
            }
            return base.GetDamagePerSecond(enemy);
        }
    }
}
