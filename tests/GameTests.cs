// Tests of a game in play through the start, then of the rules it rests on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Achievements;
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Units;
using Assets.Scripts.Weapons;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test loads a scene through Play, drives it with the start's action lines (click, call,
/// wait, drag, pinch, key) or with Host.Step, and then checks the scripts' state; the ranges allow
/// for the income and timers that run while the actions take frames.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Read through MainLogic.Instance on every use rather than kept, so it follows whichever
    /// MainLogic the last load built.
    /// </summary>
    private static Player Local
    {
        get { return MainLogic.Instance.Player; }
    }

    /// <summary>
    /// Goes from a build button to its portal prefab (Building for "Blue", BuildingRed for any
    /// other team string) and returns the unit prefab that portal spawns; for example,
    /// Prefab("Golem", "Red") reads "Golem Button" and its BuildingRed.
    /// </summary>
    private static GameObject Prefab(string kind, string team)
    {
        var button = Play.Get<SpawnBuildingButtonScript>(kind + " Button");
        return (team == "Blue" ? button.Building : button.BuildingRed).GetComponent<SpawnBuildingScript>().SpawnObject;
    }

    /// <summary>
    /// Puts a unit straight into the scene at ground height, with no portal and no money spent; the
    /// Instantiate result is cast, so the prefab must be a GameObject.
    /// </summary>
    private static GameObject Place(string kind, string team, float x, float z)
    {
        return (GameObject)Object.Instantiate(Prefab(kind, team), new Vector3(x, 0, z), Quaternion.identity);
    }

    /// <summary>
    /// Matches the exact name, so clones are found by their "(Clone)" suffix; the count matters
    /// where several portals or units share one name.
    /// </summary>
    private static List<GameObject> All(string name)
    {
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(o => o.name == name).ToList();
    }

    /// <summary>
    /// The tests take a fresh golem to have 300, a wizard or necromancer 150, a vampire bat 100 and
    /// a golem portal 400.
    /// </summary>
    private static int HitPoints(GameObject o)
    {
        return o.GetComponent<DestroyableObjectScript>().HitPoints;
    }

    /// <summary>Loads the level with the local player's features unlocked beforehand, as a saved game has them.</summary>
    private static void LoadUnlocked(string level, params string[] features)
    {
        // The unlocks are written between Load and Reload, so the rebuilt level reads them when it
        // starts; the best score that reads 0 after a later Play.Load shows that Play.Load starts
        // from empty saved data and would drop unlocks written before it.
        Play.Load(level);
        foreach (var feature in features)
        {
            // TheDivineShieldShieldsFriendlyUnitsOnce reads a key of this same form back as 0 once
            // the shield has been used.
            PlayerPrefs.SetInt("Local.Unlocked." + feature, 1);
        }

        Play.Reload(level);
    }

    [Fact]
    public void BuildingAPortalPaysPutsItOnTheSiteAndFadesTheButtons()
    {
        Play.Load("IslandScene");
        // Clicking a red site leaves the selection empty, so an enemy site can't be chosen for
        // building.
        Play.Act("click " + Object.FindObjectsOfType<ConstructionSiteScript>().First(s => s.Team == "Red").name);
        Assert.Null(MainLogic.Instance.SelectedObject);
        var site = Play.Find("Blue Site 1");
        var place = site.transform.position;
        // A free site and then a build button builds there: the site is destroyed (== uses Unity's
        // destroyed-object check) and the portal takes its exact position.
        Play.Act("click Blue Site 1", "click Golem Button");
        Assert.True(site == null);
        Assert.Equal(place, Play.Find("GolemPortal Blue(Clone)").transform.position);
        // 100 minus a golem portal of about 25 leaves 75, and the 0.1 s that each click runs adds
        // a little income, hence 75 to 76.
        Assert.InRange(Local.Money, 75, 76);
        Play.Act("click Blue Site 2", "click Golem Button", "click Blue Site 3", "click Golem Button");
        Assert.Equal(3, All("GolemPortal Blue(Clone)").Count);
        // After three golem portals, the necromancer and wizard buttons are faded to half opacity,
        // while the golem button stays at full.
        Assert.Equal(0.5f, Play.Get<dfSprite>("Necromancer Button").Opacity);
        Assert.Equal(0.5f, Play.Get<dfSprite>("Wizard Button").Opacity);
        Assert.Equal(1f, Play.Get<dfSprite>("Golem Button").Opacity);
        var button = Play.Find("Necromancer Button");
        // Steps up to 300 frames (10 s at 1/30 s) until the necromancer button gets a DeadTime
        // child, and checks the money at that moment.
        for (var i = 0; i < 300 && button.GetComponentInChildren<DeadTime>() == null; i++)
        {
            Host.Step();
        }

        Assert.NotNull(button.GetComponentInChildren<DeadTime>());
        Assert.InRange(Local.Money, 35, 36);
    }

    [Fact]
    public void PortalsSummonEverySpawnDelayAlongTheSharedPath()
    {
        Play.Load("IslandScene");
        // Nothing has appeared 6 s after the portal is built, and the first unit is there one
        // second later.
        Play.Act("click Blue Site 1", "click Golem Button", "wait 6");
        Assert.Empty(All("GolemUnit Blue(Clone)"));
        Play.Act("wait 1");
        var first = Play.Find("GolemUnit Blue(Clone)");
        var start = first.transform.position.x;
        var cache = first.GetComponent<NavAgentScript>().NavigationCache;
        // Assert.Same requires the agent's path to be the very object that the shared cache
        // returns for the red fortress, not an equal copy.
        Assert.Same(cache.Find(Play.Find("Red Fortress").transform.position), first.GetComponent<NavMeshAgent>().path);
        Play.Act("wait 20");
        var units = All("GolemUnit Blue(Clone)");
        Assert.Equal(2, units.Count);
        // More than 10 units along x in 20 s shows that the first unit moves along that path; the
        // second unit from the same portal must reuse the same cache object.
        Assert.True(first.transform.position.x > start + 10);
        Assert.Same(cache, units[1].GetComponent<NavAgentScript>().NavigationCache);
    }

    [Fact]
    public void UnitsFightLightningBouncesDeathsPayExperienceAndTowersShoot()
    {
        Play.Load("IslandScene");
        // At level 1 the wizard is expected to hurt both red units near it: the golem 5 m away and
        // the necromancer at sqrt(6² + 2²) ≈ 6.3 m.
        var wizard = Place("Wizard", "Blue", 0, -20);
        wizard.GetComponent<WizardScript>().Level = 1;
        var golem = Place("Golem", "Red", 5, -20);
        var necromancer = Place("Necromancer", "Red", 6, -22);
        // The raider and the victim stand far from the others at x = ±36 on z = 0; within 8 s the
        // blue raider only loses hit points, the red victim dies, and the local player has exactly
        // 20 experience points.
        var raider = Place("Golem", "Blue", 36, 0);
        var victim = Place("Golem", "Red", -36, 0);
        Play.Act("wait 8");
        Assert.True(HitPoints(wizard) < 150);
        Assert.True(HitPoints(golem) < 300);
        Assert.True(HitPoints(necromancer) < 150);
        Assert.True(HitPoints(raider) < 300);
        Assert.True(victim.GetComponent<DestroyableObjectScript>().IsDead);
        Assert.Equal(20, Local.ExperiencePoints);
    }

    [Fact]
    public void UpgradingTheSelectedPortalCostsAndNeedsTheUnlockAndItsUnitsGetTheLevel()
    {
        Play.Load("IslandScene");
        // After one second the computer has built its single portal (Single would throw
        // otherwise); clicking that enemy portal selects nothing.
        Play.Act("wait 1", "click " + Object.FindObjectsOfType<SpawnBuildingScript>().Single().name);
        Assert.Null(MainLogic.Instance.SelectedObject);
        // Without the GolemLevel1 unlock, the upgrade call leaves the level at 0 and the money at
        // about 100 + 2 (the first second's income) − 25 = 77; clicking the golem button while the
        // portal is selected keeps it selected.
        Play.Act("click Blue Site 1", "click Golem Button", "click GolemPortal Blue(Clone)", "call MainLogic UpgradeSelectedBuilding", "click Golem Button");
        var portal = Play.Get<SpawnBuildingScript>("GolemPortal Blue(Clone)");
        Assert.Same(portal.gameObject, MainLogic.Instance.SelectedObject);
        Assert.Equal(0, portal.Level);
        Assert.InRange(Local.Money, 77, 78);

        // With the unlock, the same actions leave about 75 − 50 = 25, so the upgrade costs about
        // 50, which matches UpgradingNeedsMoney, where 49 is too little.
        LoadUnlocked("IslandScene", "GolemLevel1");
        Play.Act("click Blue Site 1", "click Golem Button", "click GolemPortal Blue(Clone)", "call MainLogic UpgradeSelectedBuilding");
        portal = Play.Get<SpawnBuildingScript>("GolemPortal Blue(Clone)");
        Assert.Equal(1, portal.Level);
        Assert.InRange(Local.Money, 25, 26);
        Play.Act("wait 7");
        // Units from a level-1 portal are born at level 1 with 400 maximum hit points, against 300
        // at level 0.
        var unit = Play.Find("GolemUnit Blue(Clone)");
        Assert.Equal(1, unit.GetComponent<GolemScript>().Level);
        Assert.Equal(400, unit.GetComponent<DestroyableObjectScript>().MaxHitPoints);
    }

    [Fact]
    public void TheNukeKillsUnitsInTheBlastAndIsUsedUp()
    {
        LoadUnlocked("IslandScene", "Nuke");
        var fortress = Play.Get<MainBuildingScript>("Blue Fortress");
        // The unlock gives the fortress one nuke; launching it clears both the fortress's flag and
        // the player's unlock.
        Assert.True(fortress.HasNukeAvailable);
        Play.Act("call Blue Fortress LaunchNuke", "wait 12");
        Assert.False(fortress.HasNukeAvailable);
        Assert.False(Local.HasUnlocked("Nuke"));
        // The designator marks the blast point; a red golem 2 m from it must die within 2 s, and
        // one 30 m away must live.
        var target = Play.Find("Nuke Designator(Clone)").transform.position;
        var near = Place("Golem", "Red", target.x + 2, target.z);
        var far = Place("Golem", "Red", target.x, target.z - 30);
        var counts = new List<int>();
        System.Action<int> listen = counts.Add;
        AchievementAccountant.Instance.Nuke += listen;
        try
        {
            Play.Act("wait 2");
            Assert.True(near.GetComponent<DestroyableObjectScript>().IsDead);
            Assert.False(far.GetComponent<DestroyableObjectScript>().IsDead);
            Play.Act("wait 5");
        }
        finally
        {
            AchievementAccountant.Instance.Nuke -= listen;
        }

        // The Nuke event must have fired exactly once, carrying the number of dead units within 8
        // m of the blast point, counted after the last wait.
        Assert.Equal(new[] { Object.FindObjectsOfType<UnitScript>().Count(u => u.IsDead && (u.transform.position - target).magnitude < 8) }, counts);
    }

    [Fact]
    public void TheDivineShieldShieldsFriendlyUnitsOnce()
    {
        LoadUnlocked("IslandScene", "MassShield");
        var friend = Place("Golem", "Blue", 0, -20).GetComponent<DestroyableObjectScript>();
        var enemy = Place("Golem", "Red", 0, 20).GetComponent<DestroyableObjectScript>();
        var fortress = Play.Get<MainBuildingScript>("Blue Fortress");
        Assert.True(fortress.HasMassShieldAvailable);
        Play.Act("call Blue Fortress ShieldAllFriendlyUnits");
        // Only the blue golem gets shield time; the fortress's flag and the saved unlock are both
        // reset to 0, so the shield works once.
        Assert.True(friend.ShieldTime > 0);
        Assert.True(enemy.ShieldTime <= 0);
        Assert.False(fortress.HasMassShieldAvailable);
        Assert.Equal(0, PlayerPrefs.GetInt("Local.Unlocked.MassShield"));
    }

    [Fact]
    public void AFallenTowerEndsTheGameAndSavesScoreAndExperience()
    {
        Play.Load("IslandScene");
        // The red necromancer dying first gives the experience (at least 20) that the end of the
        // game must save.
        var victim = Place("Necromancer", "Red", -36, 0);
        Play.Act("wait 8");
        Assert.True(victim.GetComponent<DestroyableObjectScript>().IsDead);
        // DoAttack is called on the object that takes the damage: the red fortress takes 5000 from
        // the blue one and falls, which ends the game as a local victory, stores a best score of
        // at least 2 for the easy opponent, and saves the experience points.
        Play.Get<DestroyableObjectScript>("Red Fortress").DoAttack(Play.Get<DestroyableObjectScript>("Blue Fortress"), 5000, null);
        Assert.True(MainLogic.IsGameOver);
        Assert.True(MainLogic.Instance.IsVictory);
        Assert.True(ScoreBoard.GetBestScore("IslandScene", MainMenuLogic.EasyComputerOpponent) >= 2);
        Assert.Equal(Local.ExperiencePoints, PlayerPrefs.GetInt("Local.ExperiencePoints"));
        Assert.True(Local.ExperiencePoints >= 20);

        // A fresh load starts a second game: the blue fortress falling to an attack with no
        // attacker is a defeat, and the best score reads 0 again.
        Play.Load("IslandScene");
        Play.Get<DestroyableObjectScript>("Blue Fortress").DoAttack(null, 5000, null);
        Assert.True(MainLogic.IsGameOver);
        Assert.False(MainLogic.Instance.IsVictory);
        Assert.Equal(0, ScoreBoard.GetBestScore("IslandScene", MainMenuLogic.EasyComputerOpponent));
    }

    [Fact]
    public void TheComputerBuildsAtRandomOrCountersByDifficulty()
    {
        Play.Load("IslandScene");
        var ai = Play.Get<ComputerAi>("ComputerAI");
        Play.Act("wait 1");
        // At the default difficulty, the computer chooses among 3 buildings and has built one of
        // them within a second, named as its prefab plus "(Clone)".
        Assert.Equal(3, ai.Buildings.Count);
        var built = Object.FindObjectsOfType<SpawnBuildingScript>().Single();
        Assert.Contains(ai.Buildings, b => b.name + "(Clone)" == built.name);

        // Difficulty 1 builds nothing on its own for 2 s and answers a golem portal with a vampire
        // bat portal within a second; difficulty 2 has 9 buildings and answers with one of three
        // portals.
        PlayerPrefs.SetInt(MainMenuLogic.SelectedDifficultyPrefs, 1);
        Play.Reload("IslandScene");
        Play.Act("wait 2");
        Assert.Empty(Object.FindObjectsOfType<SpawnBuildingScript>());
        Play.Act("click Blue Site 1", "click Golem Button", "wait 1");
        Assert.NotNull(Play.Find("VampireBatPortal Red(Clone)"));

        PlayerPrefs.SetInt(MainMenuLogic.SelectedDifficultyPrefs, 2);
        Play.Reload("IslandScene");
        Assert.Equal(9, Play.Get<ComputerAi>("ComputerAI").Buildings.Count);
        Play.Act("click Blue Site 1", "click Golem Button", "wait 1");
        var counter = Object.FindObjectsOfType<SpawnBuildingScript>().Single(s => s.GetComponent<DestroyableObjectScript>().Team == "Red");
        Assert.Contains(counter.name, new[] { "VampireBatPortal Red(Clone)", "DragonBugPortal Red(Clone)", "AcidBugPortal Red(Clone)" });
    }

    [Fact]
    public void TheTutorialWalksItsSteps()
    {
        Play.Load("TutorialScene");
        var tutorial = Play.Get<TutorialScript>("Tutorial");
        Assert.False(MainLogic.Instance.IsBuildingEnabled);
        // A continue click and then a 100-pixel drag bring the "Nice" text, and an 80-pixel pinch
        // brings the ready text.
        Play.Act("call Tutorial ContinueButtonOnClick", "drag 100 0");
        Assert.StartsWith("Nice", tutorial.HelpText);
        Play.Act("pinch 80");
        Assert.StartsWith("Congratulations, you are now ready", tutorial.HelpText);
        var camera = Camera.main.transform;
        var fort = Play.Find("Player Fort Camera").transform.position;
        var before = (camera.position - fort).magnitude;
        // The next continue click must bring the camera more than 5 units closer to the "Player
        // Fort Camera" object within 2 s; three more clicks enable building.
        Play.Act("call Tutorial ContinueButtonOnClick", "wait 2");
        Assert.True((camera.position - fort).magnitude < before - 5);
        Play.Act("call Tutorial ContinueButtonOnClick", "call Tutorial ContinueButtonOnClick", "call Tutorial ContinueButtonOnClick");
        Assert.True(MainLogic.Instance.IsBuildingEnabled);
        Play.Act("click Blue Site 1", "click Golem Button");
        // The red golem portal and later the red necromancer portal are expected after the
        // player's two golem portals; after the two last clicks the help texts are gone.
        Assert.NotNull(Play.Find("GolemPortal Red(Clone)"));
        Play.Act("wait 28");
        Assert.StartsWith("Your first unit", tutorial.HelpText);
        Play.Act("click Blue Site 2", "click Golem Button", "wait 1");
        Assert.NotNull(Play.Find("NecromancerPortal Red(Clone)"));
        Play.Act("call Tutorial ContinueButtonOnClick", "call Tutorial ContinueButtonOnClick");
        Assert.False(tutorial.IsShowingHelpTexts);
    }

    [Fact]
    public void DraggingPansPinchingZoomsAndEscapeSavesAndLeaves()
    {
        Play.Load("IslandScene");
        var camera = Camera.main;
        var position = camera.transform.position;
        // A 100-pixel drag to the right moves the camera more than 2 units the other way along x,
        // and an 80-pixel pinch lowers the field of view below 60.
        Play.Act("drag 100 0");
        Assert.True(camera.transform.position.x < position.x - 2);
        Play.Act("pinch 80");
        Assert.True(camera.fieldOfView < 60);
        Local.ExperiencePoints = 123;
        // Escape returns to the main menu and saves the experience points set just before it
        // (123).
        Play.Act("key Escape");
        Assert.Equal(MainMenuLogic.MainMenuSceneName, Application.loadedLevelName);
        Assert.Equal(123, PlayerPrefs.GetInt("Local.ExperiencePoints"));
    }

    [Fact]
    public void TheGamesEventsReachTheAchievements()
    {
        LoadUnlocked("IslandScene", "NecromancerLevel1");
        // The call line resolves the portal by its full name and then its Upgrade method, as the
        // start's Call does; right after it, HealYourWounds is saved and the player has 250
        // experience points.
        Play.Act("click Blue Site 1", "click Necromancer Button", "wait 3", "call NecromancerPortal Blue(Clone) Upgrade MainLogic");
        Assert.Equal(1, PlayerPrefs.GetInt("HealYourWounds"));
        Assert.Equal(250, Local.ExperiencePoints);
        Play.Act("wait 4");
        Assert.Equal(1, PlayerPrefs.GetInt("NecroLove"));
        Place("Necromancer", "Red", -36, 0);
        Play.Act("wait 8");
        Assert.Equal(1, PlayerPrefs.GetInt("NecromancerFirstBlood"));
        // The red necromancer placed at (-36, 0) dies within 8 s and saves NecromancerFirstBlood;
        // the total must reach at least 250 + 100 + 20 = 370.
        Assert.True(Local.ExperiencePoints >= 250 + 100 + 20);
    }

    [Fact]
    public void TheUnitTesterWritesItsStatistics()
    {
        // The file is deleted first, so the lines read back come from this run only; after 191 s
        // it holds a header and one line that starts with both golems' names and 250 twice.
        File.Delete("TugOfWarUnitStatistics.txt");
        Play.Load("UnitTesterScene");
        Play.Act("wait 191");
        var lines = File.ReadAllLines("TugOfWarUnitStatistics.txt");
        Assert.Equal(2, lines.Length);
        Assert.StartsWith("GolemUnit Red\tGolemUnit Blue\t250\t250\t", lines[1]);
    }

    [Fact]
    public void EffectsExpirePulseFadeAndFollow()
    {
        Play.Load("IslandScene");
        var impact = Play.Get<MainBuildingScript>("Blue Fortress").SpellBoltPrefab.GetComponent<SpellBoltScript>().ImpactObject;
        var copy = Object.Instantiate(impact);
        Play.Act("wait 1.9");
        // The impact effect must still exist at 1.9 s and be gone at 2.1 s; Assert.True and
        // Assert.False on the object use Unity's destroyed-object test.
        Assert.True(copy);
        Play.Act("wait 0.2");
        Assert.False(copy);

        var explosion = Prefab("EvilEye", "Blue").GetComponent<EvilEyeScript>().ExplodeObject;
        var light = ((GameObject)Object.Instantiate(explosion)).GetComponent<Light>();
        var intensities = new List<float>();
        // Over 80 frames (about 2.7 s) the intensity must peak near 3, fall near 1 and end at
        // least 0.3 below the peak; the quality level 0 check runs in try/finally so the old level
        // comes back for later tests.
        for (var i = 0; i < 80; i++)
        {
            Host.Step();
            intensities.Add(light.intensity);
        }

        Assert.True(light.enabled);
        Assert.InRange(intensities.Max(), 2.9f, 3.1f);
        Assert.True(intensities.Last() < intensities.Max() - 0.3f);
        Assert.InRange(intensities.Min(), 0.9f, 1.1f);
        var quality = QualitySettings.GetQualityLevel();
        QualitySettings.SetQualityLevel(0);
        try
        {
            Assert.False(((GameObject)Object.Instantiate(explosion)).GetComponent<Light>().enabled);
        }
        finally
        {
            QualitySettings.SetQualityLevel(quality);
        }

        // A new portal's material starts with _OpaqueY below 0; one second later _OpaqueY is 1 and
        // _TransparentY is 1.5.
        Play.Act("click Blue Site 1", "click Golem Button");
        var material = Play.Get<Renderer>("GolemPortal Blue(Clone)").material;
        Assert.True(material.GetFloat("_OpaqueY") < 0);
        Play.Act("wait 1");
        Assert.Equal(1f, material.GetFloat("_OpaqueY"), 3);
        Assert.Equal(1.5f, material.GetFloat("_TransparentY"), 3);

        // An object tagged "Player" at (10, 0, 0); after a second, the ThirdPersonCamera's object
        // must be within 0.01 of 5 above and 10 behind it, at (10, 5, -10).
        var player = new GameObject("Hero");
        player.tag = "Player";
        player.transform.position = new Vector3(10, 0, 0);
        var follower = new GameObject("Follower");
        follower.AddComponent<ThirdPersonCamera>();
        Play.Act("wait 1");
        Assert.True((follower.transform.position - new Vector3(10, 5, -10)).magnitude < 0.01f);
    }

    [Fact]
    public void DamageIsTheAttackPowerTimesTheWeaponsBonusAgainstTheEnemysKind()
    {
        Play.Load("IslandScene");
        var golem = Place("Golem", "Red", 0, 0).GetComponent<DestroyableObjectScript>();
        var wizard = Place("Wizard", "Red", 0, 5).GetComponent<DestroyableObjectScript>();
        var bonuses = Prefab("Golem", "Blue").GetComponent<GolemScript>().DamageBonuses;
        // The golem's bonuses double 40 to 80 against a wizard, leave 40 against a golem, and null
        // bonuses leave 40 unchanged.
        Assert.Equal(80, CombatSystem.CalculateDamage(wizard, 40, bonuses));
        Assert.Equal(40, CombatSystem.CalculateDamage(golem, 40, bonuses));
        Assert.Equal(40, CombatSystem.CalculateDamage(golem, 40, null));
    }

    [Fact]
    public void AttacksAreStoppedByShieldsSpreadOverTimeAndKill()
    {
        Play.Load("IslandScene");
        var attacker = Place("Golem", "Blue", 0, -20).GetComponent<DestroyableObjectScript>();
        var target = Place("Golem", "Red", 0, 20).GetComponent<DestroyableObjectScript>();
        // A shield time of 1 blocks the whole 100; the wait that follows lets the shield run out.
        target.ShieldTime = 1;
        target.DoAttack(attacker, 100, null);
        Assert.Equal(300, target.HitPoints);

        Play.Act("wait 1");
        // The last argument spreads 100 over 2 s, so one second later the golem is at about 300 −
        // 50 = 250 and plays GetHit.
        target.DoAttack(attacker, 100, null, 2);
        var animator = target.GetComponent<GolemScript>().Animator;
        Assert.Equal(Animator.StringToHash("Base Layer.GetHit"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
        Play.Act("wait 1");
        Assert.InRange(target.HitPoints, 248, 252);
        target.DoAttack(attacker, 100, null, 2);
        // About 150 are left, which is 250 − 100: the range holds only if the new spread attack
        // takes the place of the first one's remaining 50.
        Play.Act("wait 3");
        Assert.InRange(target.HitPoints, 148, 152);

        var destroyed = new List<DestroyableObjectScript>();
        System.Action<DestroyableObjectScript, UnitScript> listen = (o, by) => destroyed.Add(o);
        AchievementAccountant.Instance.ObjectDestroyed += listen;
        try
        {
            // Both sides take 1000, but only the red target must reach ObjectDestroyed; the
            // listener is removed in finally so later tests don't add to the list.
            target.DoAttack(attacker, 1000, null);
            attacker.DoAttack(target, 1000, null);
        }
        finally
        {
            AchievementAccountant.Instance.ObjectDestroyed -= listen;
        }

        Assert.Equal(new[] { target }, destroyed);
        Assert.DoesNotContain(target, DestroyableObjectScript.AliveDestroyableObjects);
        Assert.True(target.GetComponent<GolemScript>().IsDead);
        Assert.Equal(Animator.StringToHash("Base Layer.Die"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
        // The dead golem plays Die and is gone within 16 s.
        Play.Act("wait 16");
        Assert.False(target);
    }

    [Fact]
    public void UnitsWithoutAnAnimatorAreRemovedAndAnAbortedBoltIsNotCast()
    {
        Play.Load("IslandScene");
        var bug = Place("AcidBug", "Red", 0, 20);
        var necromancer = Place("Necromancer", "Red", 5, 20);
        // With their Animator set to null, the dead bug and necromancer must still be removed
        // within 4 + 12 = 16 s.
        bug.GetComponent<AcidBugScript>().Animator = null;
        necromancer.GetComponent<NecromancerScript>().Animator = null;
        bug.GetComponent<DestroyableObjectScript>().DoAttack(null, 1000, null);
        necromancer.GetComponent<DestroyableObjectScript>().DoAttack(null, 1000, null);

        var caster = Place("Necromancer", "Blue", 0, -20);
        var target = Place("Golem", "Red", 9, -20);
        // Two frames let the blue necromancer begin its attack on the golem 9 m away; after the
        // abort the golem keeps its full 300.
        Host.Step();
        Host.Step();
        caster.GetComponent<NecromancerScript>().AbortAttack(); // as a golem's ground stomp does
        Play.Act("wait 4");
        Assert.Equal(300, HitPoints(target));
        Play.Act("wait 12");
        Assert.False(bug);
        Assert.False(necromancer);
    }

    [Fact]
    public void TheDragonBreathHitsOnlyWithinItsDamageDistance()
    {
        Play.Load("IslandScene");
        var portal = Play.Get<SpawnBuildingButtonScript>("Golem Button").BuildingRed;
        var near = (GameObject)Object.Instantiate(portal, new Vector3(0, 0, -17), Quaternion.identity);
        var far = (GameObject)Object.Instantiate(portal, new Vector3(0, 0, -11), Quaternion.identity);
        // The two red golem portals (400 hit points each) stand 3 m and 9 m from the breath at z =
        // -20; only the near one may be hurt, so the damage distance lies between the two.
        var breath = Prefab("DragonBug", "Blue").GetComponent<DragonBugScript>().DragonBreathPrefab;
        ((GameObject)Object.Instantiate(breath, new Vector3(0, 1, -20), Quaternion.identity)).GetComponent<DragonBreathScript>().Attacker = Play.Get<DestroyableObjectScript>("Blue Fortress");
        Play.Act("wait 4");
        Assert.True(HitPoints(near) < 400);
        Assert.Equal(400, HitPoints(far));
    }

    [Fact]
    public void AMeleeUnitIgnoresAFlyingEnemy()
    {
        Play.Load("IslandScene");
        var golem = Place("Golem", "Blue", 0, -20);
        var bat = Place("VampireBat", "Red", 1, -20);
        // The blue golem leaves the red vampire bat, 1 m away, at its full 100 and walks on past x
        // = 5.
        Play.Act("wait 5");
        Assert.Equal(100, HitPoints(bat));
        Assert.True(golem.transform.position.x > 5);
    }

    [Fact]
    public void BuildingNeedsASiteAndMoney()
    {
        Play.Load("IslandScene");
        var portal = Play.Get<SpawnBuildingButtonScript>("Golem Button").Building;
        var site = Play.Find("Blue Site 1");
        // With no site nothing is built and the 100 stays; with 24 the site survives the next
        // frame and the money is unchanged, so a golem portal costs more than 24.
        Assert.False(Local.Build(portal, null));
        Assert.Equal(100, Local.Money);
        Local.Money = 24;
        Assert.False(Local.Build(portal, site));
        Host.Step();
        Assert.True(site);
        Assert.Equal(24, Local.Money);
    }

    [Fact]
    public void UpgradingNeedsMoney()
    {
        LoadUnlocked("IslandScene", "GolemLevel1");
        Play.Act("click Blue Site 1", "click Golem Button");
        var portal = Play.Get<SpawnBuildingScript>("GolemPortal Blue(Clone)");
        Local.Money = 49;
        // 49 is too little for the upgrade: it returns false and changes neither the level nor the
        // money.
        Assert.False(portal.Upgrade(Local));
        Assert.Equal(0, portal.Level);
        Assert.Equal(49, Local.Money);
    }

    [Fact]
    public void TheCrystalRaisesTheIncome()
    {
        Play.Load("IslandScene");
        var money = Local.Money;
        Play.Act("wait 10");
        // Income is about 2 a second (19 to 21 in 10 s); unlocking Crystal at level 0 raises it to
        // 23 to 25.
        Assert.InRange(Local.Money - money, 19, 21);
        Local.Unlock("Crystal", 0);
        money = Local.Money;
        Play.Act("wait 10");
        Assert.InRange(Local.Money - money, 23, 25);
    }
}
