// The main menu through the start, then the menu-side rules: Player unlocks, best score, achievement reward.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Achievements;
using Assets.Scripts.MainMenu;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the main menu by loading its scene through Play, driving it with scripted action lines,
/// and reading the results back from the MainMenuLogic component, PlayerPrefs and Unity's global
/// settings. Most tests start from LoadMenu(), which clears saved prefs and the network role. They
/// then call LoadMenu(false), which reloads with prefs kept, to prove a value was saved rather than
/// held only in memory. xUnit makes a new instance for each test and disposes it afterwards, so
/// Dispose resets the global settings one test changes. The last two tests load game scenes
/// directly to check the score and achievement rules the menu reads back.
/// </summary>
public class MenuTests : IDisposable
{
    /// <summary>
    /// Resolved on every access by a scene-wide name search, so after a reload it returns the
    /// component on the newly loaded MainMenu object.
    /// </summary>
    private static MainMenuLogic Menu
    {
        get { return Play.Get<MainMenuLogic>("MainMenu"); }
    }

    /// <summary>
    /// Restores the quality level, window resolution and audio pause that the settings test
    /// changes, so those global values don't carry into the next test.
    /// </summary>
    public void Dispose()
    {
        QualitySettings.SetQualityLevel(3);
        Screen.SetResolution(1280, 720, false);
        AudioListener.pause = false;
    }

    /// <summary>
    /// With wipe, Play.Load disconnects the network and deletes all PlayerPrefs before booting.
    /// Without it, Play.Reload boots with prefs kept, so a test can check that values written
    /// earlier are read back on start.
    /// </summary>
    private static void LoadMenu(bool wipe = true)
    {
        if (wipe)
        {
            Play.Load(MainMenuLogic.MainMenuSceneName);
            return;
        }

        Play.Reload(MainMenuLogic.MainMenuSceneName);
    }

    /// <summary>
    /// Single throws if no direct child of the panel, or more than one, has that title, so a
    /// missing or duplicated list entry fails the test. A child with no "Title" label also throws
    /// inside Label.
    /// </summary>
    private static GameObject Item(string panel, string title)
    {
        return Play.Find(panel).transform.Cast<Transform>().Select(t => t.gameObject).Single(o => Label(o, "Title") == title);
    }

    /// <summary>
    /// Single makes a missing or repeated label name an exception rather than a null or an
    /// arbitrary pick.
    /// </summary>
    private static string Label(GameObject item, string name)
    {
        return item.GetComponentsInChildren<dfLabel>().Single(l => l.name == name).Text;
    }

    /// <summary>
    /// The entry must still be listed, and bought items are removed from the list, so this only
    /// works for items not yet bought.
    /// </summary>
    private static dfButton BuyButton(string title)
    {
        return Item("Unlocks Panel", title).GetComponentInChildren<dfButton>();
    }

    [Fact]
    public void Settings_AreAppliedSavedAndRestored()
    {
        LoadMenu();
        // Each line names a MainMenu method and its arguments. Here the lines turn sound and music
        // off, pick quality index 1 and resolution index 2.
        Play.Act(
            "call MainMenu ToggleShowSettings",
            "call MainMenu OnSoundCheckChanged MainMenu false",
            "call MainMenu OnMusicCheckChanged MainMenu false",
            "call MainMenu OnGraphicsQualityIndexChanged MainMenu 1",
            "call MainMenu OnScreenResolutionIndexChanged MainMenu 2");
        Assert.True(Menu.IsShowingSettingsPanel);
        Assert.False(Menu.IsShowingStartGamePanel);
        Assert.True(AudioListener.pause);
        // The defaults of 1 and -1 make a key that was never saved fail these checks.
        Assert.Equal(0, PlayerPrefs.GetInt(MainMenuLogic.SoundPrefs, 1));
        Assert.Equal(0, PlayerPrefs.GetInt(MainMenuLogic.MusicPrefs, 1));
        Assert.Equal(1, PlayerPrefs.GetInt(MainMenuLogic.SelectedGraphicsQualityPrefs, -1));
        Assert.Equal(1920, Screen.width);
        Assert.Equal(1080, Screen.height);

        // Quality and pause are moved away from the chosen values before the reload, so the checks
        // after it pass only if the menu reapplies the saved settings on start.
        QualitySettings.SetQualityLevel(4);
        AudioListener.pause = false;
        LoadMenu(false);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(1, Menu.SelectedGraphicsQualityIndex);
        Assert.False(Menu.IsSoundOn);
        Assert.False(Menu.IsMusicOn);
        Assert.True(AudioListener.pause);
    }

