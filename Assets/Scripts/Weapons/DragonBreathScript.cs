/*
 * Damages enemies along five rays from the breath object's position on every frame until the
 * object is destroyed. The rays point straight ahead and tilted by ConeAngle either way about the
 * object's up and right axes. Each ray's damaging segment grows out to DamageDistance over
 * BloomingTime. After EmitTime its near end advances the same way, so the segment shrinks to
 * nothing. Reaching EmitTime, or calling AbortAttack, runs StopEmitter, which turns off particle
 * emission and destroys the object CoolDownTime later. In network play only the owner deals
 * damage, and SetSpellData copies the attacker to the other peers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Weapons
{
    public class DragonBreathScript : MonoBehaviour {

        public DestroyableObjectScript Attacker;
        public int AttackPower = 10;
        public CombatSystem.DamageBonus[] DamageBonuses;
        private float timeSinceAttack;
        private bool isDestroying;
        public float EmitTime = 1.5f;
        public float BloomingTime = 0.8f;
        public float DamageTime = 1f;
        public float DamageDistance = 6f;
        public float ConeAngle = 5f;
        public float CoolDownTime = 2f;

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            timeSinceAttack += Time.deltaTime;
            if (timeSinceAttack > this.EmitTime && !isDestroying)
            {
                this.StopEmitter();
            }

            if (PlayHelper.Instance.IsNetworkPlay && !this.networkView.isMine)
                return;

            // The set merges the five rays, so a target crossed by several of them is attacked
            // only once per frame.
            var potentialTargets = new HashSet<DestroyableObjectScript>();
            this.FindTargets(this.gameObject.transform.forward, ref potentialTargets);
            this.FindTargets(Quaternion.AngleAxis(ConeAngle, this.gameObject.transform.up) * this.gameObject.transform.forward, ref potentialTargets);
            this.FindTargets(Quaternion.AngleAxis(-ConeAngle, this.gameObject.transform.up) * this.gameObject.transform.forward, ref potentialTargets);
            this.FindTargets(Quaternion.AngleAxis(ConeAngle, this.gameObject.transform.right) * this.gameObject.transform.forward, ref potentialTargets);
            this.FindTargets(Quaternion.AngleAxis(-ConeAngle, this.gameObject.transform.right) * this.gameObject.transform.forward, ref potentialTargets);

            foreach (var potentialTarget in potentialTargets)
                potentialTarget.DoAttack(this.Attacker, this.AttackPower, this.DamageBonuses, this.DamageTime);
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

        public void AbortAttack()
        {
            // Lowers EmitTime to the elapsed time so the near end starts advancing now. For
            // example, if aborted at 0.6 s, the segment closes at 0.6 + 0.8 = 1.4 s.
            this.EmitTime = Mathf.Min(this.timeSinceAttack, this.EmitTime);
            this.StopEmitter();
        }

        private void FindTargets(Vector3 direction, ref HashSet<DestroyableObjectScript> targets)
        {
            // Worked example with the defaults: at 0.4 s the front is 6 × 0.5 = 3 and the back is
            // 0. At 1.9 s the front is 6 and the back is 6 × (0.4 / 0.8) = 3, so only the span
            // from 3 to 6 units out is hit. From 2.3 s on, the segment has zero length.
            float backDistance = DamageDistance * Mathf.Max(0, Mathf.Min(1, (this.timeSinceAttack - EmitTime) / BloomingTime));
            float frontDistance = DamageDistance * Mathf.Min(1, this.timeSinceAttack / BloomingTime);

            var backStart = this.gameObject.transform.position + direction * backDistance;
            var frontStart = this.gameObject.transform.position + direction * frontDistance;

            Debug.DrawLine(backStart, frontStart, Color.red);

            var rayCasts = Physics.RaycastAll(backStart, frontStart - backStart, frontDistance - backDistance);
            foreach (var rayCast in rayCasts)
            {
                var destroyableObjectScript = rayCast.transform.GetComponent<DestroyableObjectScript>();
                // Hits on the attacker's own team, including the attacker itself, are skipped.
                // Attacker must be set before the first hit, or reading its Team fails.
                if (destroyableObjectScript != null && destroyableObjectScript.Team != this.Attacker.Team)
                {
                    targets.Add(destroyableObjectScript);
                }
            }
        }

        public static void SetSpellData(NetworkViewID dragonBreathId, NetworkViewID attackerId)
        {
            var dragonBreath = NetworkView.Find(dragonBreathId).GetComponent<DragonBreathScript>();
            var attacker = NetworkView.Find(attackerId).GetComponent<DestroyableObjectScript>();
            dragonBreath.Attacker = attacker;
        }

        internal void SetSpellData(NetworkView instantiatingNetworkView, DestroyableObjectScript attacker)
        {
            this.Attacker = attacker;

            // Other peers receive both view IDs under the name SetSpellData. In network play
            // attacker must not be null, since its view ID is read.
            if (PlayHelper.Instance.IsNetworkPlay)
                instantiatingNetworkView.RPC("SetSpellData", RPCMode.Others, this.networkView.viewID, attacker.networkView.viewID);
        }
    }
}
