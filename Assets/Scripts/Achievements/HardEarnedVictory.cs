/*
 * Counts single-player wins against the hard computer opponent, outside tutorial levels, toward a
 * goal of five, by subscribing to the shared accountant's game-over event in the constructor.
 */
namespace Assets.Scripts.Achievements
{
    using UnityEngine;

    class HardEarnedVictory : Achievement
    {
        public HardEarnedVictory() : base()
        {
            this.CounterGoal = 5; // five times
            this.Title = "Hard Earned Victory";
            this.Description = "Win five games against a hard computer AI";
            this.RewardXp = 4000;

            AchievementAccountant.Instance.GameOver +=
                (bool isVictory, bool isMultiplayer) =>
                {
                    // The difficulty is read again from player preferences at each game over, and
                    // index 0 is used when nothing was saved.
                    var selectedDifficultyIndex = PlayerPrefs.GetInt(MainMenuLogic.SelectedDifficultyPrefs, 0);
                    var difficulty = MainMenuLogic.Difficulties[selectedDifficultyIndex];

                    var isHard = difficulty == MainMenuLogic.HardComputerOpponent;
                    var levelName = Application.loadedLevelName;

                    // All four conditions must hold, so a multiplayer win or a tutorial win never
                    // counts.
                    if (isVictory && isHard && !isMultiplayer && !levelName.Contains("Tutorial"))
                    {
                        this.IncreaseCounter();
                    }
                };
        }
    }
}
