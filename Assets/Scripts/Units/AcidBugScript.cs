/*
 * Drives a ranged unit whose attacks fire a spell bolt. On the owning instance, Update measures
 * speed from the change in position, scales the walk animation to that speed, and runs a small
 * attack state machine that PerformAttack starts. State 1 cross-fades to the attack animation.
 * State 2 waits 0.42 s, then spawns a bolt aimed at the stored enemy and returns to state 0. Start
 * adds the level 1 hit point bonus, and GetDamagePerSecond derives damage per second from the bolt
 * prefab's stats and the cooldown.
 */
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Weapons;
using UnityEngine;

namespace Assets.Scripts.Units
{
    class AcidBugScript : UnitScript
    {
        /// <summary>
        /// Hashes of full base-layer paths, compared against
        /// GetCurrentAnimatorStateInfo(0).nameHash, so each must match the Animator state path
        /// exactly.
        /// </summary>
        static readonly int WalkState = Animator.StringToHash("Base Layer.Walk");
        static readonly int AttackState = Animator.StringToHash("Base Layer.Attack");
        static readonly int Die1State = Animator.StringToHash("Base Layer.Die_1");
        static readonly int Die2State = Animator.StringToHash("Base Layer.Die_2");
        static readonly int GetHitState1 = Animator.StringToHash("Base Layer.HitFront");
        static readonly int GetHitState2 = Animator.StringToHash("Base Layer.HitLeft");
        static readonly int GetHitState3 = Animator.StringToHash("Base Layer.HitRight");

        public Animator Animator;
        public GameObject SpellBoltPrefab;
        /// <summary>
        /// Returned to the caller by PerformAttack and used as the divisor in GetDamagePerSecond.
        /// </summary>
        public float AttackCoolDownTime = 5.0f;
        public int Level1HitPointBonus = 100;

        /// <summary>
        /// Reset when the attack animation starts, so the 0.42 s bolt delay is measured from that
        /// moment.
        /// </summary>
        private float timeSinceAttack = 0;

        /// <summary>
        /// Set by PerformAttack; the unit faces this object and targets its bolt at it.
        /// </summary>
        private DestroyableObjectScript attackedEnemy = null;

        // 0: no attack
        // 1: attack is started
        // 2: attack animation played, damage not yet applied
        private int attackState = 0;

        /// <summary>
        /// Position from the previous Update, used with Time.deltaTime to estimate speed.
        /// </summary>
        private Vector3 lastPosition;
        private float velocity;

        public override string UnlockableFeatureName
        {
            get
            {
                return Unlockables.AcidBug.FeatureName;
            }
        }

        public override bool IsNavigating
        {
            get
            {
                // Navigation pauses only while the attack state is current and the target is
                // alive; with no Animator the unit always reports navigating.
                return Animator != null ? Animator.GetCurrentAnimatorStateInfo(0).nameHash != AttackState || attackedEnemy == null || attackedEnemy.IsDead : true;
            }
        }

