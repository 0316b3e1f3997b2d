/*
 * Drives a ranged unit through legacy Animation clips named by string. Update runs only on the
 * owner or outside network play: it works out a clamped speed, picks a run, walk or idle clip, and
 * steps attackState on the timer timeSinceAttack. PerformAttack sets state 1; state 1 picks a
 * firing clip; state 2 spawns a gun shot after 0.5 s and gives it the attacker and target; state 3
 * picks a combat idle at 1.1 s; state 4 returns to 0 at 3 s. GetHit forces a short state 10 that
 * ends after 0.5 s, and the RPC passes shot data on to GunShotScript.
 */
using UnityEngine;
using Assets.Scripts.Weapons;

namespace Assets.Scripts.Units
{
    public class GunnerScript : UnitScript
    {
        private const string WalkState = "RGunner_Casual_walk";
        private const string RunState = "RGunner_combat_run";
        private const string IdleState = "RGunner_IDLE";
        private const string AttackState1 = "RGunner_Fire_standing";
        private const string AttackState2 = "RGunner_Fire_squat";
        private const string CombatIdleState1 = "RGunner_Combat_Mode_Standing";
        private const string CombatIdleState2 = "RGunner_Combat_Mode_Squat";
        private const string CombatIdleState3 = "RGunner_Pointing_standing";
        private const string CombatIdleState4 = "RGunner_IDLE";
        private const string DieState1 = "RGunner_Dying_A";
        private const string DieState2 = "RGunner_Dying_B";
        private const string DieState3 = "RGunner_Die_knocked_forward";
        private const string DieState4 = "RGunner_Die_knocked_backward";
        private const string GetHitState1 = "RGunner_Hit_from_front";
        private const string GetHitState2 = "RGunner_Hit_from_left";
        private const string GetHitState3 = "RGunner_Hit_from_righ";

        public Animation Animation;
        public float AttackCoolDownTime = 3.0f;
        public GameObject GunShotPrefab;
        public GameObject Gun;

        private Vector3 lastPosition;
        private float velocity;
        private int attackState;

        private DestroyableObjectScript attackedEnemy;

        /// <summary>
        /// Public. Seconds since the current attack was started in state 1 or since the last
        /// GetHit, both of which reset it to 0.
        /// </summary>
        public float timeSinceAttack;

        public override string UnlockableFeatureName
        {
            get
            {
                return Unlockables.Gunner.FeatureName;
            }
        }

        /// <summary>
        /// True only in states 0 or 3, and only when the target is null or dead; attackedEnemy is
        /// not cleared after a normal attack, so the unit stays stopped until that target dies.
        /// </summary>
        public override bool IsNavigating
        {
            get
            {
                return ((attackState == 0 || attackState == 3) &&
                        ((attackedEnemy == null) ||
                        attackedEnemy.IsDead));
            }
        }

        private void Start()
        {
            // AlwaysAnimate keeps the clips running even when the unit is not being rendered.
            if (PlayHelper.Instance.IsNetworkPlay)
            {
                Animation.cullingType = AnimationCullingType.AlwaysAnimate;
            }

            lastPosition = this.transform.position;
        }

        private void Update()
        {
            if (Animation == null || IsDead)
            {
                return;
            }

            // Unlike the golem, remote copies here skip the velocity and clip updates as well.
            if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine)
            {
                return;
            }

            if (Time.deltaTime > 0)
            {
                velocity = (this.transform.position - lastPosition).magnitude / Time.deltaTime;
                velocity = Mathf.Max(0, velocity);
                velocity = Mathf.Min(10, velocity);
            }

            // Above 1.5 units per second the unit runs in state 0 or 4; between 0.1 and 1.5 it
            // walks only in state 0; otherwise, in state 0, it idles.
            if (velocity > 1.5f)
            {
                if (attackState == 0 || attackState == 4)
                {
                    Animation.CrossFade(RunState, 0.4f);
                }
            }
            else if (velocity > 0.1f && attackState == 0)
            {
                Animation.CrossFade(WalkState, 0.4f);
            }
            else if (attackState == 0)
            {
                Animation.CrossFade(GunnerScript.IdleState, 0.8f);
            }

            lastPosition = this.transform.position;

            // This grows in every state, which is why state 1 and GetHit reset it before they rely
            // on it.
            timeSinceAttack += Time.deltaTime;

            // turn towards enemy
            if (attackState != 0 && attackedEnemy != null && !attackedEnemy.IsDead)
            {
                this.transform.rotation = Quaternion.LookRotation(
                    new Vector3(attackedEnemy.transform.position.x,0,attackedEnemy.transform.position.z) - 
                    new Vector3(this.transform.position.x, 0, this.transform.position.z),
                    new Vector3(0,1,0));
            }