    [Fact]
    public void LevelChoice_WrapsShowsLockAndStarsAndIsSaved()
    {
        LoadMenu();
        // A best score of 25 for this level is saved before the level is picked, and it shows as
        // stars later.
        PlayerPrefs.SetInt("ScoreBoard.IslandScene." + MainMenuLogic.MediumComputerOpponent, 25);
        // From the first level, Previous wraps around to the last one, which starts locked.
        Play.Act("call MainMenu PreviousLevelOnClick");
        Assert.Equal("BridgeCrossingScene", Menu.LevelScene);
        Assert.True(Menu.LevelIsLocked);
        // Two Nexts wrap back to the first level and then reach IslandScene, with difficulty index
        // 1 choosing a computer opponent.
        Play.Act("call MainMenu NextLevelOnClick", "call MainMenu NextLevelOnClick", "call MainMenu OnSelectedDifficutlyIndexChanged MainMenu 1");
        Assert.Equal("IslandScene", Menu.LevelScene);
        Assert.False(Menu.LevelIsLocked);
        Assert.True(Menu.IsComputerOpponentSelected);
        // The saved 25 shows as three gold stars out of five.
        Assert.Equal(new[] { "Star Gold", "Star Gold", "Star Gold", "None", "None" },
            new[] { Menu.ServiceStar1Texture, Menu.ServiceStar2Texture, Menu.ServiceStar3Texture, Menu.ServiceStar4Texture, Menu.ServiceStar5Texture });
        Play.Act("call MainMenu NextLevelOnClick");
        Assert.Equal("RoundIslandScene", Menu.LevelScene);
        Assert.StartsWith("Round Island", Menu.LevelDescription);
        Assert.True(Menu.LevelIsLocked);
        // The choice is saved as an index as soon as it changes. RoundIslandScene is index 2.
        Assert.Equal(2, PlayerPrefs.GetInt("MainMenu.SelectedLevel", -1));

        // Setting the unlock flag directly and reloading with prefs kept shows the level unlocked.
        // The reload also restores both the saved level and difficulty.
        PlayerPrefs.SetInt("Local.Unlocked.RoundIsland", 1);
        LoadMenu(false);
        Assert.Equal("RoundIslandScene", Menu.LevelScene);
        Assert.Equal(1, Menu.SelectedDifficulty);
        Assert.False(Menu.LevelIsLocked);
        // Difficulty index 3 selects multiplayer.
        Play.Act("call MainMenu OnSelectedDifficutlyIndexChanged MainMenu 3");
        Assert.True(Menu.IsMultiplayerSelected);
    }

    [Fact]
    public void UnlocksPanel_BuysOnlyWhatIsAffordableAndReached()
    {
        LoadMenu();
        // The XP is written after the wipe, and the reload makes the menu read it on start.
        PlayerPrefs.SetInt("Local.ExperiencePoints", 12000);
        LoadMenu(false);
        // The short wait lets the opened panel build its list before buttons are read.
        Play.Act("call MainMenu NextLevelOnClick", "call MainMenu NextLevelOnClick", "call MainMenu UnlocksPanelVisibilityChange Unlocks Panel true", "wait 0.1");
        Assert.True(Menu.LevelIsLocked);
        Assert.True(BuyButton("Round Island").IsEnabled);
        Assert.True(BuyButton("Evil Eye").IsEnabled);
        Assert.Equal("Unavailable", BuyButton("Wizard").Text);
        Assert.Equal("Unavailable", BuyButton("Evil Eye Upgrade Level 1").Text);
        Assert.False(BuyButton("Evil Eye Upgrade Level 1").IsEnabled);

        // Host.Step runs a frame so the click is handled. An Unavailable entry spends nothing.
        Host.Click(BuyButton("Wizard").gameObject);
        Host.Step();
        Assert.Equal(0, PlayerPrefs.GetInt("Local.SpentExperiencePoints"));
        Host.Click(BuyButton("Round Island").gameObject);
        Host.Step();
        // Round Island costs 5000, so 12000 - 5000 leaves 7000 to spend, reported as level 3.
        Assert.Equal(5000, PlayerPrefs.GetInt("Local.SpentExperiencePoints"));
        Assert.Equal(1, PlayerPrefs.GetInt("Local.Unlocked.RoundIsland"));
        Assert.Equal("You are level 3 and have 7000 experience points to spend.", Menu.UnlockableSpendText);
        Assert.False(Menu.LevelIsLocked);
        Assert.DoesNotContain(Play.Find("Unlocks Panel").transform.Cast<Transform>(), t => Label(t.gameObject, "Title") == "Round Island");
        // Evil Eye, buyable with 12000, shows Unavailable once only 7000 remains.
        Assert.Equal("Unavailable", BuyButton("Evil Eye").Text);
    }

