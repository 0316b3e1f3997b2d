/*
 * Shows a shot effect that deals one hit to Target in Start, then stops its particle emission
 * after EmitTime and destroys itself CoolDownTime later. Because damage happens only in Start,
 * Attacker and Target must be assigned before Start runs, and SetGunShotData is what assigns them.
 * A null Target means no damage. In network play only the owner applies the hit. SetGunShotData
 * forwards the three view IDs so the other peers fill in the same references.
 */
using UnityEngine;

namespace Assets.Scripts.Weapons
{
    public class GunShotScript : MonoBehaviour {

        public DestroyableObjectScript Attacker;
        public DestroyableObjectScript Target;
        public int AttackPower = 10;
        public CombatSystem.DamageBonus[] DamageBonuses;
        private float timeSinceAttack;
        private bool isDestroying;
        public float EmitTime = 0.5f;
        public float CoolDownTime = 2f;

        void Start()
        {
            if (PlayHelper.Instance.IsNetworkPlay && !this.networkView.isMine)
                return;

            if (this.Target != null)
            {
                this.Target.DoAttack(this.Attacker, AttackPower, DamageBonuses);
            }
        }

        // Update is called once per frame
        void Update()
        {
            timeSinceAttack += Time.deltaTime;
            // The isDestroying flag makes StopEmitter run only once, even though Update keeps
            // running during the cooldown.
            if (timeSinceAttack > this.EmitTime && !isDestroying)
            {
                this.StopEmitter();
            }
        }
        
        public void StopEmitter()
        {
            Destroy(this.gameObject, CoolDownTime);
            isDestroying = true;
            ParticleSystem[] particleEmitters = this.GetComponentsInChildren<ParticleSystem>();
            foreach (var particleEmitter in particleEmitters)
            {
                particleEmitter.enableEmission = false;
            }
        }

        public static void SetGunShotData(NetworkViewID gunShotId, NetworkViewID attackerId, NetworkViewID targetId)
        {
            var gunShot = NetworkView.Find(gunShotId).GetComponent<GunShotScript>();
            var attacker = NetworkView.Find(attackerId).GetComponent<DestroyableObjectScript>();
            var target = NetworkView.Find(targetId).GetComponent<DestroyableObjectScript>();
            gunShot.Attacker = attacker;
            gunShot.Target = target;
        }

        internal void SetGunShotData(NetworkView instantiatingNetworkView, DestroyableObjectScript attacker, DestroyableObjectScript attackedEnemy)
        {
            Attacker = attacker;
            Target = attackedEnemy;

            // The RPC is sent only when both units are set, because their view IDs are read.
            // Otherwise the other peers keep whatever references their copy of the shot already
            // had.
            if (PlayHelper.Instance.IsNetworkPlay && (attacker != null && attackedEnemy != null))
                instantiatingNetworkView.RPC("SetGunShotData", RPCMode.Others, this.networkView.viewID, attacker.networkView.viewID, attackedEnemy.networkView.viewID);
        }
    }
}
