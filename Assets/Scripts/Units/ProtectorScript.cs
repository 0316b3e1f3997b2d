/*
 * A unit that keeps one spell bolt parked at its spinning staff. Each cooldown it scans for living
 * enemies in range and releases that bolt at one chosen at random. The held bolt is dropped after
 * release, so the next frame spawns a new one to wait. Only the owner, or a local game, runs this
 * logic, while the bolt sound is relayed to other peers.
 */
namespace Assets.Scripts.Units
{
    using UnityEngine;

    using Assets.Scripts.Weapons;

    internal class ProtectorScript : UnitScript
    {
        /// <summary>
        /// The timer is checked once per frame, so a release happens on the first frame after 0.9 s
        /// have passed.
        /// </summary>
        public float AttackCoolDownTime = 0.9f;

        public float AttackDistance = 20;

        public GameObject StaffObject;

        public GameObject SpellPrefab;

        public float timeSinceLastAttack;

        /// <summary>
        /// The bolt currently waiting at the staff; it is null from release until the next frame
        /// spawns a replacement.
        /// </summary>
        private SpellBoltScript currentSpell;

        public AudioSource BoltAudioSource;

        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
            if (PlayHelper.Instance.IsNetworkPlay && !this.networkView.isMine)
            {
                return;
            }

            if (this.IsDead)
            {
                return;
            }

            // Spins the staff at 50 degrees per second around its local x axis.
            this.StaffObject.transform.Rotate(-50f * Time.deltaTime, 0, 0);

            this.timeSinceLastAttack += Time.deltaTime;

            // A held bolt that Unity has destroyed also compares equal to null here, so it is
            // replaced too.
            if (this.currentSpell == null)
            {
                // Offset one unit, scaled by the staff's x scale, along the staff's negative right
                // axis.
                var spellPosition = this.StaffObject.transform.position - this.StaffObject.transform.right * 1.0f * this.StaffObject.transform.localScale.x;
                var spellInstance = PlayHelper.Instance.UnifiedInstantiate(null, this.SpellPrefab, spellPosition, this.gameObject.transform.rotation);
                if (spellInstance != null)
                {
                    this.currentSpell = spellInstance.GetComponent<SpellBoltScript>();
                    this.currentSpell.IsWaitingForStart = true;
                }
            }

            // The timer resets even when no enemy is found, so the next scan waits a full
            // cooldown.
            if (this.timeSinceLastAttack > this.AttackCoolDownTime)
            {
                this.timeSinceLastAttack = 0;

                var self = this.GetComponent<DestroyableObjectScript>();
                var destroyableObjects = DestroyableObjectScript.AliveDestroyableObjects;
                var enemies = new System.Collections.Generic.List<DestroyableObjectScript>();
                foreach (var unit in destroyableObjects)
                {
                    if (unit.IsDead || unit.Team == self.Team)
                    {
                        continue;
                    }

                    var distance = (this.gameObject.transform.position - unit.gameObject.transform.position).magnitude;
                    if (distance < AttackDistance)
                    {
                        enemies.Add(unit);
                    }
                }

                if (enemies.Count <= 0)
                {
                    return;
                }

                // The bolt is released only if one is held; otherwise the found enemies are
                // ignored until the next cooldown.
                if (this.currentSpell)
                {
                    this.PlayBoltAudio();
                    this.currentSpell.IsWaitingForStart = false;
                    var enemy = enemies[Random.Range(0, enemies.Count)];
                    this.currentSpell.SetSpellBoltData(this.networkView, self, enemy);
                    this.currentSpell = null;
                }
            }
        }

        [RPC]
        private void PlayBoltAudio()
        {
            if (BoltAudioSource != null)
            {
                BoltAudioSource.Play();
            }

            if (PlayHelper.Instance.IsNetworkPlay && this.networkView.isMine)
            {
                this.networkView.RPC("PlayBoltAudio", RPCMode.Others);
            }
        }

        [RPC]
        private void SetSpellBoltData(NetworkViewID spellBoltId, NetworkViewID attackerId, NetworkViewID targetId)
        {
            SpellBoltScript.SetSpellBoltData(spellBoltId, attackerId, targetId);
        }
    }
}
