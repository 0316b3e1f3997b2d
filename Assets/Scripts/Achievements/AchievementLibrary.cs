// The ten achievements, each made once so that each counts its events once.
namespace Assets.Scripts.Achievements
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds the one set of achievement objects. Each Achievement keeps its counter in PlayerPrefs
    /// under its class name, so two objects of one class would share one counter.
    /// </summary>
    public class AchievementLibrary
    {
        private static AchievementLibrary instance;

        /// <summary>
        /// Private, so the list is only built once, through Instance.
        /// </summary>
        private AchievementLibrary()
        {
            this.Achievements = new List<Achievement>
            {
                new HardEarnedVictory(),
                new HealYourWounds(),
                new LoveToHateYou(),
                new MaximumHeat(),
                new NecroLove(),
                new NecromancerFirstBlood(),
                new NeedfulShield(),
                new NoOneShallPass(),
                new NoSignedTreaties(),
                new ProlongedBattle()
            };
        }

        public static AchievementLibrary Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AchievementLibrary();
                }

                return instance;
            }
        }

        /// <summary>
        /// MainLogic.Start reads this before raising GameStarted, so the list exists before the
        /// first event.
        /// </summary>
        public List<Achievement> Achievements { get; private set; }
    }
}
