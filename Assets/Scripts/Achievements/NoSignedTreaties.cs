/*
 * Counts nuke events toward a goal of three, and each raised event adds exactly one, whatever
 * count value it carries.
 */
namespace Assets.Scripts.Achievements
{
    class NoSignedTreaties : Achievement
    {
        public NoSignedTreaties() : base()
        {
            this.CounterGoal = 3; // times
            this.Title = "No Signed Treaties";
            this.Description = "Three times strike with weapon of mass destruction";
            this.RewardXp = 4000;

            AchievementAccountant.Instance.Nuke +=
                (int count) =>
                {
                    this.IncreaseCounter();
                };
        }
    }
}
