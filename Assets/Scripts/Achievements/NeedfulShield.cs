/*
 * Unlocks the first time a building that spawns necromancers is upgraded to level 2, checking each
 * upgrade event raised by the shared accountant.
 */
namespace Assets.Scripts.Achievements
{
    using UnityEngine;
    using Units;

    class NeedfulShield : Achievement
    {
        public NeedfulShield() : base()
        {
            this.CounterGoal = 1; // first
            this.Title = "Needful Shield";
            this.Description = "Upgrade a necromancer building to level 2";
            this.RewardXp = 350;

            AchievementAccountant.Instance.BuildingUpgraded +=
                (SpawnBuildingScript building) =>
                {
                    // Only an exact level of 2 matches, so upgrades to level 1 or 3 are ignored.
                    if (building.Level == 2 &&
                        building.SpawnObject.GetComponent<NecromancerScript>() != null)
                    {
                        this.IncreaseCounter();
                    }
                };
        }
    }
}
