/*
 * Base building for a team that attacks on its own: on the non-remote instance, Update counts down
 * a cooldown, scans the living objects for the closest one on the opposing team, and casts a spell
 * bolt through PerformAttack if that one is within AttackDistance. LaunchNuke and
 * ShieldAllFriendlyUnits are one-shot abilities; each uses up the local player's unlock and
 * re-reads its availability flag. Die reports the building's team to MainLogic as killed.
 */
using UnityEngine;
using Assets.Scripts.Weapons;

namespace Assets.Scripts.Units
{
    public class MainBuildingScript : UnitScript
    {
        public float AttackDistance = 20f;
        public float AttackCoolDownTime = 0.5f;
        public float ShieldSpellTime = 8f;
        public GameObject SpellBoltPrefab;
        public GameObject NukeDesignatorPrefab;

        private string enemyTeam;
        private float attackCooldown;
        private GameObject spellBolt;
        public bool HasNukeAvailable;
        public bool HasMassShieldAvailable;
        public GameObject ShieldSpellPrefab;

        private void Start()
        {
            DestroyableObjectScript destroyableObject = this.GetComponent<DestroyableObjectScript>();

            if (destroyableObject != null)
            {
                // Team "Blue" maps to enemy "Red", and any other team maps to "Blue".
                enemyTeam = (destroyableObject.Team == "Blue") ? "Red" : "Blue";
            }

            // Both flags come from MainLogic.Instance.Player, not from the building's own team.
            HasNukeAvailable = MainLogic.Instance.Player.HasUnlocked(Unlockables.Nuke.FeatureName);
            HasMassShieldAvailable = MainLogic.Instance.Player.HasUnlocked(Unlockables.MassShield.FeatureName);
        }

        private void Update()
        {
            if (MainLogic.IsGameOver)
            {
                return;
            }

            if (PlayHelper.Instance.IsRemote(this.GetComponent<DestroyableObjectScript>()))
            {
                return;
            }

            // When no enemy is in range the scan repeats every AttackCoolDownTime; after a cast,
            // PerformAttack's return value sets the next wait.
            attackCooldown -= Time.deltaTime;

            if (attackCooldown <= 0)
            {
                attackCooldown = AttackCoolDownTime;

                DestroyableObjectScript target = null;

                float closestDistance = float.MaxValue;

                // find closest enemy in range
                System.Collections.Generic.List<DestroyableObjectScript> allDestroyableObjects = DestroyableObjectScript.AliveDestroyableObjects;

                foreach (DestroyableObjectScript destroyableObject in allDestroyableObjects)
                {
                    if ((destroyableObject.Team != enemyTeam) || destroyableObject.IsDead)
                    {
                        continue;
                    }

                    float distance = (destroyableObject.transform.position - this.transform.position).magnitude;

                    if (distance < closestDistance)
                    {
                        target = destroyableObject;
                        closestDistance = distance;
                    }
                }

                // The closest enemy is chosen first and range is checked afterwards, so if the
                // nearest one is 25 units away nothing is cast this cycle.
                if ((target != null) && (closestDistance < AttackDistance))
                {
                    attackCooldown = PerformAttack(target);
                }
            }
        }

        public override float PerformAttack(DestroyableObjectScript enemy)
        {
            if (SpellBoltPrefab != null)
            {
                // The bolt appears 10 units above the building's origin.
                Vector3 boltOffset = new Vector3(0f, 10f, 0f);

                spellBolt = PlayHelper.Instance.UnifiedInstantiate(null, SpellBoltPrefab, this.gameObject.transform.position + boltOffset,
                                                                          Quaternion.identity);

                if (spellBolt != null)
                {
                    SpellBoltScript spellBoltScript = spellBolt.GetComponent<SpellBoltScript>();

                    // The bolt is given the attacker, the target and this building's networkView.
                    spellBoltScript.SetSpellBoltData(this.networkView, this.GetComponent<DestroyableObjectScript>(), enemy);
                }
            }

            return this.AttackCoolDownTime;
        }

        /// <summary>
        /// RPC receiver that hands the IDs on to the static SpellBoltScript.SetSpellBoltData.
        /// </summary>
        [RPC]
        private void SetSpellBoltData(NetworkViewID spellBoltId, NetworkViewID attackerId, NetworkViewID targetId)
        {
            SpellBoltScript.SetSpellBoltData(spellBoltId, attackerId, targetId);
        }

        public override void Die()
        {
            // Team is read before base.Die runs and is passed to PlayerKilled afterwards.
            DestroyableObjectScript destroyableObject = this.GetComponent<DestroyableObjectScript>();
            string team = destroyableObject.Team;

            base.Die();

            MainLogic.Instance.PlayerKilled(team);
        }

        public void LaunchNuke()
        {
            // The designator is spawned at the fixed point (-1000, 0, 0).
            PlayHelper.Instance.UnifiedInstantiate(null, NukeDesignatorPrefab, new Vector3(-1000f,0f,0f), Quaternion.identity);

            MainLogic.Instance.Player.ClearUnlock(Unlockables.Nuke.FeatureName);

            // The flag is read again from the player rather than set to false.
            HasNukeAvailable = MainLogic.Instance.Player.HasUnlocked(Unlockables.Nuke.FeatureName);
        }

        public void ShieldAllFriendlyUnits()
        {
            System.Collections.Generic.List<DestroyableObjectScript> allDestroyableObjects = DestroyableObjectScript.AliveDestroyableObjects;

            foreach (DestroyableObjectScript destroyableObject in allDestroyableObjects)
            {
                // Only living, non-null objects on this unit's own Team get the shield.
                if ((destroyableObject == null) || (Team != destroyableObject.Team) || destroyableObject.IsDead)
                {
                    continue;
                }

                Collider collider = destroyableObject.GetComponent<Collider>();
                Vector3 position = destroyableObject.transform.position;

                // The effect is centred on the collider bounds when there is a collider, otherwise
                // on the transform.
                if (collider != null)
                {
                    position = collider.bounds.center;
                }

                PlayHelper.Instance.UnifiedInstantiate(destroyableObject.gameObject, ShieldSpellPrefab, position, destroyableObject.transform.rotation);

                // Shield time only grows: 3 s left becomes 8, while 10 s left stays 10.
                destroyableObject.ShieldTime = Mathf.Max(destroyableObject.ShieldTime, ShieldSpellTime);
            }

            MainLogic.Instance.Player.ClearUnlock(Unlockables.MassShield.FeatureName);

            HasMassShieldAvailable = MainLogic.Instance.Player.HasUnlocked(Unlockables.MassShield.FeatureName);
        }
    }
}
