/*
 * Unlocks once a non-tutorial game has run at least 30 minutes, measured from the time stored when
 * the game started.
 */
namespace Assets.Scripts.Achievements
{
    using UnityEngine;
    using Units;

    class ProlongedBattle : Achievement
    {
        /// <summary>
        /// Time.time captured at the last game-start event, and 0 until one fires.
        /// </summary>
        private float startTime;

        public ProlongedBattle() : base()
        {
            this.CounterGoal = 1; // once
            this.Title = "Prolonged Battle";
            this.Description = "Play a game that lasts more than 30 minutes";
            this.RewardXp = 4000;

            AchievementAccountant.Instance.GameStarted +=
                () =>
                {
                    startTime = Time.time;
                };

            AchievementAccountant.Instance.ObjectDestroyed +=
                (DestroyableObjectScript destroyedObject, Units.UnitScript attacker) =>
                {
                    var levelName = Application.loadedLevelName;

                    // The duration is only checked when an object is destroyed, so a game started
                    // at 100 s counts only at a destruction at 1900 s or later.
                    if (Time.time - startTime >= 1800f && !levelName.Contains("Tutorial")) // seconds
                    {
                       this.IncreaseCounter();
                    }
                };
        }
    }
}
