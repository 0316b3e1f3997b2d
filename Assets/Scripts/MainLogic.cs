// The rules of a game in a play scene: the players and their income, the selected construction site, portal or unit, the camera, the score and the game's end.
using System.Collections.Generic;
using Assets.Scripts.Achievements;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The one game controller of a play scene, reachable through Instance from Awake on. Each
    /// frame it clears the click flag once the button is up, pays income while the game runs, moves
    /// the camera, and on Escape saves and returns to the main menu.
    /// </summary>
    public class MainLogic : MonoBehaviour
    {
        /// <summary>
        /// Coins per second for each player, before the crystal bonus.
        /// </summary>
        private const float IncomePerSecond = 2f;
        /// <summary>
        /// Applies to a player who has unlocked the Crystal feature: 2 × 1.2 = 2.4 coins per
        /// second.
        /// </summary>
        private const float CrystalIncomeFactor = 1.2f;
        /// <summary>
        /// World units the camera moves per pixel the mouse moves during a drag.
        /// </summary>
        private const float PanSpeed = 0.05f;
        /// <summary>
        /// Degrees of field of view per pixel of change in the distance between two touches.
        /// </summary>
        private const float ZoomSpeed = 0.1f;

        public static MainLogic Instance { get; private set; }

        /// <summary>
        /// These flags are static so other scripts can read them without the instance. Reset clears
        /// both in Awake, because static values outlive the scene.
        /// </summary>
        public static bool IsGameOver;
        /// <summary>
        /// Whatever handles a click first sets this, as DestroyableObjectScript.OnMouseDown does,
        /// so later handlers of the same press skip it.
        /// </summary>
        public static bool ClickHasBeenHandled;

        /// <summary>
        /// Keyed by team name. AddPlayer uses Add, so a second player on one team would throw.
        /// </summary>
        public Dictionary<string, Player> TeamPlayers = new Dictionary<string, Player>();
        public bool IsBuildingEnabled;

        /// <summary>
        /// The fraction of a coin each team has earned but not yet been paid; it stays below one
        /// after each PayIncome.
        /// </summary>
        private readonly Dictionary<string, float> unpaidIncome = new Dictionary<string, float>();
        /// <summary>
        /// Together with lastMousePosition this holds the previous frame's pointer state, so a drag
        /// moves the camera only by the change since that frame.
        /// </summary>
        private bool wasMouseButtonDown;
        private Vector3 lastMousePosition;

        public Player Player { get; private set; }

        public ScoreBoard ScoreBoard { get; private set; }

        public GameObject SelectedObject { get; set; }

        public bool IsVictory { get; private set; }

        private void Awake()
        {
            Instance = this;
            this.Reset();

            // The client plays Red, while the host or a local game plays Blue, so both machines
            // agree on the teams.
            this.Player = this.AddPlayer("Local", Network.isClient ? "Red" : "Blue");
            if (PlayHelper.Instance.IsNetworkPlay)
            {
                this.AddPlayer("Remote", Network.isClient ? "Blue" : "Red");
            }

            this.ScoreBoard = new ScoreBoard();
            this.IsBuildingEnabled = true;
        }

        private void Start()
        {
            // The achievements listen from here on.
            List<Achievement> achievements = AchievementLibrary.Instance.Achievements;
            // Raised only after the library has been built.
            AchievementAccountant.OnGameStarted();
        }

        private void Update()
        {
            // Cleared only on release, not on press, so the flag stays set for the whole press and
            // one press selects at most one thing.
            if (!Input.GetMouseButton(0))
            {
                ClickHasBeenHandled = false;
            }

            // Income stops once the game is over, but the camera can still move.
            if (!IsGameOver)
            {
                this.PayIncome();
            }

            this.MoveCamera();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Saved before the scene changes so experience and unlocks earned in this game are
                // kept in PlayerPrefs.
                this.Player.Save();
                Application.LoadLevel(MainMenuLogic.MainMenuSceneName);
            }
        }

        /// <summary>
        /// Sets a new game's state: not over, no click handled, nothing selected.
        /// </summary>
        public void Reset()
        {
            IsGameOver = false;
            ClickHasBeenHandled = false;
            this.SelectedObject = null;
            this.IsVictory = false;
        }

        public void SelectConstructionSite(GameObject constructionSite, GameObject totem)
        {
            this.SelectedObject = constructionSite;
        }

        public void ClearObjectSelection()
        {
            this.SelectedObject = null;
        }

        /// <summary>
        /// The game screen's upgrade button: upgrades the selected portal for the local player.
        /// </summary>
        public void UpgradeSelectedBuilding()
        {
            SpawnBuildingScript spawnBuilding = this.SelectedObject != null ? this.SelectedObject.GetComponent<SpawnBuildingScript>() : null;
            if (spawnBuilding != null)
            {
                spawnBuilding.Upgrade(this.Player);
            }
        }

        public void UnitKilled(GameObject unit)
        {
            // Drops the selection when the selected unit dies so it doesn't keep pointing at a
            // dying object.
            if (this.SelectedObject == unit)
            {
                this.SelectedObject = null;
            }
        }

        /// <summary>
        /// The team's tower has fallen: the game is over.
        /// </summary>
        public void PlayerKilled(string team)
        {
            IsGameOver = true;
            // The team passed is the one whose tower fell, so any team other than the local
            // player's means a win.
            this.IsVictory = team != this.Player.Team;
            if (this.IsVictory)
            {
                // The best score is only considered on a win.
                this.ScoreBoard.SaveBestScore();
            }

            AchievementAccountant.OnGameOver(this.IsVictory, PlayHelper.Instance.IsNetworkPlay);
            // Saved after the game-over event, so rewards the achievements grant during it are
            // stored. PlayerPrefs.Save inside also flushes achievement counters set since the last
            // flush.
            this.Player.Save();
        }

        private Player AddPlayer(string name, string team)
        {
            // Each player is a component on this same object. The team is set after Initialize,
            // because Initialize sets it to Blue.
            Player player = this.gameObject.AddComponent<Player>();
            player.Initialize(name);
            player.Team = team;
            this.TeamPlayers.Add(team, player);
            return player;
        }

        private void PayIncome()
        {
            foreach (Player teamPlayer in this.TeamPlayers.Values)
            {
                // At 60 frames per second this is about 2 × 0.0167 ≈ 0.033 coins a frame, or 0.04
                // with the crystal bonus.
                float income = IncomePerSecond * Time.deltaTime;
                if (teamPlayer.HasUnlocked(Unlockables.Crystal.FeatureName))
                {
                    income *= CrystalIncomeFactor;
                }

                float unpaid;
                // On a team's first frame TryGetValue leaves unpaid at 0.
                this.unpaidIncome.TryGetValue(teamPlayer.Team, out unpaid);
                unpaid += income;

                // Truncation pays whole coins and carries the rest. For example, 0.98 carried plus
                // 0.04 earned gives 1.02: 1 coin is paid and 0.02 is kept.
                int coins = (int)unpaid;
                teamPlayer.Money += coins;
                this.unpaidIncome[teamPlayer.Team] = unpaid - coins;
            }
        }

        /// <summary>
        /// Dragging pans the main camera over the ground; pinching with two fingers zooms it.
        /// </summary>
        private void MoveCamera()
        {
            Camera camera = Camera.main;
            bool isMouseButtonDown = Input.GetMouseButton(0);
            Vector3 mousePosition = Input.mousePosition;

            if (camera != null)
            {
                // Two touches only zoom; they never pan in the same frame.
                if (Input.touchCount == 2)
                {
                    Touch first = Input.GetTouch(0);
                    Touch second = Input.GetTouch(1);
                    Vector2 spread = first.position - second.position;
                    // A touch's position minus its deltaPosition is where it was last frame, so
                    // this is the spread between the fingers one frame ago.
                    Vector2 lastSpread = (first.position - first.deltaPosition) - (second.position - second.deltaPosition);
                    // Positive when the fingers moved apart. Spreading them by 50 pixels lowers
                    // the field of view by 5 degrees, which zooms in.
                    float pinch = Mathf.Sqrt(spread.x * spread.x + spread.y * spread.y) - Mathf.Sqrt(lastSpread.x * lastSpread.x + lastSpread.y * lastSpread.y);
                    camera.fieldOfView = Mathf.Clamp(camera.fieldOfView - pinch * ZoomSpeed, 20f, 80f);
                }
                else if (isMouseButtonDown && this.wasMouseButtonDown)
                {
                    // Only runs when the button was also down last frame, so the first frame of a
                    // press doesn't jump by the distance moved since the last release.
                    Vector3 movement = mousePosition - this.lastMousePosition;
                    // Screen x and y map to world x and z, and subtracting makes the ground follow
                    // the pointer: a 100-pixel drag to the right moves the camera 5 units left.
                    camera.transform.position -= new Vector3(movement.x, 0f, movement.y) * PanSpeed;
                }
            }

            // Recorded even when there is no camera, so the next drag starts from the current
            // pointer.
            this.wasMouseButtonDown = isMouseButtonDown;
            this.lastMousePosition = mousePosition;
        }
    }
}