            if (attackState == 1)
            {
                // The integer range 0..2 returns 0 or 1, so each firing clip has equal odds.
                int attackType = Random.Range(0, 2);

                switch (attackType)
                {
                    case 0:
                        Animation.CrossFade(GunnerScript.AttackState1, 0.5f);
                        break;
                    case 1:
                        Animation.CrossFade(GunnerScript.AttackState2, 0.5f);
                        break;
                }

                timeSinceAttack = 0;
                attackState = 2;
            }
            else if (attackState == 2 && (timeSinceAttack > 0.5f))
            {
                // Moving to state 3 first means the shot is spawned only once per attack, 0.5 s
                // after the firing clip starts.
                attackState = 3;

                DestroyableObjectScript attackerDestroyableObjectScript = this.GetComponent<DestroyableObjectScript>();

                if (Gun != null)
                {   
                    // The shot starts 0.8 units along the gun's negative right axis and slightly
                    // below it, facing that way; it is not spawned at all when Gun is null.
                    GameObject gunShot = PlayHelper.Instance.UnifiedInstantiate(null, GunShotPrefab, Gun.transform.position - (Gun.transform.right * 0.8f) - (Gun.transform.up * 0.05f), Quaternion.LookRotation(-Gun.transform.right));

                    if (gunShot != null)
                    {
                        GunShotScript gunShotScript = gunShot.GetComponent<GunShotScript>();

                        // The shot gets the attacker, the target and this unit's networkView; its
                        // damage values live on GunShotScript, as GetDamagePerSecond shows.
                        gunShotScript.SetGunShotData(this.networkView, attackerDestroyableObjectScript, attackedEnemy);
                    }
                }
            }
            else if (attackState == 3 && (timeSinceAttack > 1.1f))
            {
                // Range(0, 4) returns 0 to 3, one case each.
                switch (Random.Range(0, 4))
                {
                    case 0: Animation.CrossFade(CombatIdleState1, 0.4f);
                            break;
                    case 1: Animation.CrossFade(CombatIdleState2, 0.4f);
                            break;
                    case 2: Animation.CrossFade(CombatIdleState3, 0.4f);
                            break;
                    case 3: Animation.CrossFade(IdleState, 0.4f);
                            break;
                }

                attackState = 4;
            }
            else if (attackState == 4 && (timeSinceAttack > 3f))
            {
                attackState = 0;
            }
            else if (attackState == 10 && (timeSinceAttack > 0.5f))
            {
                // The hit reaction from GetHit ends 0.5 s later and control goes back to state 0.
                attackState = 0;
            }
        }

        /// <summary>
        /// RPC receiver that hands the three network IDs straight to the static
        /// GunShotScript.SetGunShotData.
        /// </summary>
        [RPC]
        private void SetGunShotData(NetworkViewID gunShotId, NetworkViewID attackerId, NetworkViewID targetId)
        {
            GunShotScript.SetGunShotData(gunShotId, attackerId, targetId);
        }

        /// <summary>
        /// Only records the target and sets state 1; Update fires in later frames, and the return
        /// value is the caller's cooldown.
        /// </summary>
        public override float PerformAttack(DestroyableObjectScript enemy)
        {
            attackState = 1;

            attackedEnemy = enemy;

            return this.AttackCoolDownTime;
        }

        /// <summary>
        /// Works only before the shot sequence starts (states 0 and 1); from state 2 on the attack
        /// runs to the end. It also clears the target.
        /// </summary>
        public override void AbortAttack()
        {
            if (attackState < 2)
            {
                Animation.CrossFade(GunnerScript.WalkState, 0.3f);

                attackedEnemy = null;

                attackState = 0;
            }
        }

        /// <summary>
        /// Forces state 10 even in the middle of an attack, so a shot still waiting in state 1 or 2
        /// is never fired.
        /// </summary>
        public override void GetHit()
        {
            switch (Random.Range(0, 3))
            {
                case 0: Animation.CrossFade(GunnerScript.GetHitState1, 0.05f);
                        break;
                case 1: Animation.CrossFade(GunnerScript.GetHitState2, 0.05f);
                        break;
                case 2: Animation.CrossFade(GunnerScript.GetHitState3, 0.05f);
                        break;
            }

            attackState = 10;
            timeSinceAttack = 0;
        }

        /// <summary>
        /// Picks one of four death clips at random, then removes the object after DieRemovalDelay.
        /// </summary>
        public override void Die()
        {
            CommonDie();

            if (Animation != null)
            {
                switch (Random.Range(0, 4))
                {
                    case 0: Animation.CrossFade(DieState1, 0.2f);
                            break;
                    case 1: Animation.CrossFade(DieState2, 0.2f);
                            break;
                    case 2: Animation.CrossFade(DieState3, 0.2f);
                            break;
                    case 3: Animation.CrossFade(DieState4, 0.2f);
                            break;
                }
            }

            PlayHelper.Instance.UnifiedDestroy(this.gameObject, DieRemovalDelay);
        }

        /// <summary>
        /// Uses the prefab's GunShotScript damage once per cooldown, and falls back to the base
        /// calculation if the prefab has no such component.
        /// </summary>
        public override float GetDamagePerSecond(DestroyableObjectScript enemy)
        {
            GunShotScript gunshot = GunShotPrefab.GetComponent<GunShotScript>();

            if (gunshot != null)
            {
                return CombatSystem.CombatSystem.CalculateDamage(enemy, gunshot.AttackPower, gunshot.DamageBonuses) / AttackCoolDownTime;
            }

            return base.GetDamagePerSecond(enemy);
        }
    }
}
