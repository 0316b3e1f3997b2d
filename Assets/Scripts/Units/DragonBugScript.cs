/*
 * Drives a unit that attacks with a breath cone, using the legacy Animation component and clip
 * names. On the owning instance, Update measures speed to choose between walk and idle, then runs
 * a four-state attack that PerformAttack starts. State 1 plays the roar. State 2 spawns a dragon
 * breath after 0.7 s and applies the level bonuses to it. State 3 holds until 3 s after the roar
 * began and then returns to idle. AbortAttack stops a breath in progress and clears the target.
 * Start adds the level 1 hit points.
 */
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Weapons;
using UnityEngine;

namespace Assets.Scripts.Units
{
    /// <summary>
    /// Behaviour script for DragonBug
    /// </summary>
    class DragonBugScript : UnitScript
    {
        #region Attributes

        /// <summary>
        /// These strings must match clip names in the Animation component.
        /// </summary>
        private const string WalkState = "Walk";
        private const string IdleState = "Stand";
        private const string AttackState = "Roar";
        private const string DieState = "Death";
        private const string GetHitState1 = "Hit1";
        private const string GetHitState2 = "Hit2";

        public Animation Animation;
        public GameObject DragonBreathPrefab;
        public float AttackCoolDownTime = 5.0f;
        public int Level1HitPointBonus = 200;
        public int Level2DamageBonus = 30;
        /// <summary>
        /// Added to ConeAngle on each breath spawned at level 3 or above.
        /// </summary>
        public int Level3ConeAngleBonus = 1;

        /// <summary>
        /// Not reset when the breath spawns, so both the 0.7 s and 3 s thresholds count from the
        /// start of the roar.
        /// </summary>
        public float timeSinceAttack = 0;

        private DestroyableObjectScript attackedEnemy = null;

        // 0: no attack
        // 1: attack is started
        // 2: attack animation played, damage not yet applied
        // 3: attack hit, dragonbreath is playing
        public int attackState = 0;

        private Vector3 lastPosition;
        private float velocity;

        /// <summary>
        /// The most recently spawned breath, kept so AbortAttack can stop it.
        /// </summary>
        private Weapons.DragonBreathScript currentDragonBreath;

        #endregion

        #region Properties

        public override string UnlockableFeatureName
        {
            get
            {
                return Unlockables.DragonBug.FeatureName;
            }
        }

        public override bool IsNavigating
        {
            get
            {
                // Navigation pauses while the roar clip plays against a living target.
                return !Animation.IsPlaying(AttackState) || attackedEnemy == null || attackedEnemy.IsDead;
            }
        }

