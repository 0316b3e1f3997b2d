/*
 * Counts destroyed objects that carry a spawn building component toward a goal of 50, using the
 * accountant's destruction event.
 */
namespace Assets.Scripts.Achievements
{
    using UnityEngine;
    
    class NoOneShallPass : Achievement
    {
        public NoOneShallPass() : base()
        {
            this.CounterGoal = 50;
            this.Title = "No One Shall Pass";
            this.Description = "Destroy 50 enemy portals";
            this.RewardXp = 2000;

            AchievementAccountant.Instance.ObjectDestroyed +=
                (DestroyableObjectScript destroyedObject, Units.UnitScript attacker) =>
                {
                    // Units and other destroyable objects without that component are ignored.
                    if (destroyedObject.GetComponent<SpawnBuildingScript>() != null)
                    {
                        this.IncreaseCounter();
                    }
                };
        }
    }
}