        public override bool CanBeUpgradedToLevel1
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.AcidBugLevel1.FeatureName);
            }
        }

        public override Unlockables.UnlockableFeature Level1Upgrade
        {
            get
            {
                return Unlockables.AcidBugLevel1;
            }
        }

        /// <summary>
        /// Initialization of AcidBug.
        /// </summary>
        void Start()
        {
            lastPosition = transform.position;
            // The bonus raises both current and maximum hit points, so the unit still starts at
            // full health; for example, a base of 150/150 becomes 250/250 with the default bonus.
            if (Level >= 1) // Level1
            {
                DestroyableObjectScript destroyableObject = GetComponent<DestroyableObjectScript>();
                if (destroyableObject != null)
                {
                    destroyableObject.HitPoints += Level1HitPointBonus;
                    destroyableObject.MaxHitPoints += Level1HitPointBonus;
                }
            }
        }

        /// <summary>
        /// Updates the AcidBug logic
        /// </summary>
        void Update()
        {
            // Dead units and units without an Animator run no logic at all.
            if (Animator == null || IsDead)
                return;

            // In network play, only the owner's instance runs this state machine.
            if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine) // skip logic when not the owner of this network view
                return;


            // A zero deltaTime, as when the game is paused, would divide by zero; in that case
            // velocity keeps its last value.
            if (Time.deltaTime > 0)
            {
                // The speed is clamped to 0..10 below; for example, moving 0.05 units in 0.02 s
                // gives 2.5.
                velocity = (transform.position - lastPosition).magnitude / Time.deltaTime;
                velocity = Mathf.Max(0, velocity);
                velocity = Mathf.Min(10, velocity);
            }

            lastPosition = transform.position;

            var state = Animator.GetCurrentAnimatorStateInfo(0);

            // Sync animation speed with movement speed
            if (state.nameHash == WalkState)
            {
                // A speed of 2.5 plays the walk at 1.5× speed; speeds below 0.5 are floored to
                // 0.3× so the walk never freezes.
                Animator.speed = Mathf.Max(0.6f * velocity, 0.3f);
            }
            else
            {
                Animator.speed = 1;
            }

            // Set to walk state, when not attacking and petroller walks
            if (attackState == 0 && velocity > 0.1f)
            {
                // Re-entered every frame while the bug is idle of attacks and moving faster than
                // 0.1; slower speeds leave the current state alone.
                Animator.Play(WalkState);
            }

            // This grows every frame but is only read in state 2.
            timeSinceAttack += Time.deltaTime;

            // face the enemy
            if (attackState != 0 && attackedEnemy != null)
            {
                // The Y components are zeroed so the bug turns only about the vertical axis.
                var desiredDirection = (new Vector3(attackedEnemy.transform.position.x, 0, attackedEnemy.transform.position.z) - new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z));
                gameObject.transform.rotation = Quaternion.LookRotation(desiredDirection, new Vector3(0, 1, 0));
            }

            if (attackState == 1)
            {
                // State 1 lasts a single frame: it forces the speed back to 1, overriding the walk
                // scaling above, and restarts the timer.
                Animator.CrossFade(AttackState, 0.05f);
                Animator.speed = 1;
                timeSinceAttack = 0;
                attackState = 2;
            }
            else if (attackState == 2 && timeSinceAttack > 0.42f)
            {
                // The bolt spawns half a unit forward of and above the bug's origin.
                Vector3 rayPosition = gameObject.transform.position + gameObject.transform.forward * 0.5f + gameObject.transform.up * 0.5f;

                // If this returns null, no bolt is created, but the state still returns to 0
                // below.
                GameObject obj = PlayHelper.Instance.UnifiedInstantiate(null, SpellBoltPrefab, rayPosition, Quaternion.identity);

                if (obj != null)
                {
                    SpellBoltScript spellBolt = obj.GetComponent<SpellBoltScript>();
                    // Gives the bolt this unit's networkView, its own DestroyableObjectScript as
                    // the attacker, and the stored enemy as the target.
                    spellBolt.SetSpellBoltData(networkView, GetComponent<DestroyableObjectScript>(), attackedEnemy);
                }

                timeSinceAttack = 0;
                attackState = 0;
            }
        }

        /// <summary>
        /// Sets the SpellBolt data.
        /// </summary>
        /// <param name="spellBoltId">Spell bolt id.</param>
        /// <param name="attackerId">Attacker id.</param>
        /// <param name="targetId">Target id.</param>
        [RPC]
        void SetSpellBoltData(NetworkViewID spellBoltId, NetworkViewID attackerId, NetworkViewID targetId)
        {
            // The RPC receiver passes the three network ids on to the static
            // SpellBoltScript.SetSpellBoltData.
            SpellBoltScript.SetSpellBoltData(spellBoltId, attackerId, targetId);
        }

        /// <summary>
        /// Tries to perform an attack on the specified enemy.
        /// </summary>
        /// <returns>Cool down time</returns>
        public override float PerformAttack(DestroyableObjectScript enemy)
        {
            // Only arms the attack; Update carries it out over the following frames, while the
            // caller gets the cooldown right away.
            attackState = 1;
            attackedEnemy = enemy;
            return AttackCoolDownTime;
        }

        /// <summary>
        /// Aborts the attack (interrupts the attack)
        /// </summary>
        public override void AbortAttack()
        {
            // Drops back to walking from any attack state; a bolt that has already been spawned is
            // not affected.
            Animator.CrossFade(WalkState, 0.1f);
            attackState = 0;
        }

        /// <summary>
        /// Plays a random hit animation.
        /// </summary>
        public override void GetHit()
        {
            // Range(int, int) excludes the maximum, so each of the three hit animations has a
            // one-in-three chance.
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    Animator.CrossFade(GetHitState1, 0.05f);
                    break;
                case 1:
                    Animator.CrossFade(GetHitState2, 0.05f);
                    break;
                case 2:
                    Animator.CrossFade(GetHitState3, 0.05f);
                    break;
            }
        }

        /// <summary>
        /// Die animation and remove network object.
        /// </summary>
        public override void Die()
        {
            CommonDie(); // process death at beginning, so that this will not happen twice (gets called over network)

            if (Animator != null)
            {
                // Root motion lets the death animations move the body.
                Animator.applyRootMotion = true;
                // The two death animations are equally likely.
                if (UnityEngine.Random.Range(0, 2) == 0)
                    Animator.CrossFade(Die1State, 0.2f);
                else
                    Animator.CrossFade(Die2State, 0.2f);
            }

            // The object is removed after DieRemovalDelay, which leaves time for the death
            // animation.
            PlayHelper.Instance.UnifiedDestroy(gameObject, DieRemovalDelay);
        }

        public override float GetDamagePerSecond(DestroyableObjectScript enemy)
        {
            // Stats come from the prefab; for example, 50 damage with a 5 s cooldown gives 10 per
            // second.
            SpellBoltScript bolt = SpellBoltPrefab.GetComponent<SpellBoltScript>();
            if (bolt != null)
                return CombatSystem.CombatSystem.CalculateDamage(enemy, bolt.AttackPower, bolt.DamageBonuses) / AttackCoolDownTime;
            else
                return base.GetDamagePerSecond(enemy);
        }
    }
}
