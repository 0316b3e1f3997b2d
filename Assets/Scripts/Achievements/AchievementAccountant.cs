// The game events the achievements count, raised by the game's scripts through the static On... calls.
namespace Assets.Scripts.Achievements
{
    using System;
    using Units;

    /// <summary>
    /// A singleton that the achievements subscribe to and that the game's scripts notify through
    /// the static On methods. It is made on the first read of Instance, and each On method just
    /// forwards its arguments to whoever is subscribed.
    /// </summary>
    public class AchievementAccountant
    {
        private static AchievementAccountant instance;

        public event Action GameStarted;
        /// <summary>
        /// The first flag is whether the local player won and the second is whether it was a
        /// network game, in the order MainLogic.PlayerKilled passes them.
        /// </summary>
        public event Action<bool, bool> GameOver;
        public event Action<UnitScript> UnitSpawned;
        /// <summary>
        /// The destroyed object and the unit that dealt the killing damage. The unit is null when
        /// the attacker was null or carried no UnitScript.
        /// </summary>
        public event Action<DestroyableObjectScript, UnitScript> ObjectDestroyed;
        public event Action<SpawnBuildingScript> BuildingUpgraded;
        /// <summary>
        /// Carries whatever count the caller passes to OnNuke.
        /// </summary>
        public event Action<int> Nuke;

        public static AchievementAccountant Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AchievementAccountant();
                }

                return instance;
            }
        }

        public static void OnGameStarted()
        {
            // The null check keeps a raise with no subscribers from throwing a
            // NullReferenceException. The same pattern guards every On method below.
            if (Instance.GameStarted != null)
            {
                Instance.GameStarted();
            }
        }

        public static void OnGameOver(bool isVictory, bool isMultiplayer)
        {
            if (Instance.GameOver != null)
            {
                Instance.GameOver(isVictory, isMultiplayer);
            }
        }

        public static void OnUnitSpawned(UnitScript unit)
        {
            if (Instance.UnitSpawned != null)
            {
                Instance.UnitSpawned(unit);
            }
        }

        public static void OnObjectDestroyed(DestroyableObjectScript destroyedObject, UnitScript attacker)
        {
            if (Instance.ObjectDestroyed != null)
            {
                Instance.ObjectDestroyed(destroyedObject, attacker);
            }
        }

        public static void OnBuildingUpgraded(SpawnBuildingScript building)
        {
            if (Instance.BuildingUpgraded != null)
            {
                Instance.BuildingUpgraded(building);
            }
        }

        public static void OnNuke(int count)
        {
            if (Instance.Nuke != null)
            {
                Instance.Nuke(count);
            }
        }
    }
}