    [Fact]
    public void AchievementsPanel_ListsTheTenWithProgress()
    {
        LoadMenu();
        // Achievement counters are stored in PlayerPrefs under their own names.
        PlayerPrefs.SetInt("HealYourWounds", 1);
        PlayerPrefs.SetInt("NoOneShallPass", 25);
        Play.Act("call MainMenu AchievementsPanelVisibilityChange Achievements Panel true", "wait 0.1");
        Assert.Equal(10, Play.Find("Achievements Panel").transform.Cast<Transform>().Count());
        var heal = Item("Achievements Panel", "Heal Your Wounds");
        Assert.Equal("250 XP", Label(heal, "Reward"));
        Assert.Equal("Upgrade a necromancer building to level 1", Label(heal, "Description"));
        // A finished achievement shows full opacity and a gold medal.
        Assert.Equal("1 / 1", Label(heal, "Progress Text"));
        Assert.Equal(1f, heal.GetComponent<dfPanel>().Opacity);
        Assert.Equal("MedalAwardGold", heal.GetComponentInChildren<dfSprite>().SpriteName);
        var pass = Item("Achievements Panel", "No One Shall Pass");
        // With 25 of 50 the bar is at 0.5. An unfinished entry is dimmed to 0.65, compared to
        // three decimals, and shows a silver medal.
        Assert.Equal("25 / 50", Label(pass, "Progress Text"));
        Assert.Equal(0.5f, pass.GetComponentInChildren<dfProgressBar>().Value);
        Assert.Equal(0.65f, pass.GetComponent<dfPanel>().Opacity, 3);
        Assert.Equal("MedalAwardSilver", pass.GetComponentInChildren<dfSprite>().SpriteName);
    }

    [Fact]
    public void BuyExperiencePoints_IsCanceledAndPurchaseAndRefundChangeXp()
    {
        LoadMenu();
        // No store purchase completes here, so the click ends in the canceled popup.
        Play.Act("call MainMenu BuyExperiencePointsButtonClick");
        Assert.True(Menu.IsShowingInformationPopupPanel);
        Assert.Equal("Purchase has been canceled.", Menu.InformationPopupText);

        // Raising the store's purchase event directly credits the pack. The menu derives level 21
        // from the 100000 total.
        StoreEvents.OnMarketPurchase(StoreAssets.XP_100K_PACK, string.Empty, new Dictionary<string, string>());
        Assert.Equal(100000, PlayerPrefs.GetInt("Local.ExperiencePoints"));
        Assert.Equal("You are level 21 and have 100000 experience points to spend.", Menu.UnlockableSpendText);
        Assert.StartsWith("Thank you for buying 100000 experience points!", Menu.InformationPopupText);
        // The refund event takes the same amount back, leaving 0 rather than an unset key.
        StoreEvents.OnMarketRefund(StoreAssets.XP_100K_PACK);
        Assert.Equal(0, PlayerPrefs.GetInt("Local.ExperiencePoints", -1));
        Assert.Equal("Your purchase of 100000 experience points has been refunded.", Menu.InformationPopupText);
    }

    [Fact]
    public void NetworkGame_CreateStopsAndJoinFails()
    {
        LoadMenu();
        // Creating a game makes this instance the server and shows a waiting popup. Pressing the
        // popup button stops hosting and closes it.
        Play.Act("call MainMenu CreateNetworkGame");
        Assert.True(Network.isServer);
        Assert.True(Menu.IsShowingInformationPopupPanel);
        Assert.Equal("Waiting for other player to join...", Menu.InformationPopupText);
        Play.Act("call MainMenu OnInformationPopupButtonClick");
        Assert.False(Network.isServer);
        Assert.False(Menu.IsShowingInformationPopupPanel);

        // No server exists to join, so after two seconds the attempt fails. The popup stays open
        // and no network role remains.
        Play.Act("call MainMenu JoinNetworkGame");
        Assert.Equal("Connecting to network game...", Menu.InformationPopupText);
        Play.Act("wait 2");
        Assert.Equal("Failed to connect to network game.", Menu.InformationPopupText);
        Assert.True(Menu.IsShowingInformationPopupPanel);
        Assert.False(Network.isServer || Network.isClient);
    }

