namespace Assets.Scripts.Units
{
    using UnityEngine;

    using Assets.Scripts.Achievements;

    /// <summary>
    /// Base class for units. Subclasses override its virtual hooks for attacking, being hit, dying
    /// and estimating damage, and the defaults do little or nothing. CommonDie holds the death
    /// handling they share: marking the unit dead, spawning the death object, the sound, scoring
    /// and experience. In network play the owner relays the death sound to other peers by RPC.
    /// </summary>
    public abstract class UnitScript : MonoBehaviour
    {
        public int ExperiencePoints; // Score points awarded to whomever kills this unit

        /// <summary>
        /// Plain virtual auto-properties; subclasses replace several of them with computed getters.
        /// </summary>
        public virtual bool IsNavigating { get; set; }

        public virtual bool IsDead { get; set; }

        public virtual string UnlockableFeatureName { get; set; }

        public virtual bool CanBeUpgraded { get; set; }

        public virtual bool CanBeUpgradedToLevel1 { get; set; }

        public virtual bool CanBeUpgradedToLevel2 { get; set; }

        public virtual bool CanBeUpgradedToLevel3 { get; set; }

        public virtual Unlockables.UnlockableFeature Level1Upgrade { get; set; }

        public virtual Unlockables.UnlockableFeature Level2Upgrade { get; set; }

        public virtual Unlockables.UnlockableFeature Level3Upgrade { get; set; }

        public virtual bool IsMelee
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Subclasses unlock extra behaviour at thresholds of 1, 2 and 3.
        /// </summary>
        public int Level;

        public AudioClip DieAudio;

        public GameObject DeathObject;

        /// <summary>
        /// Seconds a dead unit stays before removal: 10 at quality level 0, otherwise 15.
        /// </summary>
        protected float DieRemovalDelay
        {
            get
            {
                return QualitySettings.GetQualityLevel() == 0 ? 10 : 15;
            }
        }

        /// <summary>
        /// Only units on the local player's team are reported as spawned; a unit without
        /// DestroyableObjectScript has an empty Team and normally won't match.
        /// </summary>
        public void Awake()
        {
            if (MainLogic.Instance != null && MainLogic.Instance.Player != null && this.Team == MainLogic.Instance.Player.Team)
            {
                AchievementAccountant.OnUnitSpawned(this);
            }
        }

        protected string Team
        {
            get
            {
                var destroyableObjectScript = this.GetComponent<DestroyableObjectScript>();
                if (destroyableObjectScript != null)
                {
                    return destroyableObjectScript.Team;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The default does nothing and asks the caller to wait 1 second.
        /// </summary>
        public virtual float PerformAttack(DestroyableObjectScript enemy)
        {
            return 1.0f;
        }

        public virtual void AbortAttack()
        {
        }

        public virtual void GetHit()
        {
        }

        /// <summary>
        /// The default destroys the unit at once; subclasses call CommonDie themselves and destroy
        /// after DieRemovalDelay so a death animation can play.
        /// </summary>
        public virtual void Die()
        {
            this.CommonDie();
            PlayHelper.Instance.UnifiedDestroy(gameObject);
        }

        public void CommonDie()
        {
            // Set first so that subclass Update methods, which check IsDead, stop driving the
            // unit.
            this.IsDead = true;

            GameObject deathObject = null;
            if (this.DeathObject != null)
            {
                deathObject = PlayHelper.Instance.UnifiedInstantiate(
                    null,
                    this.DeathObject,
                    this.gameObject.transform.position,
                    this.gameObject.transform.rotation);
            }

            // The sound is attached to the spawned death object if there is one, otherwise to the
            // unit itself.
            this.PlayDieSound(deathObject);

            MainLogic.Instance.ScoreBoard.UnitKilled(this.gameObject);

            MainLogic.Instance.UnitKilled(this.gameObject);

            var destroyableObject = this.GetComponent<DestroyableObjectScript>();

            if (destroyableObject != null)
            {
                var player = MainLogic.Instance.Player;

                // Do not award points to own or friendly unit death.
                if (destroyableObject.Team != player.Team)
                {
                    player.ExperiencePoints += this.ExperiencePoints;
                }
            }
        }

        /// <summary>
        /// Plays only when both DieAudio and an AudioSource on the unit exist. A new source copies
        /// that AudioSource's distances and volume.
        /// </summary>
        private void PlayDieSound(GameObject deathObject)
        {
            var audioSource = this.GetComponent<AudioSource>();
            if (DieAudio != null && audioSource != null)
            {
                AudioSource audio;
                if (deathObject != null)
                {
                    audio = deathObject.AddComponent<AudioSource>();
                }
                else
                {
                    audio = this.gameObject.AddComponent<AudioSource>();
                }

                audio.minDistance = audioSource.minDistance;
                audio.maxDistance = audioSource.maxDistance;
                audio.volume = audioSource.volume;

                audio.clip = DieAudio;

                audio.Play();

                // Others receive the network view ID of the object the new source was added to and
                // replay the sound there via PlayDieSoundRpc.
                if (PlayHelper.Instance.IsNetworkPlay && this.networkView.isMine)
                {
                    this.networkView.RPC(
                        "PlayDieSoundRpc",
                        RPCMode.Others,
                        audio.networkView.viewID);
                }
            }
        }

        [RPC]
        private void PlayDieSoundRpc(NetworkViewID parentObjectId)
        {
            var parentObject = NetworkView.Find(parentObjectId);
            if (parentObject != null)
            {
                this.PlayDieSound(parentObject.gameObject);
            }
        }

        public virtual float GetDamagePerSecond(DestroyableObjectScript enemy)
        {
            return 0;
        }
    }
}
