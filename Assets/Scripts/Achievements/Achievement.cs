// The base of the achievements: a counter kept in PlayerPrefs under the achievement's class name, and the reward paid when it reaches its goal.
namespace Assets.Scripts.Achievements
{
    using UnityEngine;

    public abstract class Achievement
    {
        public string Title;
        public string Description;
        public int CounterGoal;
        public int RewardXp;

        public int Counter
        {
            get
            {
                // The key is the class name alone, so renaming an achievement class starts its
                // progress again from zero.
                return PlayerPrefs.GetInt(this.GetType().Name, 0);
            }
            private set
            {
                PlayerPrefs.SetInt(this.GetType().Name, value);
            }
        }

        public bool IsCompleted()
        {
            return this.Counter >= this.CounterGoal;
        }

        /// <summary>
        /// Counts one more; the step that reaches the goal gives the local player the reward.
        /// </summary>
        public void IncreaseCounter()
        {
            // Once complete, the counter stops growing, so the reward is paid only on the step
            // that reaches the goal.
            if (this.IsCompleted())
            {
                return;
            }

            this.Counter++;

            if (this.IsCompleted())
            {
                Player player = MainLogic.Instance.Player;
                player.ExperiencePoints += this.RewardXp;
                player.Save();
            }
        }
    }
}
