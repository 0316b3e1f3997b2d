/*
 * Counts multiplayer defeats toward a goal of five, adding one on each game-over event where the
 * game was multiplayer and not a victory.
 */
namespace Assets.Scripts.Achievements
{
    class LoveToHateYou : Achievement
    {
        public LoveToHateYou() : base()
        {
            this.CounterGoal = 5; // five times
            this.Title = "Love to Hate You";
            this.Description = "Loose five multiplayer games";
            this.RewardXp = 20000;

            AchievementAccountant.Instance.GameOver +=
                (bool isVictory, bool isMultiplayer) =>
                {
                    // Single-player losses are ignored.
                    if (!isVictory && isMultiplayer)
                    {
                        this.IncreaseCounter();
                    }
                };
        }
    }
}
