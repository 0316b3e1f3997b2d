// The score of a game (enemy units, portals and towers destroyed) and the best score kept per level scene and difficulty.
using UnityEngine;

namespace Assets.Scripts
{
    public class ScoreBoard
    {
        public int Score { get; private set; }

        public void UnitKilled(GameObject unit)
        {
            DestroyableObjectScript destroyableObject = unit.GetComponent<DestroyableObjectScript>();
            // Only objects of a team other than the local player's add to the score.
            if (destroyableObject != null && destroyableObject.Team != MainLogic.Instance.Player.Team)
            {
                this.Score++;
            }
        }

        /// <summary>
        /// Keeps this game's score for the loaded level and the selected difficulty when it beats the best one.
        /// The tutorial has no difficulty choice: the menu reads its score under the first difficulty.
        /// </summary>
        public void SaveBestScore()
        {
            string difficulty = MainMenuLogic.Difficulties[Object.FindObjectOfType<TutorialScript>() != null ? 0 : PlayerPrefs.GetInt(MainMenuLogic.SelectedDifficultyPrefs, 0)];
            string key = GetKey(Application.loadedLevelName, difficulty);
            // Only a strictly higher score replaces the best; a tie keeps the old one.
            if (this.Score > PlayerPrefs.GetInt(key, 0))
            {
                PlayerPrefs.SetInt(key, this.Score);
                PlayerPrefs.Save();
            }
        }

        public static int GetBestScore(string levelScene, string difficulty)
        {
            return PlayerPrefs.GetInt(GetKey(levelScene, difficulty), 0);
        }

        /// <summary>
        /// Zero stars without a win, else one star and one more for every ten destroyed, at most five.
        /// </summary>
        public static int GetServiceStarCount(int score)
        {
            // A score of 1 to 9 gives one star, 10 gives two, and 40 or more gives five.
            return score <= 0 ? 0 : Mathf.Min(1 + score / 10, 5);
        }

        private static string GetKey(string levelScene, string difficulty)
        {
            // There is one key per scene and difficulty name, as
            // "ScoreBoard.<scene>.<difficulty>".
            return "ScoreBoard." + levelScene + "." + difficulty;
        }
    }
}