        public override bool CanBeUpgradedToLevel1
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.DragonBugLevel1.FeatureName);
            }
        }

        public override bool CanBeUpgradedToLevel2
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.DragonBugLevel2.FeatureName);
            }
        }

        public override bool CanBeUpgradedToLevel3
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.DragonBugLevel3.FeatureName);
            }
        }

        public override Unlockables.UnlockableFeature Level1Upgrade
        {
            get
            {
                return Unlockables.DragonBugLevel1;
            }
        }

        public override Unlockables.UnlockableFeature Level2Upgrade
        {
            get
            {
                return Unlockables.DragonBugLevel2;
            }
        }

        public override Unlockables.UnlockableFeature Level3Upgrade
        {
            get
            {
                return Unlockables.DragonBugLevel3;
            }
        }

        #endregion

        #region MonoBehavior methods

        /// <summary>
        /// Initialization of DragonBug.
        /// </summary>
        void Start()
        {
            if (PlayHelper.Instance.IsNetworkPlay)
            {
                // AlwaysAnimate keeps the clips advancing while the unit is off-screen.
                Animation.cullingType = AnimationCullingType.AlwaysAnimate; // necessary because of network syncing
            }

            lastPosition = transform.position;

            // Raises current and maximum hit points together; for example, 300/300 becomes 500/500
            // with the default bonus.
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
        /// Updates the DragonBug logic
        /// </summary>
        void Update()
        {
            if (Animation == null || IsDead)
                return;

            if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine) // skip logic when not the owner of this network view
                return;

            // calculate velocity
            if (Time.deltaTime > 0)
            {
                // The speed is clamped to 0..10; when no attack is running, any speed above zero
                // selects walk and a speed of exactly zero selects idle.
                velocity = (transform.position - lastPosition).magnitude / Time.deltaTime;
                velocity = Mathf.Max(0, velocity);
                velocity = Mathf.Min(10, velocity);
            }

            // Set to walk state, when not attacking and petroller walks
            if (velocity > 0 && attackState == 0)
                Animation.CrossFade(WalkState, 0.1f);
            else if (attackState == 0)
                Animation.CrossFade(IdleState, 0.3f);

            // Updated after the speed and the walk/idle choice, so the next frame measures against
            // this frame's position.
            lastPosition = transform.position;

            // Accumulates every frame but is only read in states 2 and 3.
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
                // The timer restarts here, so the breath appears 0.7 s into the 0.5 s cross-fade
                // into the roar.
                Animation.CrossFade(AttackState, 0.5f);
                timeSinceAttack = 0;
                attackState = 2;
            }
            else if (attackState == 2 && timeSinceAttack > 0.7f)
            {
                // The breath spawns slightly forward of and above the bug's origin.
                Vector3 breathPosition = gameObject.transform.position + gameObject.transform.forward * 0.2f + gameObject.transform.up * 0.4f;

                // Uses the unit's rotation, which already faces the enemy, so the cone points at
                // it.
                GameObject obj = PlayHelper.Instance.UnifiedInstantiate(null, DragonBreathPrefab, breathPosition, gameObject.transform.rotation);
                if (obj != null)
                {
                    currentDragonBreath = obj.GetComponent<DragonBreathScript>();
                    // Passes this unit's networkView and its own DestroyableObjectScript as the
                    // attacker.
                    currentDragonBreath.SetSpellData(networkView, GetComponent<DestroyableObjectScript>());
                    // Bonuses stack: a level 3 breath gets both +30 AttackPower and +1 ConeAngle
                    // with the defaults.
                    if (Level >= 2)
                        currentDragonBreath.AttackPower += Level2DamageBonus;
                    if (Level >= 3)
                        currentDragonBreath.ConeAngle += Level3ConeAngleBonus;
                }

                // Moves to state 3 even if no breath was spawned.
                attackState = 3;
            }
            else if (attackState == 3 && timeSinceAttack > 3.0f)
            {
                // Ends the attack 3 s after the roar began; a new PerformAttack can then start
                // another.
                Animation.CrossFade(IdleState, 0.05f);
                attackState = 0;
            }
        }

        #endregion

        #region RPC methods

        /// <summary>
        /// Sets the dragon breath data.
        /// </summary>
        /// <param name="dragonBreathId">Dragon breath id.</param>
        /// <param name="attackerId">Attacker id.</param>
        [RPC]
        void SetSpellData(NetworkViewID dragonBreathId, NetworkViewID attackerId)
        {
            // The RPC receiver passes the network ids on to the static
            // DragonBreathScript.SetSpellData.
            DragonBreathScript.SetSpellData(dragonBreathId, attackerId);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Tries to perform an attack on the specified enemy.
        /// </summary>
        /// <returns>Cool down time</returns>
        public override float PerformAttack(DestroyableObjectScript enemy)
        {
            // Only arms the attack; Update runs it on later frames.
            attackState = 1;
            attackedEnemy = enemy;
            return AttackCoolDownTime;
        }

        /// <summary>
        /// Aborts the attack (interrupts the attack)
        /// </summary>
        public override void AbortAttack()
        {
            // Stops a breath that is still active and drops the reference so it is not stopped a
            // second time.
            if (currentDragonBreath != null)
            {
                currentDragonBreath.AbortAttack();
                currentDragonBreath = null;
            }

            Animation.CrossFade(WalkState, 0.1f);
            // Clearing the target makes IsNavigating true and stops the facing logic.
            attackedEnemy = null;
            attackState = 0;

        }

        /// <summary>
        /// Plays a random hit animation.
        /// </summary>
        public override void GetHit()
        {
            // Range(0, 2) yields 0 or 1, so each hit clip has an equal chance.
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    Animation.Play(GetHitState1);
                    break;
                case 1:
                    Animation.Play(GetHitState2);
                    break;
            }
        }

        /// <summary>
        /// Die animation and remove network object.
        /// </summary>
        public override void Die()
        {
            CommonDie(); // process death at beginning, so that this will not happen twice (gets called over network)

            if (Animation != null)
            {
                // The death clip cross-fades in over 0.2 s.
                Animation.CrossFade(DieState, 0.2f);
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
            // Reads AttackPower and DamageBonuses from the prefab and divides the damage by the
            // cooldown.
            DragonBreathScript breath = DragonBreathPrefab.GetComponent<DragonBreathScript>();
            if (breath != null)
                return CombatSystem.CombatSystem.CalculateDamage(enemy, breath.AttackPower, breath.DamageBonuses) / AttackCoolDownTime;
            else
                return base.GetDamagePerSecond(enemy);
        }

        #endregion
    }
}
