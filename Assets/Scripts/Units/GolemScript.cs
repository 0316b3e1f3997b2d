/*
 * Drives a melee unit's animation and attacks. Update works out a clamped speed from
 * frame-to-frame movement and feeds it to the Animator, then steps an integer attackState machine
 * that PerformAttack starts by setting it to 1. From state 1 the unit either punches (states 2 to
 * 6), landing four quarter-power hits at fixed times after attackStartTime, or, from level 2 on,
 * stomps (states 12 and 13) to disorient nearby enemies. IsNavigating reads the same animator
 * state and attackedEnemy so the unit stands still while it attacks a live target. Sounds play
 * locally and are repeated on other peers through RPCs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Units
{
    public class GolemScript : UnitScript
    {
        /// <summary>
        /// Half-width of the random pitch range for punches, so each punch plays at a pitch between
        /// 0.9 and 1.1.
        /// </summary>
        private const float AudioPitchSpread = 0.1f;

        /// <summary>
        /// Total damage of a full punch combo, dealt as four hits of AttackPower / 4 each; Start
        /// raises it at level 3, so 40 becomes 60 and each hit does 15.
        /// </summary>
        public int AttackPower = 40;
        public float AttackCoolDownTime = 5.0f;
        /// <summary>
        /// Start adds this to both current and maximum hit points when Level is at least 1.
        /// </summary>
        public int Level1HitPointBonus = 100;
        public int Level3AttackPowerBonus = 20;
        /// <summary>
        /// Stomp radius in world units; enemies inside it get DisorientTime seconds added to their
        /// nav agent's attackCooldown.
        /// </summary>
        public float DisorientDistance = 3.0f;
        public float DisorientTime = 2.0f;

        public CombatSystem.DamageBonus[] DamageBonuses;
        public Animator Animator;
        public GameObject GroundAttackDustPrefab;
        public AudioSource PunchAudioSource;
        public AudioSource StompAudioSource;

        /// <summary>
        /// Full-path hashes, compared against layer 0's AnimatorStateInfo.nameHash and passed to
        /// Play and CrossFade.
        /// </summary>
        private static readonly int IdleState = Animator.StringToHash("Base Layer.Idle01");
        private static readonly int WalkState = Animator.StringToHash("Base Layer.Walk");
        private static readonly int AttackState1 = Animator.StringToHash("Base Layer.Attack01");
        private static readonly int AttackState2 = Animator.StringToHash("Base Layer.Attack02");
        private static readonly int DieState = Animator.StringToHash("Base Layer.Die");
        private static readonly int GetHitState = Animator.StringToHash("Base Layer.GetHit");

        private Vector3 lastPosition;
        private float attackStartTime;
        /// <summary>
        /// 0 is idle, 1 is a requested attack, 2 to 5 are punch hits still to land, 6 is punch
        /// recovery, 12 is a pending stomp and 13 is stomp recovery.
        /// </summary>
        private int attackState;
        private DestroyableObjectScript attackedEnemy;
        /// <summary>
        /// Units per second, clamped to 0..10 in Update and kept from the previous frame when
        /// deltaTime is 0.
        /// </summary>
        private float velocity;

        public override bool IsMelee
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns false only while layer 0 plays either attack state against a target that is
        /// still alive; with no Animator it always allows navigation.
        /// </summary>
        public override bool IsNavigating
        {
            get
            {
                if (Animator != null)
                {
                    AnimatorStateInfo stateInfo = Animator.GetCurrentAnimatorStateInfo(0);

                    // lock navigator during attack...
                    return (
                        (!(stateInfo.nameHash == AttackState1 ||
                        stateInfo.nameHash == AttackState2)) ||
                        (attackedEnemy == null) ||
                        attackedEnemy.IsDead
                    );
                }

                return true;
            }
        }

        /// <summary>
        /// Each of the three upgrade checks asks the player of this unit's Team whether the
        /// matching feature is unlocked.
        /// </summary>
        public override bool CanBeUpgradedToLevel1
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.GolemLevel1.FeatureName);
            }
        }

        public override bool CanBeUpgradedToLevel2
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.GolemLevel2.FeatureName);
            }
        }

        public override bool CanBeUpgradedToLevel3
        {
            get
            {
                return MainLogic.Instance.TeamPlayers[Team].HasUnlocked(Unlockables.GolemLevel3.FeatureName);
            }
        }

        public override Unlockables.UnlockableFeature Level1Upgrade
        {
            get
            {
                return Unlockables.GolemLevel1;
            }
        }

        public override Unlockables.UnlockableFeature Level2Upgrade
        {
            get
            {
                return Unlockables.GolemLevel2;
            }
        }

        public override Unlockables.UnlockableFeature Level3Upgrade
        {
            get
            {
                return Unlockables.GolemLevel3;
            }
        }

        /// <summary>
        /// Start runs once per object, so the level bonuses below are added a single time.
        /// </summary>
        private void Start()
        {
            lastPosition = this.transform.position;

            if (Level >= 1)
            {
                DestroyableObjectScript destroyableObject = this.GetComponent<DestroyableObjectScript>();

                if (destroyableObject != null)
                {
                    destroyableObject.HitPoints += Level1HitPointBonus;
                    destroyableObject.MaxHitPoints += Level1HitPointBonus;
                }
            }

            if (Level >= 3)
            {
                // This changes the public field itself, so the hit damage and GetDamagePerSecond
                // both use the raised value.
                AttackPower += Level3AttackPowerBonus;
            }

            print("Golem Animator layer=" + Animator.GetLayerName(0));
        }

        private void Update()
        {
            if (Animator == null || IsDead)
            {
                return;
            }

            // Skips the division when deltaTime is 0 (for example while paused), so velocity keeps
            // its last value.
            if (Time.deltaTime > 0)
            {
                // For example, 0.05 units moved in a 0.02 s frame gives 2.5 units per second.
                velocity = (this.transform.position - lastPosition).magnitude / Time.deltaTime;
                velocity = Mathf.Max(0, velocity);
                velocity = Mathf.Min(10, velocity);
            }

            lastPosition = this.transform.position;

            // This runs on every peer, remote copies included, so their walk blend follows
            // replicated movement; everything below runs only on the owner.
            Animator.SetFloat("Velocity", velocity);

            if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine)
            {
                return;
            }

            if (MainLogic.IsGameOver)
            {
                return;
            }

            AnimatorStateInfo stateInfo = Animator.GetCurrentAnimatorStateInfo(0);

            // Walk playback speed grows with movement: at 2 units per second it is 3.4, and below
            // about 0.29 units per second it stays at 0.5.
            if (stateInfo.nameHash == WalkState && attackState == 0)
            {
                Animator.speed = Mathf.Max(1.7f * velocity, 0.5f);
            }
            else
            {
                Animator.speed = 1;
            }

            if (attackState == 0 && velocity > 0.1f)
            {
                Animator.Play(WalkState);
            }

            // turn towards enemy
            if (attackState != 0 && attackedEnemy != null && !attackedEnemy.IsDead)
            {
                this.transform.rotation = Quaternion.LookRotation(
                    new Vector3(attackedEnemy.transform.position.x, 0, attackedEnemy.transform.position.z) -
                    new Vector3(this.transform.position.x, 0, this.transform.position.z),
                    new Vector3(0, 1, 0));
            }

            DestroyableObjectScript attackingDestroyableObject = this.GetComponent<DestroyableObjectScript>();

            // With attackTypes at 1, Random.Range(0, 1) always returns 0, so units below level 2
            // always punch; from level 2 the integer range 0..2 picks punch or stomp with equal
            // odds.
            if (attackState == 1)
            {
                Animator.speed = 1.0f;

                int attackTypes = 1;

                if (Level >= 2)
                {
                    attackTypes++;
                }

                int attackType = Random.Range(0, attackTypes);

                switch(attackType)
                {
                    case 0: Animator.CrossFade(AttackState1, 0.2f);
                            attackState = 2;
                            break;
                    case 1: Animator.CrossFade(AttackState2, 0.2f);
                            attackState = 12;
                            break;
                }

                // Every later stage deadline is measured from this Time.fixedTime stamp.
                attackStartTime = Time.fixedTime;
            }
            else if (attackState == 2 && (Time.fixedTime > attackStartTime + 1.75))
            {
                // The four punch hits land 1.75, 1.9, 2.25 and 2.45 s after the start; each stage
                // advances once, so each hit fires only once, and a null target just skips the
                // damage.
                if (attackedEnemy != null)
                {
                    PlayPunchSound();
                    // This is integer division: an AttackPower of 42 gives 10 per hit, so the
                    // combo deals 40 and the remainder is lost.
                    attackedEnemy.DoAttack(attackingDestroyableObject, AttackPower / 4, DamageBonuses);
                }

                attackState = 3;
            }
            else if (attackState == 3 && (Time.fixedTime > attackStartTime + 1.9))
            {
                if (attackedEnemy != null)
                {
                    PlayPunchSound();
                    attackedEnemy.DoAttack(attackingDestroyableObject, AttackPower / 4, DamageBonuses);
                }

                attackState = 4;
            }
            else if (attackState == 4 && (Time.fixedTime > attackStartTime + 2.25))
            {
                if (attackedEnemy != null)
                {
                    PlayPunchSound();
                    attackedEnemy.DoAttack(attackingDestroyableObject, AttackPower / 4, DamageBonuses);
                }

                attackState = 5;
            }
            else if (attackState == 5 && (Time.fixedTime > attackStartTime + 2.45))
            {
                if (attackedEnemy != null)
                {
                    PlayPunchSound();
                    attackedEnemy.DoAttack(attackingDestroyableObject, AttackPower / 4, DamageBonuses);
                }

                // Once the last hit lands, the golem blends back to walk or idle, but the state is
                // kept until 3.5 s so no new strike begins in Update yet.
                attackState = 6;

                if (velocity > 0.1)
                {
                    Animator.CrossFade(WalkState, 0.2f);
                }
                else
                {
                    Animator.CrossFade(IdleState, 0.2f);
                }
            }
            else if (attackState == 6 && (Time.fixedTime > attackStartTime + 3.5f))
            {
                // Back at state 0, the walk handling near the top of Update takes over again.
                attackState = 0;

                if (velocity > 0.1)
                {
                    Animator.CrossFade(WalkState, 0.2f);
                }
            }
            else if (attackState == 12 && (Time.fixedTime > attackStartTime + 0.98f))
            {
                // The stomp lands 0.98 s after the start and spawns dust slightly ahead of and to
                // the right of the golem.
                if (GroundAttackDustPrefab != null)
                {
                    PlayHelper.Instance.UnifiedInstantiate(null, GroundAttackDustPrefab, this.transform.position + this.transform.forward * 0.75f + this.transform.right * 0.1f, this.transform.rotation);
                }
                
                PlayStompSound();

                DestroyableObjectScript ourDestroyableObject = this.GetComponent<DestroyableObjectScript>();

                // disorient enemies that are too close to us
                List<DestroyableObjectScript> allDestroyableObjects = DestroyableObjectScript.AliveDestroyableObjects;

                foreach (DestroyableObjectScript destroyableObject in allDestroyableObjects)
                {
                    // An enemy is any living object on a team other than ours, so a golem with no
                    // DestroyableObjectScript affects nobody.
                    if ((ourDestroyableObject != null) && (destroyableObject.Team != ourDestroyableObject.Team) && !destroyableObject.IsDead)
                    {
                        float distance = (destroyableObject.transform.position - this.transform.position).magnitude;

                        // The distance is measured in full 3D, height included.
                        if (distance < DisorientDistance)
                        {
                            UnitScript unit = destroyableObject.GetComponent<UnitScript>();

                            if (unit != null)
                            {
                                // Cancels the victim's own attack first, then plays its hit
                                // reaction.
                                unit.AbortAttack();
                                unit.GetHit();
                            }

                            NavAgentBase navAgentBase = destroyableObject.GetComponent<NavAgentBase>();

                            if (navAgentBase != null)
                            {
                                navAgentBase.attackCooldown += DisorientTime;
                            }
                        }
                    }
                }

                attackState = 13;
            }
            else if (attackState == 13 && (Time.fixedTime > attackStartTime + 4))
            {
                // The stomp branch ends 4 s after the start.
                attackState = 0;

                if (velocity > 0.1)
                {
                    Animator.CrossFade(WalkState, 0.2f);
                }
                else
                {
                    Animator.CrossFade(IdleState, 0.2f);
                }
            }
        }

        /// <summary>
        /// The owner plays the sound and then sends the RPC to Others; receivers are not the owner,
        /// so they only play it and never send it on. Each peer chooses its own pitch.
        /// </summary>
        [RPC]
        private void PlayPunchSound()
        {
            PunchAudioSource.pitch = 1 + Random.Range(-AudioPitchSpread, AudioPitchSpread);
            PunchAudioSource.Play();

            if (PlayHelper.Instance.IsNetworkPlay && networkView.isMine)
            {
                this.networkView.RPC("PlayPunchSound", RPCMode.Others);
            }
        }

        /// <summary>
        /// Sent on the same path as PlayPunchSound, but with no change of pitch.
        /// </summary>
        [RPC]
        private void PlayStompSound()
        {
            StompAudioSource.Play();

            if (PlayHelper.Instance.IsNetworkPlay && networkView.isMine)
            {
                this.networkView.RPC("PlayStompSound", RPCMode.Others);
            }
        }

        /// <summary>
        /// Only records the target and requests an attack; Update plays the animation and deals the
        /// hits in later frames. The return value is the caller's cooldown. Calling it during an
        /// attack starts over from state 1.
        /// </summary>
        public override float PerformAttack(DestroyableObjectScript enemy)
        {
            attackState = 1;

            attackedEnemy = enemy;

            return this.AttackCoolDownTime;
        }

        /// <summary>
        /// Does nothing when idle; otherwise it drops any hits not yet landed. attackedEnemy is
        /// kept.
        /// </summary>
        public override void AbortAttack()
        {
            if (attackState != 0)
            {
                attackState = 0;

                Animator.CrossFade((velocity > 0.1) ? WalkState : IdleState, 0.2f);
            }
        }

        /// <summary>
        /// Leaves attackState alone, so punch hits or a stomp already under way still land on time.
        /// </summary>
        public override void GetHit()
        {
            Animator.CrossFade(GetHitState, 0.05f);
        }

        /// <summary>
        /// Once CommonDie has run, Update returns early through IsDead, and the object is removed
        /// after DieRemovalDelay.
        /// </summary>
        public override void Die()
        {
            CommonDie();

            Animator.CrossFade(DieState, 0.2f);

            PlayHelper.Instance.UnifiedDestroy(this.gameObject, DieRemovalDelay);
        }

        /// <summary>
        /// Counts the whole combo once per cooldown: if CalculateDamage returned 40 unchanged, the
        /// result is 40 / 5 = 8 per second.
        /// </summary>
        public override float GetDamagePerSecond(DestroyableObjectScript enemy)
        {
            return CombatSystem.CombatSystem.CalculateDamage(enemy, this.AttackPower, this.DamageBonuses) / AttackCoolDownTime;
        }
    }
}