    [Fact]
    public void StartLevel_LoadsTheChosenSceneAndQuitEnds()
    {
        LoadMenu();
        // Calling the fade-out completion directly loads the chosen level without waiting for the
        // tween. One Next from the first level selects IslandScene.
        Play.Act("call MainMenu NextLevelOnClick", "call MainMenu OnPanelFadeOutTweenCompleted", "wait 0.1");
        Assert.Equal("IslandScene", Application.loadedLevelName);
        Assert.NotNull(Play.Find("MainLogic"));
        Assert.Null(Play.Find("MainMenu"));

        LoadMenu();
        // Quitting is observed through Host.HasQuit rather than ending the process.
        Play.Act("call MainMenu QuitOnClick");
        Assert.True(Host.HasQuit);
    }

    [Fact]
    public void InformationPopup_ShowsClosesAndToggles()
    {
        LoadMenu();
        Play.Act("call MainMenu ShowInformationPopup Hello");
        Assert.True(Menu.IsShowingInformationPopupPanel);
        Assert.Equal("Hello", Menu.InformationPopupText);
        Play.Act("call MainMenu OnInformationPopupButtonClick");
        Assert.False(Menu.IsShowingInformationPopupPanel);
        // Toggle opens the popup when it is closed, and Close hides it.
        Play.Act("call MainMenu ToggleInformationPopup");
        Assert.True(Menu.IsShowingInformationPopupPanel);
        Play.Act("call MainMenu CloseInformationPopup");
        Assert.False(Menu.IsShowingInformationPopupPanel);
    }

    [Fact]
    public void BestScore_CountsEnemiesIsKeptOnlyWhenBetterAndTheTutorialsIsReadByTheMenu()
    {
        // Loading the level wipes prefs, and then a best easy score of 3 is saved.
        Play.Load("IslandScene");
        PlayerPrefs.SetInt("ScoreBoard.IslandScene." + MainMenuLogic.EasyComputerOpponent, 3);
        // Of the two protector kills, only one adds to Score, giving 1.
        MainLogic.Instance.ScoreBoard.UnitKilled(Play.Find("Red Protector"));
        MainLogic.Instance.ScoreBoard.UnitKilled(Play.Find("Blue Protector"));
        Assert.Equal(1, MainLogic.Instance.ScoreBoard.Score);
        // The Red player's death ends the game. Its score of 1 does not replace the better saved
        // 3.
        MainLogic.Instance.PlayerKilled("Red");
        Assert.Equal(3, ScoreBoard.GetBestScore("IslandScene", MainMenuLogic.EasyComputerOpponent));

        // The difficulty is saved before the tutorial loads with prefs kept. After a kill and the
        // game's end, the reloaded menu opens on the tutorial and shows its first star gold.
        PlayerPrefs.SetInt(MainMenuLogic.SelectedDifficultyPrefs, 2);
        Play.Reload("TutorialScene");
        MainLogic.Instance.ScoreBoard.UnitKilled(Play.Find("Red Fortress"));
        MainLogic.Instance.PlayerKilled("Red");
        LoadMenu(false);
        Assert.Equal("TutorialScene", Menu.LevelScene);
        Assert.Equal("Star Gold", Menu.ServiceStar1Texture);
    }

    [Fact]
    public void Achievement_CompletesOnceAndPaysOnce()
    {
        Play.Load("IslandScene");
        // Clicking a blue build site and then the Necromancer button places the portal clone found
        // next.
        Play.Act("click Blue Site 1", "click Necromancer Button");
        var portal = Play.Get<SpawnBuildingScript>("NecromancerPortal Blue(Clone)");
        var player = MainLogic.Instance.Player;
        var experience = player.ExperiencePoints;
        var heal = AchievementLibrary.Instance.Achievements.Single(a => a.Title == "Heal Your Wounds");
        // The upgrade event is raised twice at level 1. The reward is paid once, to the player and
        // to the saved XP, and the counter stops at its goal.
        portal.Level = 1;
        AchievementAccountant.OnBuildingUpgraded(portal);
        AchievementAccountant.OnBuildingUpgraded(portal);
        Assert.Equal(experience + heal.RewardXp, player.ExperiencePoints);
        Assert.Equal(experience + heal.RewardXp, PlayerPrefs.GetInt("Local.ExperiencePoints"));
        Assert.Equal(heal.CounterGoal, heal.Counter);
        Assert.True(heal.IsCompleted());
    }
}
