/*
 * Drives a computer opponent in non-networked games. Each frame it waits for money and a cooldown,
 * then either upgrades one of its own spawn buildings or builds a spawn building on one of its
 * free construction sites. The building to build comes from a static table of cost-weighted
 * superiority values between unit types, and the lowest value counts as the best counter. On the
 * easiest difficulty a random building is picked instead. Selection methods can set a pending
 * upgrade target or remember a choice that could not be built, in shared fields that later frames
 * act on before any new choice is made.
 */
using Assets.Scripts;
using static Assets.Scripts.Unlockables;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Creates and owns its own Player component in Start, and all later decisions use that player's
/// money and team.
/// </summary>
public class ComputerAi : MonoBehaviour
{
    #region Private Fields
    /// <summary>
    /// Seconds the AI waits after a successful build before it tries again; Update counts
    /// buildTimer down by Time.deltaTime.
    /// </summary>
    private const float MaxBuildInterval = 10;
    #endregion Private Fields
    #region Public Methods and Operators
    /// <summary>
    /// One cell of the counter table. Only CostWeightedSuperiority is set in the static table,
    /// while AccumulationCount is used when FindStatisticallyGoodCounterUnit() sums rows across
    /// several opponents to form an average.
    /// </summary>
    public class CounterStatistics
    {
        public float CostWeightedSuperiority;
        public float AccumulationCount;
    }
    /// <summary>
    /// Looks up the table row for the unit's name; the dictionary indexer throws
    /// KeyNotFoundException when the name has no row and ArgumentNullException when GetName returns
    /// null.
    /// </summary>
    public static Dictionary<string, CounterStatistics> GetCounterStatistics(GameObject unit)
    {
        return counterStatistics[GetName(unit)];
    }
    /// <summary>
    /// Table key for a unit: "&lt;None&gt;" for a null object, null when it has no
    /// DestroyableObjectScript, otherwise the text before the first space of that object's name, so
    /// "GunnerUnit 2" yields "GunnerUnit".
    /// </summary>
    public static string GetName(GameObject unit)
    {
        if (unit == null)
        {
            return "<None>";
        }
        var destroyableObjectScript = unit.GetComponent<DestroyableObjectScript>();
        if (destroyableObjectScript == null)
        {
            return null;
        }

        return destroyableObjectScript.name.Split(' ')[0];
    }
    #endregion Public Methods and Operators
    #region Methods
    private void Start()
    {
        // Network.isClient and Network.isServer come from Unity's legacy networking; returning
        // here leaves isStarted false, so Update never acts in networked games.
        if (Network.isClient || Network.isServer)
        {
            return;
        }

        this.player = this.gameObject.AddComponent<Player>();
        this.player.Initialize(Name);
        this.player.Team = this.Team;
        this.player.Level = 666;
        MainLogic.Instance.TeamPlayers.Add(this.player.Team, this.player);

        // The stored difficulty index defaults to 0 when nothing is saved. Only the hard and easy
        // entries set a flag, so any other difficulty leaves both false and uses the statistical
        // choice without the hard-mode saving rule.
        var selectedDifficultyIndex = PlayerPrefs.GetInt(MainMenuLogic.SelectedDifficultyPrefs, 0);
        this.isHighestDifficulty = MainMenuLogic.Difficulties[selectedDifficultyIndex] == MainMenuLogic.HardComputerOpponent;
        this.isLowestDifficulty = MainMenuLogic.Difficulties[selectedDifficultyIndex] == MainMenuLogic.EasyComputerOpponent;

        // Unlock all units.
        foreach (var unlockableFeature in UnlockableFeatures)
        {
            this.player.Unlock(unlockableFeature.FeatureName, 0);
        }

        // Only this team's sites are kept; the list is the pool of free sites, and each successful
        // build removes the one it used.
        this.constructionSites = FindObjectsOfType<ConstructionSiteScript>().Where(constructionSite => constructionSite.Team == Team).ToList();

        // Below the highest difficulty the AI limits itself to buildings the human player
        // (MainLogic.Instance.Player) has unlocked, even though its own player unlocked everything
        // above.
        if (!this.isHighestDifficulty)
        {
            // Remove locked buildings.
            var buildingsToRemove = new List<GameObject>();
            foreach (var building in this.Buildings)
            {
                var spawnBuildingScript = building.GetComponent<SpawnBuildingScript>();
                if (spawnBuildingScript != null && !MainLogic.Instance.Player.HasUnlocked(spawnBuildingScript.UnlockableFeatureName))
                {
                    buildingsToRemove.Add(building);
                }
            }
            // Removal runs in a second pass because removing from Buildings inside the foreach
            // over it would make the enumerator throw InvalidOperationException.
            foreach (var buildingToRemove in buildingsToRemove)
            {
                this.Buildings.Remove(buildingToRemove);
            }
        }

        // Set last so Update does nothing until setup has finished.
        this.isStarted = true;
    }
    private void Update()
    {
        if (!isStarted)
        {
            return;
        }

        // With under 25 money or a running cooldown the frame only counts the timer down. Once the
        // timer is at or below zero and money reaches 25, an attempt is made every frame until a
        // successful build resets the timer to MaxBuildInterval.
        if (player.Money < 25 || this.buildTimer > 0)
        {
            this.buildTimer -= Time.deltaTime;
            return;
        }

        // A pending upgrade takes priority: while upgradeSpawnBuilding is set, no building is
        // chosen.
        if (!PerformUpgrade())
        {
            BuildOptimalBuilding();
        }
    }
    /// <summary>
    /// Retries the selected upgrade on every eligible frame and clears the target only when Upgrade
    /// reports success. It returns true either way, so a pending upgrade blocks building until it
    /// goes through.
    /// </summary>
    private bool PerformUpgrade()
    {
        if (upgradeSpawnBuilding != null)
        {
            if (upgradeSpawnBuilding.Upgrade(player))
            {
                upgradeSpawnBuilding = null;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// On success the site is consumed, the cooldown starts and the remembered choice is cleared.
    /// When the player cannot build the choice, it is stored in BuildingToBuild so both selectors
    /// return it next time instead of choosing anew. A missing site or a failed Build leaves
    /// BuildingToBuild unchanged.
    /// </summary>
    private void BuildOptimalBuilding()
    {
        var counterUnit = this.GetBestCounterBuilding();

        if (this.player.CanBuild(counterUnit))
        {
            var constructionSite = this.GetBestConstructionSite();
            if (constructionSite != null && this.player.Build(counterUnit, constructionSite.gameObject))
            {
                this.buildTimer = MaxBuildInterval;
                this.constructionSites.Remove(constructionSite);
                this.BuildingToBuild = null;
            }
        }
        else
        {
            this.BuildingToBuild = counterUnit;
        }
    }
    /// <summary>
    /// Picks uniformly at random; Random.Range with int arguments excludes the upper bound, so the
    /// index runs from 0 to Count - 1. Returns null once every site has been used.
    /// </summary>
    private ConstructionSiteScript GetBestConstructionSite()
    {
        if (this.constructionSites.Count > 0)
        {
            return this.constructionSites[Random.Range(0, this.constructionSites.Count)];
        }
        return null;
    }
    private GameObject GetBestCounterBuilding()
    {
        GameObject unit;
        if (this.isLowestDifficulty)
        {
            unit = GetBestCounterBuilding_Random();
        }
        else
        {
            unit = GetBestCounterBuilding_Statistics();
        }
        return unit;
    }
    /// <summary>
    /// Does nothing on the easiest difficulty. Otherwise it looks for an upgrade on a one-in-ten
    /// roll (Random.Range(0, 10) gives 0 to 9), or every time once no free sites remain, and stores
    /// a random upgradable spawn building of this team. Returning true makes the caller choose
    /// nothing, so PerformUpgrade acts on the next eligible frame.
    /// </summary>
    private bool CheckForUpgrade()
    {
        if (this.isLowestDifficulty)
        {
            return false;
        }

        if (Random.Range(0, 10) == 0 || this.constructionSites.Count == 0)
        {
            var upgradableSpawnBuildingScripts = new List<SpawnBuildingScript>();
            var spawnBuildingScripts = FindObjectsOfType<SpawnBuildingScript>();
            foreach (var spawnBuildingScript in spawnBuildingScripts) {
                var destroyableObjectScript = spawnBuildingScript.GetComponent<DestroyableObjectScript>();
                if (destroyableObjectScript.Team == this.Team && spawnBuildingScript.CanBeUpgraded)  {
                    upgradableSpawnBuildingScripts.Add(spawnBuildingScript);
                }
            }
            if (upgradableSpawnBuildingScripts.Count > 0) {
                this.upgradeSpawnBuilding = upgradableSpawnBuildingScripts[Random.Range(0, upgradableSpawnBuildingScripts.Count)];
                print("Selecting building " + this.upgradeSpawnBuilding + " for upgrade.");
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// A remembered choice is returned unchanged. Otherwise an upgrade may take precedence, and
    /// failing that a random entry of Buildings is returned, or null when the list is empty.
    /// </summary>
    private GameObject GetBestCounterBuilding_Random()
    {
        if (this.BuildingToBuild == null)
        {
            if (CheckForUpgrade())
            {
                return null;
            }
            if (this.Buildings.Count > 0) {
                int index = Random.Range(0, this.Buildings.Count);
                return this.Buildings[index];
            }
        }
        return this.BuildingToBuild;
    }
    /// <summary>
    /// Pairs each opponent spawn building with one of the AI's own that counters it best, then
    /// counters whatever opponents remain unpaired. When that yields no building, it falls back to
    /// an average over all opponents.
    /// </summary>
    private GameObject GetBestCounterBuilding_Statistics()
    {
        if (this.BuildingToBuild != null) {
            return this.BuildingToBuild;
        }

        if (!this.isLowestDifficulty && this.CheckForUpgrade())
        {
            return null;
        }

        if (this.constructionSites.Count == 0)
        {
            // We're already maxed out for the moment.
            return null;
        }

        // Both lists hold the unit prefabs (SpawnObject) of spawn buildings, split by team;
        // buildings without DestroyableObjectScript land in neither.
        var myUnits = new List<GameObject>();
        var opponentUnits = new List<GameObject>();

        var spawnBuildingScripts = FindObjectsOfType<SpawnBuildingScript>();
        foreach (var spawnBuildingScript in spawnBuildingScripts)
        {
            var destroyableObjectScript = spawnBuildingScript.GetComponent<DestroyableObjectScript>();
            if (destroyableObjectScript != null && destroyableObjectScript.Team == player.Team)
            {
                myUnits.Insert(0, spawnBuildingScript.SpawnObject);
            }
            else if (destroyableObjectScript != null && destroyableObjectScript.Team != player.Team)
            {
                opponentUnits.Insert(0, spawnBuildingScript.SpawnObject);
            }
        }

        // On the highest difficulty the AI saves money while it has at least as many spawn
        // buildings as all other teams together and holds under 100, returning null so nothing is
        // chosen this round.
        if (this.isHighestDifficulty && myUnits.Count >= opponentUnits.Count && player.Money < 100)
        {
            return null;
        }

        // Statistically pair opponent units with my units that counter them.
        var i = 0;
        // Greedy pairing: when a counter is found both units are removed and i is not advanced,
        // since the next opponent has shifted into position i. An opponent with no table row, or
        // any opponent once myUnits is empty, gets no counter and stays in the list.
        while (i < opponentUnits.Count)
        {
            float superiorityFactor;
            var bestCounterUnit = this.FindStatisticallyGoodCounterUnit(opponentUnits[i], ref myUnits, out superiorityFactor);
            if (bestCounterUnit != null)
            {
                opponentUnits.Remove(opponentUnits[i]);
                myUnits.Remove(bestCounterUnit);
                continue;
            }

            i++;
        }

        // Now find best counter to what's left.
        var leastSuperiorityFactor = 100000f;
        string unitToCounter = null;
        // For each unpaired opponent, one of its three lowest-valued counters is drawn, and the
        // draw with the lowest value wins. An opponent without a table row returns an empty name
        // with factor 0, which beats any positive factor.
        foreach (var opponentUnit in opponentUnits)
        {
            float superiorityFactor;
            var counterUnit = FindStatisticallyGoodCounterUnit(opponentUnit, out superiorityFactor);
            if (superiorityFactor < leastSuperiorityFactor)
            {
                leastSuperiorityFactor = superiorityFactor;
                unitToCounter = counterUnit;
            }
        }

        // If no entry of Buildings spawns a unit with this name, for example one removed in Start
        // or when no opponents remained, the averaged choice across all opponents is used instead.
        var bestUnitToBuild = GetBuilding(unitToCounter);
        if (bestUnitToBuild == null)
        {
            bestUnitToBuild = FindStatisticallyGoodCounterUnit();
        }

        if (bestUnitToBuild != null)
        {
            print("AI is selecting to build " + GetName(bestUnitToBuild));
        }
        return bestUnitToBuild;
    }
    /// <summary>
    /// Finds the first building whose spawned unit has the given table name; entries without
    /// SpawnBuildingScript are skipped, and null is returned when none match.
    /// </summary>
    private GameObject GetBuilding(string unitName)
    {
        foreach (var building in this.Buildings)
        {
            var spawnBuildingScript = building.GetComponent<SpawnBuildingScript>();
            if (spawnBuildingScript == null)
            {
                continue;
            }

            if (GetName(spawnBuildingScript.SpawnObject) == unitName)
            {
                return building;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the unit in myUnits with the lowest value in the opponent's row, and passes that
    /// value out in superiorityFactor. An opponent without a row gives null and 0; an empty myUnits
    /// gives null and 100000.
    /// </summary>
    private GameObject FindStatisticallyGoodCounterUnit(GameObject opponentUnit, ref List<GameObject> myUnits, out float superiorityFactor)
    {
        if (!counterStatistics.ContainsKey(GetName(opponentUnit)))
        {
            superiorityFactor = 0;
            return null;
        }

        var counterStatisticsForOpponent = counterStatistics[GetName(opponentUnit)];
        var leastSuperiorityFactor = 100000f;
        GameObject bestCounterUnit = null;
        foreach (var myUnit in myUnits)
        {
            var counterStatistic = counterStatisticsForOpponent[GetName(myUnit)];
            if (counterStatistic.CostWeightedSuperiority < leastSuperiorityFactor)
            {
                leastSuperiorityFactor = counterStatistic.CostWeightedSuperiority;
                bestCounterUnit = myUnit;
            }
        }

        superiorityFactor = leastSuperiorityFactor;
        return bestCounterUnit;
    }
    /// <summary>
    /// Draws one of the three lowest-valued counters for the unit, weighted 45, 35 and 20 percent
    /// toward the lowest.
    /// </summary>
    private string FindStatisticallyGoodCounterUnit(GameObject unit, out float superiorityFactor)
    {
        superiorityFactor = 0;
        if (!counterStatistics.ContainsKey(GetName(unit)))
        {
            return string.Empty;
        }

        var counterStatisticsForUnit = counterStatistics[GetName(unit)];

        // Pick one of the three best, with bias for better ones.
        var randomRoll = Random.Range(0, 100);
        int index;
        if (randomRoll < 45)
        {
            index = 0;
        }
        else if (randomRoll < 80)
        {
            index = 1;
        }
        else
        {
            index = 2;
        }

        // Indexes from the end of the row as enumerated, so index 0 is the last listed entry. Rows
        // are listed from highest to lowest value, so for an AcidBugUnit opponent index 0 gives
        // WizardUnit (0.18), 1 gives VampireBatUnit (0.21) and 2 gives DragonBugUnit (0.32).
        var counterStatistic = counterStatisticsForUnit.ToArray()[counterStatisticsForUnit.Count - index - 1];
        superiorityFactor = counterStatistic.Value.CostWeightedSuperiority;
        return counterStatistic.Key;
    }
    /// <summary>
    /// Averages each counter's value over all opponent spawn buildings and returns the building for
    /// the counter with the lowest average. With one AcidBugUnit and one GolemUnit opponent,
    /// GunnerUnit averages (4.3 + 1.43) / 2 = 2.865, DragonBugUnit (0.32 + 0.03) / 2 = 0.175, and
    /// VampireBatUnit (0.21 + 0) / 2 = 0.105, the lowest, so its building is returned if it is in
    /// Buildings.
    /// </summary>
    private GameObject FindStatisticallyGoodCounterUnit()
    {
        var allCounterStatistics = new Dictionary<string, CounterStatistics>();
        var spawnBuildingScripts = FindObjectsOfType<SpawnBuildingScript>();
        GameObject bestCounterUnit = null;
        foreach (var spawnBuildingScript in spawnBuildingScripts)
        {
            var destroyableObjectScript = spawnBuildingScript.GetComponent<DestroyableObjectScript>();
            var unitName = GetName(spawnBuildingScript.SpawnObject);
            if (destroyableObjectScript == null || destroyableObjectScript.Team == this.player.Team)
            {
                // Not my opponent.
                continue;
            }
            if (!counterStatistics.ContainsKey(unitName))
            {
                continue;
            }
            foreach (var counterUnitStat in counterStatistics[unitName])
            {
                if (!allCounterStatistics.ContainsKey(counterUnitStat.Key))
                {
                    allCounterStatistics.Add(counterUnitStat.Key, new CounterStatistics());
                }

                // An opponent type present in several buildings is added once per building, which
                // weights the average toward the more numerous types.
                allCounterStatistics[counterUnitStat.Key].CostWeightedSuperiority += counterUnitStat.Value.CostWeightedSuperiority;
                allCounterStatistics[counterUnitStat.Key].AccumulationCount++;
            }
        }

        var leastSuperiorityFactor = 100000f;
        var bestCounterUnitName = string.Empty;
        foreach (var counterStatistic in allCounterStatistics)
        {
            var superiorityFactor = counterStatistic.Value.CostWeightedSuperiority / counterStatistic.Value.AccumulationCount;
            if (superiorityFactor < leastSuperiorityFactor)
            {
                leastSuperiorityFactor = superiorityFactor;
                bestCounterUnitName = counterStatistic.Key;
            }
        }

        // When no opponent has a row, bestCounterUnitName stays empty and the lookup normally
        // finds nothing, giving null.
        bestCounterUnit = GetBuilding(bestCounterUnitName);
        return bestCounterUnit;
    }
    #endregion
    #region Public/private fields
    /// <summary>
    /// Passed to Player.Initialize in Start; being static, it is shared by every ComputerAi.
    /// </summary>
    public static string Name = "ComputerAI";

    /// <summary>
    /// Team name compared against construction sites, spawn buildings and the player; the default
    /// applies unless overridden in the Inspector.
    /// </summary>
    public string Team = "Red";
    /// <summary>
    /// Spawn-building prefabs the AI may build. Below the highest difficulty, Start removes those
    /// the human player has not unlocked, and every selection returns an entry of this list or a
    /// remembered one.
    /// </summary>
    public List<GameObject> Buildings;
    /// <summary>
    /// The outer key is an opponent's unit name and the inner key a candidate counter's name. Every
    /// selection keeps the lowest CostWeightedSuperiority, so lower values mean better counters.
    /// Each row rates its own unit at 1 and is written from highest to lowest, which the top-three
    /// draw depends on. Entries written without a value hold 0 and so rank as the strongest
    /// counters.
    /// </summary>
    public static readonly Dictionary<string, Dictionary<string, CounterStatistics>> counterStatistics = new Dictionary<string, Dictionary<string, CounterStatistics>>
    {
        { "AcidBugUnit", new Dictionary<string, CounterStatistics> // (4.3*3+6*2+3)/7
            {
                { "GunnerUnit", new CounterStatistics() { CostWeightedSuperiority = 4.3f } },
                { "GolemUnit", new CounterStatistics() { CostWeightedSuperiority = 4.2f } },
                { "EvilEyeUnit", new CounterStatistics() { CostWeightedSuperiority = 1.4f } },
                { "AcidBugUnit", new CounterStatistics() { CostWeightedSuperiority = 1 } },
                { "WariorUnit", new CounterStatistics() { CostWeightedSuperiority = 0.58f } },
                { "NecromancerUnit", new CounterStatistics() { CostWeightedSuperiority = 0.34f } },
                { "DragonBugUnit", new CounterStatistics() { CostWeightedSuperiority = 0.32f } },
                { "VampireBatUnit", new CounterStatistics() { CostWeightedSuperiority = 0.21f } },
                { "WizardUnit", new CounterStatistics() { CostWeightedSuperiority = 0.18f } }
            } 
        },
        { "DragonBugUnit", new Dictionary<string, CounterStatistics>
            {
                // duality between Wizard and Golem, takes advantage of rock paper scissor for defense
                { "GolemUnit", new CounterStatistics() { CostWeightedSuperiority = 10 } },
                { "GunnerUnit", new CounterStatistics() { CostWeightedSuperiority = 7.52f } },
                { "AcidBugUnit", new CounterStatistics() { CostWeightedSuperiority = 3.11f } },
                { "EvilEyeUnit", new CounterStatistics() { CostWeightedSuperiority = 1.90f } },
                { "WariorUnit", new CounterStatistics() { CostWeightedSuperiority = 1.70f } },
                { "DragonBugUnit", new CounterStatistics() { CostWeightedSuperiority = 1f} },
                { "NecromancerUnit", new CounterStatistics() { CostWeightedSuperiority = 0.71f } },
                { "WizardUnit", new CounterStatistics() { CostWeightedSuperiority = 0.08f } },
                { "VampireBatUnit", new CounterStatistics() { }}
            }
        },
        { "EvilEyeUnit", new Dictionary<string, CounterStatistics>
            {
                //duality with dragonbug. Dragonbug hovers too high and dissipates their attack while eyes destroy dragonbug from spitting in range because they hit hard
                { "EvilEyeUnit", new CounterStatistics() { CostWeightedSuperiority = 1} },
                { "VampireBatUnit", new CounterStatistics() { CostWeightedSuperiority = 0.86f } },
                { "GunnerUnit", new CounterStatistics() { CostWeightedSuperiority = 0.83f } },
                { "AcidBugUnit", new CounterStatistics() { CostWeightedSuperiority = 0.72f } },
                { "WariorUnit", new CounterStatistics() { CostWeightedSuperiority = 0.67f } },
                { "WizardUnit", new CounterStatistics() { CostWeightedSuperiority = 0.6f } },
                { "NecromancerUnit", new CounterStatistics() { CostWeightedSuperiority = 0.56f } },
                { "DragonBugUnit", new CounterStatistics() { CostWeightedSuperiority = 0.52f } },
                { "GolemUnit", new CounterStatistics() { CostWeightedSuperiority = 0.33f } }
            }
        },
        { "GolemUnit", new Dictionary<string, CounterStatistics> // (41+3)/2
            {
                { "WizardUnit", new CounterStatistics() { CostWeightedSuperiority = 41f } },
                { "NecromancerUnit", new CounterStatistics() { CostWeightedSuperiority = 20f } },
                { "EvilEyeUnit", new CounterStatistics() { CostWeightedSuperiority = 3f } },
                { "GunnerUnit", new CounterStatistics() { CostWeightedSuperiority = 1.43f } },
                { "GolemUnit", new CounterStatistics() { CostWeightedSuperiority = 1 } },
                { "WariorUnit", new CounterStatistics() { CostWeightedSuperiority = 0.99f } },
                { "AcidBugUnit", new CounterStatistics() { CostWeightedSuperiority = 0.3f } },
                { "DragonBugUnit", new CounterStatistics() { CostWeightedSuperiority = 0.03f } },
                { "VampireBatUnit", new CounterStatistics() { } }
            }
        },
        { "GunnerUnit", new Dictionary<string, CounterStatistics>
            {
                // (E7.52+ D1.43+ G3.11 + V4.2 + N3) / 6
                {"EvilEyeUnit", new CounterStatistics() { CostWeightedSuperiority = 1.13f } },
                { "GunnerUnit", new CounterStatistics() { CostWeightedSuperiority = 1 } },
                { "GolemUnit", new CounterStatistics() { CostWeightedSuperiority = 0.62f} },
                { "NecromancerUnit", new CounterStatistics() { CostWeightedSuperiority = 0.48f} },
                { "AcidBugUnit", new CounterStatistics() { CostWeightedSuperiority = 0.22f } },
                { "DragonBugUnit", new CounterStatistics() { CostWeightedSuperiority = 0.13f} },
                { "VampireBatUnit", new CounterStatistics() { CostWeightedSuperiority = 0.1f }},
                { "WariorUnit", new CounterStatistics() { CostWeightedSuperiority = 0.09f} },
                { "WizardUnit", new CounterStatistics() { CostWeightedSuperiority = 0.07f} },
            }
        },
        { "NecromancerUnit", new Dictionary<string, CounterStatistics>
            {
                // (G42+V13.75+D9.34+W125)/4
                {"AcidBugUnit", new CounterStatistics() { CostWeightedSuperiority = 2.7f } },
                { "GunnerUnit", new CounterStatistics() { CostWeightedSuperiority = 2.1f } },
                { "VampireBatUnit", new CounterStatistics() { CostWeightedSuperiority = 2f}},
                { "DragonBugUnit", new CounterStatistics() { CostWeightedSuperiority = 1.5f}},
                { "NecromancerUnit", new CounterStatistics() { CostWeightedSuperiority = 1f} },
                { "WizardUnit", new CounterStatistics() { CostWeightedSuperiority = 0.4f} },
                { "GolemUnit", new CounterStatistics() { CostWeightedSuperiority = 0.10f} },
                { "WariorUnit", new CounterStatistics() { CostWeightedSuperiority = 0.05f} },
                { "EvilEyeUnit", new CounterStatistics() { CostWeightedSuperiority = 0.04f} },
            }
        },
        { "VampireBatUnit", new Dictionary<string, CounterStatistics>
            {
                // (E1.44+ N5+ W10+ G13+ A8+ D15+ G100+ V100+ V10) / 9
                {"DragonBugUnit", new CounterStatistics() { CostWeightedSuperiority = 1000f } },
                { "GolemUnit", new CounterStatistics() { CostWeightedSuperiority = 1000f } },
                { "WariorUnit", new CounterStatistics() { CostWeightedSuperiority = 1000f}},
                { "AcidBugUnit", new CounterStatistics() { CostWeightedSuperiority = 5f}},
                { "EvilEyeUnit", new CounterStatistics() { CostWeightedSuperiority = 1.2f}},
                { "VampireBatUnit", new CounterStatistics() { CostWeightedSuperiority = 1} },
                { "GunnerUnit", new CounterStatistics() { CostWeightedSuperiority = 0.9f } },
                { "WizardUnit", new CounterStatistics() { CostWeightedSuperiority = 0.5f } },
                { "NecromancerUnit", new CounterStatistics() { CostWeightedSuperiority = 0.3f } }
            }
        },
        { "WariorUnit", new Dictionary<string, CounterStatistics> // (70+11+2+G3.3) / 4
            {
                { "NecromancerUnit", new CounterStatistics() { CostWeightedSuperiority = 1000f} },
                { "WizardUnit", new CounterStatistics() { CostWeightedSuperiority = 70f} },
                { "GunnerUnit", new CounterStatistics() { CostWeightedSuperiority = 11f}},
                { "EvilEyeUnit", new CounterStatistics() { CostWeightedSuperiority = 1.3f}},
                { "AcidBugUnit", new CounterStatistics() { CostWeightedSuperiority = 1.2f}},
                { "GolemUnit", new CounterStatistics() { CostWeightedSuperiority = 1.18f}},
                { "WariorUnit", new CounterStatistics() { CostWeightedSuperiority = 1} },
                { "DragonBugUnit", new CounterStatistics() { CostWeightedSuperiority = 0.51f } },
                { "VampireBatUnit", new CounterStatistics() },
            }
        },
        { "WizardUnit", new Dictionary<string, CounterStatistics>
            {
                // (90.4+ 21.5+ 13.8+2.5+3.3+4.5+10 + 2.08 + G1.96 + A7.53 + V3.26) / 11
                { "GunnerUnit", new CounterStatistics() {CostWeightedSuperiority = 13.8f}},
                { "DragonBugUnit", new CounterStatistics() {CostWeightedSuperiority = 11.7f}},
                { "AcidBugUnit", new CounterStatistics() {CostWeightedSuperiority = 7.5f}},
                { "VampireBatUnit", new CounterStatistics() {CostWeightedSuperiority = 3.3f}},
                { "NecromancerUnit", new CounterStatistics() {CostWeightedSuperiority = 2.5f}},
                { "WizardUnit", new CounterStatistics() {CostWeightedSuperiority = 1} },
                { "EvilEyeUnit", new CounterStatistics() {CostWeightedSuperiority = 0.9f}},
                { "WariorUnit", new CounterStatistics() {CostWeightedSuperiority = 0.04f}},
                { "GolemUnit", new CounterStatistics() {CostWeightedSuperiority = 0.02f}}
            }
        }
    };
    #endregion  
    #region Class fields
    /// <summary>
    /// Created in Start; its Money gates Update, and it performs every build and upgrade.
    /// </summary>
    private Player player;
    /// <summary>
    /// Free construction sites of this team, shrinking by one on each successful build. An empty
    /// list stops the statistical choice and makes CheckForUpgrade look for an upgrade every time.
    /// </summary>
    private List<ConstructionSiteScript> constructionSites;
    /// <summary>
    /// A chosen building the player could not yet build; both selectors return it first, and only a
    /// successful build clears it.
    /// </summary>
    private GameObject BuildingToBuild;
    /// <summary>
    /// Set by CheckForUpgrade and cleared by PerformUpgrade once the upgrade succeeds.
    /// </summary>
    private SpawnBuildingScript upgradeSpawnBuilding;
    private bool isHighestDifficulty;
    private bool isLowestDifficulty;
    /// <summary>
    /// Seconds left before the next attempt; it keeps falling below zero while money is short.
    /// </summary>
    private float buildTimer;
    private bool isStarted;
    #endregion
}
