/*
 * Unlocks the first time a building that spawns necromancers is upgraded to level 1, checking each
 * upgrade event raised by the shared accountant.
 */
namespace Assets.Scripts.Achievements
{
    using UnityEngine;
    using Units;

    class HealYourWounds : Achievement
    {
        public HealYourWounds() : base()
        {
            this.CounterGoal = 1; // first
            this.Title = "Heal Your Wounds";
            this.Description = "Upgrade a necromancer building to level 1";
            this.RewardXp = 250;

            AchievementAccountant.Instance.BuildingUpgraded +=
                (SpawnBuildingScript building) =>
                {
                    // Only an exact level of 1 matches, so later upgrades to higher levels add
                    // nothing to the counter.
                    if (building.Level == 1 &&
                        building.SpawnObject.GetComponent<NecromancerScript>() != null)
                    {
                        this.IncreaseCounter();
                    }
                };
        }
    }
}
