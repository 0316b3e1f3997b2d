// A team's player: money to build portals with, and the experience points, level and unlocked features kept in PlayerPrefs under the player's name.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// MainLogic.AddPlayer adds this component. Initialize must run first, because it sets the name
    /// that every PlayerPrefs key starts with.
    /// </summary>
    public class Player : MonoBehaviour
    {
        private const int StartingMoney = 100;
        /// <summary>
        /// Level 1 starts at 0 experience points, and each 5000 more add one level.
        /// </summary>
        private const int ExperiencePointsPerLevel = 5000;

        public string Team;
        public int Level;
        public int Money;
        public int ExperiencePoints;
        /// <summary>
        /// Unlock adds to this total without lowering ExperiencePoints, so earned and spent points
        /// are kept apart.
        /// </summary>
        public int SpentExperiencePoints;

        private string playerName;
        private readonly HashSet<string> unlockedFeatures = new HashSet<string>();

        public void Initialize(string name)
        {
            this.playerName = name;
            // Only a default; AddPlayer sets the real team right after this call.
            this.Team = "Blue";
            // Money isn't saved, so every game starts with 100.
            this.Money = StartingMoney;
            this.ExperiencePoints = PlayerPrefs.GetInt(this.Key("ExperiencePoints"), 0);
            this.SpentExperiencePoints = PlayerPrefs.GetInt(this.Key("SpentExperiencePoints"), 0);

            this.unlockedFeatures.Clear();
            // Only features listed in Unlockables.UnlockableFeatures are loaded or saved, with 1
            // meaning unlocked.
            foreach (Unlockables.UnlockableFeature feature in Unlockables.UnlockableFeatures)
            {
                if (PlayerPrefs.GetInt(this.Key("Unlocked." + feature.FeatureName), 0) == 1)
                {
                    this.unlockedFeatures.Add(feature.FeatureName);
                }
            }

            this.Update();
        }

        public void Update()
        {
            // Integer division, so 12000 points give 1 + 2 = level 3. Unity also calls this public
            // Update every frame, so Level follows later changes to ExperiencePoints.
            this.Level = 1 + this.ExperiencePoints / ExperiencePointsPerLevel;
        }

        /// <summary>
        /// Whether the feature is unlocked; a null or empty name needs no unlock.
        /// </summary>
        public bool HasUnlocked(string featureName)
        {
            return string.IsNullOrEmpty(featureName) || this.unlockedFeatures.Contains(featureName);
        }

        public void Unlock(string featureName, int cost)
        {
            // The HashSet keeps one entry for a repeated unlock, but the cost is still added each
            // time.
            this.unlockedFeatures.Add(featureName);
            this.SpentExperiencePoints += cost;
            this.Save();
        }

        public void ClearUnlock(string featureName)
        {
            this.unlockedFeatures.Remove(featureName);
            this.Save();
        }

        public bool CanBuild(GameObject building)
        {
            if (building == null)
            {
                return false;
            }

            SpawnBuildingScript spawnBuildingScript = building.GetComponent<SpawnBuildingScript>();
            return spawnBuildingScript != null && this.Money >= spawnBuildingScript.BuildCost;
        }

        /// <summary>
        /// Pays for the portal and puts it in the construction site's place.
        /// </summary>
        public bool Build(GameObject building, GameObject constructionSite)
        {
            if (constructionSite == null || constructionSite.GetComponent<ConstructionSiteScript>() == null || !this.CanBuild(building))
            {
                return false;
            }

            // Money is paid before the portal appears. The site is removed with Destroy, which
            // acts only on this machine even in network play.
            this.Money -= building.GetComponent<SpawnBuildingScript>().BuildCost;
            PlayHelper.Instance.UnifiedInstantiate(null, building, constructionSite.transform.position, constructionSite.transform.rotation);
            Destroy(constructionSite);
            return true;
        }

        public void Save()
        {
            PlayerPrefs.SetInt(this.Key("ExperiencePoints"), this.ExperiencePoints);
            PlayerPrefs.SetInt(this.Key("SpentExperiencePoints"), this.SpentExperiencePoints);
            foreach (Unlockables.UnlockableFeature feature in Unlockables.UnlockableFeatures)
            {
                // Writes 0 for features not in the set, so a ClearUnlock is stored too.
                PlayerPrefs.SetInt(this.Key("Unlocked." + feature.FeatureName), this.unlockedFeatures.Contains(feature.FeatureName) ? 1 : 0);
            }

            // Flushes every PlayerPrefs value set since the last flush, including achievement
            // counters.
            PlayerPrefs.Save();
        }

        private string Key(string setting)
        {
            // Keys look like "Local.ExperiencePoints", so the remote player's values are stored
            // apart from the local player's.
            return this.playerName + "." + setting;
        }
    }
}
