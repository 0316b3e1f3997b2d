/*
 * Unlocks the first time a dragon bug spawning building is upgraded to level 3, matching both the
 * level and the component on the spawned object in each upgrade event.
 */
namespace Assets.Scripts.Achievements
{
    using UnityEngine;
    using Units;

    class MaximumHeat : Achievement
    {
        public MaximumHeat() : base()
        {
            this.CounterGoal = 1; // first
            this.Title = "Maximum Heat";
            this.Description = "Upgrade a dragon bug building to level 3";
            this.RewardXp = 750;

            AchievementAccountant.Instance.BuildingUpgraded +=
                (SpawnBuildingScript building) =>
                {
                    // The exact match on 3 means upgrades to lower levels never count.
                    if (building.Level == 3 &&
                        building.SpawnObject.GetComponent<DragonBugScript>() != null)
                    {
                        this.IncreaseCounter();
                    }
                };
        }
    }
}
