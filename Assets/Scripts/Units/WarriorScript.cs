/*
 * Drives a melee unit's animation, sword sounds and damage from a per-frame state machine held in
 * attackState. PerformAttack only arms an attack (state 1) and returns the cooldown. Later Update
 * calls pick a random swing and sound, apply damage through the target's DoAttack partway in
 * (state 3), and return to idle 1.5 s after the swing began. GetHit switches to a hurt state (10)
 * for one second. Between attacks the run, walk or idle clip follows the speed over the last four
 * frames. In network play only the owning instance runs this machine, and each sound method relays
 * itself to other peers by RPC.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Units
{
    public class WarriorScript : UnitScript
    {
        private const string WalkState = "go";
        private const string RunState = "battlerun";
        private const string IdleState = "standby";
        private const string AttackState1 = "attack01";
        private const string AttackState2 = "attack02";
        private const string AttackState3 = "attack03";
        private const string DieState = "death";
        private const string GetHitState = "hurt";

        public CombatSystem.DamageBonus[] DamageBonuses;
        public int AttackPower = 30;
        /// <summary>
        /// Returned from PerformAttack and used as the divisor in GetDamagePerSecond. Because that
        /// division is floating-point, a value of 0 gives a non-finite result rather than an
        /// exception.
        /// </summary>
        public float AttackCoolDownTime = 5;
        
        public Animation Animation;

        public AudioSource SwordSmallSwingAudioSource;
        public AudioSource SwordStabAudioSource;
        public AudioSource SwordLargeSwingAudioSource;

        private Vector3 lastPosition;
        /// <summary>
        /// Holds at most four per-frame speeds, newest at index 0. Run and walk are chosen only
        /// when every stored sample reaches its threshold, so one fast frame cannot start the run
        /// clip.
        /// </summary>
        private List<float> velocityHistory = new List<float>();
        private float velocity;
        /// <summary>
        /// Attack phase codes: 0 idle, 1 attack requested, 2 swinging before damage, 3 damage dealt
        /// and recovering, 10 hurt.
        /// </summary>
        private int attackState;
        private DestroyableObjectScript attackedEnemy;
        public float timeSinceAttack;

        public override string UnlockableFeatureName
        {
            get { return Unlockables.Warrior.FeatureName; }
        }

        public override bool IsMelee
        {
            get { return true; }
        }

        public override bool IsNavigating
        {
            get
            {
                // Movement is suspended only while some phase is active against a living target. A
                // hurt unit facing a live target therefore also reports false, and a target dying
                // mid-swing releases the unit at once.
                return this.attackState == 0 || this.attackedEnemy == null || this.attackedEnemy.IsDead;
            }
        }

        // Use this for initialization
	    void Start ()
	    {
	        if (PlayHelper.Instance.IsNetworkPlay)
	            Animation.cullingType = AnimationCullingType.AlwaysAnimate; // This is not okay, but is needed to sync the animation!

            // Seeding the last position keeps the first speed sample from being measured against
            // the world origin.
            lastPosition = transform.position;

            Animation[RunState].speed = 0.7f;
	    }
	
	    // Update is called once per frame
	    void Update () 
        {
            if (Animation == null || IsDead)
                return;

            // Remote copies skip everything below, including damage, so each hit is applied once,
            // by the owner.
            if (PlayHelper.Instance.IsNetworkPlay && !this.networkView.isMine)
                return;

            bool isRunning = true;
            bool isWalking = true;
            if (Time.deltaTime > 0)
            {
                velocityHistory.Insert(0, (this.transform.position - lastPosition).magnitude/ Time.deltaTime);
                if (velocityHistory.Count > 4)
                {
                    velocityHistory.RemoveAt(velocityHistory.Count - 1);
                }
            }

            // Averages the samples and clears a flag whenever any sample falls below its
            // threshold. Example: samples 1.2, 0.8, 1.5 and 2.0 clear isRunning (0.8 < 1.0) but
            // keep isWalking, and the average is 1.375.
            this.velocity = 0;
            foreach (var historyVelocity in velocityHistory)
            {
                this.velocity += historyVelocity;
                if (historyVelocity < 1.0f)
                    isRunning = false;
                if (historyVelocity < 0.1f)
                    isWalking = false;
            }
            this.velocity /= velocityHistory.Count;
            this.velocity = Mathf.Max(0, this.velocity);
            this.velocity = Mathf.Min(10, this.velocity);

            // Running may continue after damage has been dealt (state 3). Walking and idle only
            // take over in state 0, so they never interrupt an active swing.
            if (isRunning && (attackState == 0 || attackState == 3)) 
            {
                if (!Animation.IsPlaying(RunState))
                    Animation.Play(RunState);
            }
            else if (isWalking && attackState == 0) 
            {
                if (!Animation.IsPlaying(WalkState))
                    Animation.Play(WalkState);
            }
            else if (attackState == 0)
            {
                Animation.CrossFade(IdleState, 0.8f);
            }

            lastPosition = transform.position;

            timeSinceAttack += Time.deltaTime;

            if (this.attackState != 0 && this.attackedEnemy != null && !attackedEnemy.IsDead)
            {
                this.transform.rotation = Quaternion.LookRotation(
                    new Vector3(attackedEnemy.transform.position.x, 0, attackedEnemy.transform.position.z) - 
                        new Vector3(this.transform.position.x, 0, this.transform.position.z),
                    new Vector3(0, 1, 0));
            }

            if (this.attackState == 1)
            {
                switch (Random.Range(0, 3))
                {
                    case 0:
                        PlaySwordSmallSwingSound();
                        Animation.CrossFade(AttackState1, 0.5f);
                        break;
                    case 1:
                        PlaySwordStabSound();
                        Animation.CrossFade(AttackState2, 0.5f);
                        break;
                    case 2:
                        PlaySwordLargeSwingSound();
                        Animation.CrossFade(AttackState3, 0.5f);
                        break;
                }
                this.timeSinceAttack = 0;
                attackState = 2;
            }
            else if (attackState == 2 
                && ((Animation.IsPlaying(AttackState1) && timeSinceAttack > 0.74f)
                    || (Animation.IsPlaying(AttackState2) && timeSinceAttack > 0.74f - 0.11f)
                    || (Animation.IsPlaying(AttackState3) && timeSinceAttack > 1.02f)))
            {
                // Damage lands 0.74 s into attack01, 0.63 s into attack02 and 1.02 s into
                // attack03, each only while that clip is still playing. The phase moves to 3 even
                // when no damage can be applied, so a missing attacker component or target does
                // not stall the swing.
                attackState = 3;
                var destroyableObjectScript = GetComponent<DestroyableObjectScript>();
                if (destroyableObjectScript != null && attackedEnemy != null)
                {
                    attackedEnemy.DoAttack(destroyableObjectScript, this.AttackPower, this.DamageBonuses);
                }
            }
            else if (attackState == 3 && timeSinceAttack > 1.5f)
            {
                // Recovery ends 1.5 s after the swing began. That is 0.76 s after the hit for
                // attack01, 0.87 s for attack02 and 0.48 s for attack03.
                Animation.CrossFade(IdleState, 1.0f);
                attackState = 0;
            }
            else if (attackState == 10 && timeSinceAttack > 1.0f)
            {
                Animation.CrossFade(IdleState, 0.1f);
                attackState = 0;
            }
	    }

        /// <summary>
        /// Each sound plays after a fixed delay: large 1.0 s, stab 0.35 s, small 0.6 s. The owner
        /// then repeats the call on other peers; their copies have isMine false, so they play the
        /// sound without relaying it again.
        /// </summary>
        [RPC]
        private void PlaySwordLargeSwingSound()
        {
            this.SwordLargeSwingAudioSource.PlayDelayed(1.0f);
            if (PlayHelper.Instance.IsNetworkPlay && this.networkView.isMine == true)
                this.networkView.RPC("PlaySwordLargeSwingSound", RPCMode.Others);
        }

        [RPC]
        private void PlaySwordStabSound()
        {
            this.SwordStabAudioSource.PlayDelayed(0.35f);
            if (PlayHelper.Instance.IsNetworkPlay && this.networkView.isMine == true)
                this.networkView.RPC("PlaySwordStabSound", RPCMode.Others);
        }

        [RPC]
        private void PlaySwordSmallSwingSound()
        {
            this.SwordSmallSwingAudioSource.PlayDelayed(0.6f);
            if (PlayHelper.Instance.IsNetworkPlay && this.networkView.isMine == true)
                this.networkView.RPC("PlaySwordSmallSwingSound", RPCMode.Others);
        }

        public override float PerformAttack(DestroyableObjectScript enemy)
        {
            attackState = 1;
            attackedEnemy = enemy;
            return AttackCoolDownTime;
        }

        public override void AbortAttack()
        {
            // An attack can be cancelled only before its swing starts. Once in state 2 or 3 it
            // plays through.
            if (attackState == 1)
            {
                Animation.CrossFade(WalkState, 0.3f);
                attackedEnemy = null;
                attackState = 0;
            }
        }

        /// <summary>
        /// Overrides any phase, so a swing still in state 2 ends without dealing damage. The target
        /// reference is kept.
        /// </summary>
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
            PlayHelper.Instance.UnifiedDestroy(gameObject, DieRemovalDelay);
        }

        public override float GetDamagePerSecond(DestroyableObjectScript enemy)
        {
            // Spreads one hit's damage over the cooldown. For example, a hit worth 30 with the
            // default 5 s cooldown gives 6 per second.
            return CombatSystem.CombatSystem.CalculateDamage(enemy, AttackPower, this.DamageBonuses)/AttackCoolDownTime;
        }

    }

}
