/*
 * Adds one for each spawned unit that is a necromancer, until the counter reaches its goal of
 * 1000.
 */
namespace Assets.Scripts.Achievements
{
    using Units;

    class NecroLove : Achievement
    {
        public NecroLove() : base()
        {
            this.CounterGoal = 1000; // thousand necromancers
            this.Title = "Necro Love";
            this.Description = "Summon 1000 necromancers";
            this.RewardXp = 2000;

            AchievementAccountant.Instance.UnitSpawned +=
                (UnitScript unit) =>
                {
                    // The type test also matches subclasses of NecromancerScript.
                    if (unit is NecromancerScript)
                    {
                        this.IncreaseCounter();
                    }
                };
        }
    }
}
