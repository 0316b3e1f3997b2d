/*
 * Runs the main menu scene. It restores sound, music, graphics quality, level and difficulty
 * choices from PlayerPrefs, keeps the resulting state in public fields, and changes that state in
 * response to UI callbacks that take dfControl arguments. Start creates the Player component and
 * initializes the SOOMLA store, and the level, unlock and purchase handlers depend on that having
 * happened. Every level or difficulty change goes through UpdateLevelData, which recomputes the
 * shown level, its lock state and its service stars, then saves the selection. Market purchases
 * and refunds change the player's experience points, which decide what the unlocks list offers.
 * Scene loads are deferred: LoadLevel sets a flag and the next Update acts on it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Achievements;
using Assets.Scripts.MainMenu;
using UnityEngine;

public class MainMenuLogic : MonoBehaviour
{
	public const string MainMenuSceneName = "MainMenuScene";

	/// <summary>
	/// Sound and music are stored as 1 for on and 0 for off, and Start reads a missing key as on.
	/// </summary>
	public const string SoundPrefs = "Application.SoundOn";
	public const string MusicPrefs = "Application.MusicOn";
	public const string SelectedGraphicsQualityPrefs = "Application.GraphicsQuality";

	/// <summary>
	/// OnSelectedLevelChanged writes the level index and the difficulty index together on every
	/// UpdateLevelData, and Start reads them back.
	/// </summary>
	private const string SelectedLevelPrefs = "MainMenu.SelectedLevel";
	public const string SelectedDifficultyPrefs = "MainMenu.SelectedDifficulty";

	/// <summary>
	/// Static, so every instance shares it. UpdateMouse sets it back to false on each frame the
	/// left button is up, and nothing in this class sets it to true.
	/// </summary>
	public static bool ClickHasBeenHandled = false;

	/// <summary>
	/// Holds the scene name from LoadLevel until Update consumes it on a later frame.
	/// </summary>
	private string loadingLevel;

	#region Unlocks Panel

	public bool IsShowingUnlocksPanel = false;
	public bool IsShowingAchievementsPanel = false;

	#endregion

	#region Settings Panel

	/// <summary>
	/// ToggleShowSettings always sets this to the opposite of IsShowingSettingsPanel, so only one
	/// of the two panels is ever flagged as shown.
	/// </summary>
	public bool IsShowingStartGamePanel = true;

	public bool IsShowingSettingsPanel = false;

	public bool IsSoundOn = true;
	public bool IsMusicOn = true;

	/// <summary>
	/// Start fills this with "width x height" strings in Screen.resolutions order, so an index
	/// picked from it maps directly onto Screen.resolutions in OnScreenResolutionIndexChanged.
	/// </summary>
	public string[] ScreenResolutions;
	public bool IsFullScreen;

	/// <summary>
	/// Awake replaces these entries with QualitySettings.names, so they only exist until then.
	/// </summary>
	public string[] GraphicsQualities = new string[]
	{
		"aa",
		"bb",
		"cc",
		"dd",
		"ee",
		"ff"
	};

	public int SelectedGraphicsQualityIndex = 0;

	#endregion

	#region Unlock Sounds

	public AudioSource UnlockSound;
	public AudioSource SwitchLevelSound;

	#endregion

	#region Level Section

	/// <summary>
	/// Serializable so the Levels list can be edited in the Inspector. UpdateLevelData passes
	/// UnlockableFeatureName to player.HasUnlocked to decide whether the level is locked.
	/// </summary>
	[Serializable]
	public class Level
	{
		public string Description;
		public Texture Thumbnail;
		public string PlaySceneName;
		public int ServiceStars;
		public bool CanSelectDifficulty;
		public string UnlockableFeatureName;
	}

	public List<Level> Levels = new List<Level>();

	public static string EasyComputerOpponent = "Easy Computer AI";
	public static string MediumComputerOpponent = "Medium Computer AI";
	public static string HardComputerOpponent = "Hard Computer AI";
	public static string BluetoothMultiplayer = "Bluetooth Multiplayer";
	/// <summary>
	/// SelectedDifficulty and the saved preference are indexes into this array, and UpdateLevelData
	/// uses index 0 as the fallback. Reordering it therefore changes what saved values mean.
	/// </summary>
	public static string[] Difficulties =
	{
		EasyComputerOpponent,
		MediumComputerOpponent,
		HardComputerOpponent,
		BluetoothMultiplayer
	};

	/// <summary>
	/// Index into Levels. The next and previous handlers wrap it around, and Start resets a saved
	/// value that is too large to 0.
	/// </summary>
	private int currentLevel = 0;
	public string LevelDescription;
	public Texture LevelThumbnail;
	public string LevelScene;
	/// <summary>
	/// UpdateLevelData sets both fields, and LevelIsLocked is always the negation of
	/// LevelIsUnlocked.
	/// </summary>
	public bool LevelIsLocked;
	public bool LevelIsUnlocked;

	public bool CanSelectDifficulty;
	/// <summary>
	/// Holds the user's choice even on levels where CanSelectDifficulty is false. UpdateLevelData
	/// then uses index 0 without overwriting this field.
	/// </summary>
	public int SelectedDifficulty;
	public bool IsMultiplayerSelected;
	public bool IsComputerOpponentSelected;
	/// <summary>
	/// Set to the outgoing thumbnail just before UpdateLevelData replaces LevelThumbnail.
	/// </summary>
	public Texture PreviousLevelThumbnail;

	public event EventHandler SelectedLevelChanged;

	/// <summary>
	/// Preferences are saved before the event is raised, so listeners already see the stored
	/// values. The null check lets the method run when nobody has subscribed.
	/// </summary>
	protected void OnSelectedLevelChanged()
	{
		PlayerPrefs.SetInt(SelectedLevelPrefs, currentLevel);
		PlayerPrefs.SetInt(SelectedDifficultyPrefs, SelectedDifficulty);
		if (SelectedLevelChanged != null)
		{
			SelectedLevelChanged(this, new EventArgs());
		}
	}

	#endregion

	#region Service Star Panel

	/// <summary>
	/// Sprite names. UpdateLevelData resets all five to "None", then sets the first N to "Star
	/// Gold".
	/// </summary>
	public string ServiceStar1Texture = "Star Silver";
	public string ServiceStar2Texture = "Star Silver";
	public string ServiceStar3Texture = "Star Silver";
	public string ServiceStar4Texture = "Star Silver";
	public string ServiceStar5Texture = "Star Silver";

	#endregion
	
	#region Unlockables

	public GameObject UnlockableItemTemplatePrefab;
	public GameObject AchievementItemTemplatePrefab;
	public dfScrollPanel UnlockableItemsScrollPanel;
	public dfScrollPanel AchievementItemsScrollPanel;
	public string UnlockableSpendText;
	public GameObject UpgradesButtonGlowObject;

	private Player player;
	/// <summary>
	/// Assigned in Start, so code running before this object's Start cannot rely on it.
	/// </summary>
	public static MainMenuLogic Instance { get; private set; }

	#endregion

	#region Information Popup

	/// <summary>
	/// ShowInformationPopup replaces this on every call. Null means the popup button only closes
	/// the popup.
	/// </summary>
	private Action informationPopupButtonAction;

	public string InformationPopupText;
	public bool IsShowingInformationPopupPanel = false;

	#endregion

	#region Network

	/// <summary>
	/// Hosts a game for the currently selected LevelScene. The popup's button stops that game and
	/// closes the popup. The waiting flag is not cleared here.
	/// </summary>
	public void CreateNetworkGame()
	{
		IsWaitingForNetworkPeerToConnect = true;

		PlayHelper.Instance.CreateNetworkGame(LevelScene);

		ShowInformationPopup("Waiting for other player to join...", () =>
		{
			PlayHelper.Instance.StopNetworkGame();
			CloseInformationPopup();
		});
	}

	/// <summary>
	/// The popup is shown before connecting, and the connection handlers below replace its text
	/// with the result.
	/// </summary>
	public void JoinNetworkGame()
	{
		ShowInformationPopup("Connecting to network game...");
		PlayHelper.Instance.ConnectToServer();
	}

	/// <summary>
	/// Unity's legacy networking calls these message methods by name, so they must keep their names
	/// and signatures even though nothing in this class calls them.
	/// </summary>
	private void OnConnectedToServer()
	{
		ShowInformationPopup("Successfully connected to game!");
	}

	private void OnFailedToConnect(NetworkConnectionError error)
	{
		ShowInformationPopup("Failed to connect to network game.");
		PlayHelper.Instance.OnFailedToConnect(error);
	}

	/// <summary>
	/// Only a client that lost its connection gets a popup. Every case, server included, is still
	/// forwarded to PlayHelper.
	/// </summary>
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if (Network.isServer)
		{
			Debug.Log("Local server connection disconnected");
		}
		else
		{
			if (info == NetworkDisconnection.LostConnection)
			{
				Debug.Log("Lost connection to the server");
				ShowInformationPopup("Lost connection to the server");
			}
			else
			{
				Debug.Log("Successfully diconnected from the server");
			}
		}

		PlayHelper.Instance.OnDisconnectedFromServer(info);
	}

	#endregion

	#region Bluetooth Network

	private void OnBluetoothConnectionFailed(object sender, EventArgs e)
	{
		ShowInformationPopup("Failed to connect to Bluetooth device.");
	}

	#endregion

	#region In App Purchases

	/// <summary>
	/// The static _isBillingSupported outlives this object, so an instance created on a later scene
	/// load starts with the last known value.
	/// </summary>
	public bool IsBillingSupported;

	/// <summary>
	/// Static guard so SoomlaStore.Initialize runs once per application run, even when the menu
	/// scene is loaded again.
	/// </summary>
	private static bool _isStoreControllerInitialized = false;
	private static bool _isBillingSupported = false;

	/// <summary>
	/// Event subscriptions are added for every new instance and are removed again in OnDestroy,
	/// while store initialization happens only once.
	/// </summary>
	private void InitializeInAppPurchase()
	{
		IsBillingSupported = _isBillingSupported;

		//SOOMLA 
		Soomla.Store.StoreEvents.OnMarketPurchase += OnMarketPurchase;
		Soomla.Store.StoreEvents.OnMarketRefund += OnMarketRefund;
		Soomla.Store.StoreEvents.OnBillingSupported += OnBillingSupported;
		Soomla.Store.StoreEvents.OnBillingNotSupported += OnBillingNotSupported;
		Soomla.Store.StoreEvents.OnUnexpectedErrorInStore += OnUnexpectedErrorInStore;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;

		if (!_isStoreControllerInitialized)
		{
			Soomla.Store.SoomlaStore.Initialize(new StoreAssets());
			_isStoreControllerInitialized = true;
		}
	}

	private void UnsubscribeStoreEvents()
	{
		Soomla.Store.StoreEvents.OnMarketPurchase -= OnMarketPurchase;
		Soomla.Store.StoreEvents.OnMarketRefund -= OnMarketRefund;
		Soomla.Store.StoreEvents.OnBillingSupported -= OnBillingSupported;
		Soomla.Store.StoreEvents.OnBillingNotSupported -= OnBillingNotSupported;
		Soomla.Store.StoreEvents.OnUnexpectedErrorInStore -= OnUnexpectedErrorInStore;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
	}

	/// <summary>
	/// Maps the product id to the XP amount of the matching pack in StoreAssets. An unknown id adds
	/// nothing but still saves, refreshes the list and thanks the player. The unlocks list is
	/// rebuilt because the XP available to spend has changed.
	/// </summary>
	private void OnMarketPurchase(Soomla.Store.PurchasableVirtualItem purchasableVirtualItem, string arg2, Dictionary<string, string> arg3)
	{
		switch (purchasableVirtualItem.ItemId)
		{
			case StoreAssets.XP_25K_PRODUCT_ID:
				player.ExperiencePoints += 25000;
				break;
			case StoreAssets.XP_100K_PRODUCT_ID:
				player.ExperiencePoints += 100000;
				break;
		}
		player.Update();
		player.Save();

		// Refresh unlocks panel
		PopulateUnlockables();

		ShowInformationPopup("Thank you for buying " + purchasableVirtualItem.Description + "!\n\n"
			+ "Your purchase has now been added to your experience points.");
	}

	/// <summary>
	/// Mirrors OnMarketPurchase by subtracting the pack amount, but does not rebuild the unlocks
	/// list.
	/// </summary>
	private void OnMarketRefund(Soomla.Store.PurchasableVirtualItem purchasableVirtualItem)
	{
		switch (purchasableVirtualItem.ItemId)
		{
			case StoreAssets.XP_25K_PRODUCT_ID:
				player.ExperiencePoints -= 25000;
				break;
			case StoreAssets.XP_100K_PRODUCT_ID:
				player.ExperiencePoints -= 100000;
				break;
		}
		player.Update();
		player.Save();

		ShowInformationPopup("Your purchase of " + purchasableVirtualItem.Description + " has been refunded.");
	}

	/// <summary>
	/// Keeps the instance field and the static copy in step.
	/// </summary>
	private void OnBillingSupported()
	{
		IsBillingSupported = true;
		_isBillingSupported = IsBillingSupported;
	}

	private void OnBillingNotSupported()
	{
		IsBillingSupported = false;
		_isBillingSupported = IsBillingSupported;
	}

	private void OnUnexpectedErrorInStore(string s)
	{
	}

	private void OnMarketPurchaseCancelled(Soomla.Store.PurchasableVirtualItem purchasableVirtualItem)
	{
		ShowInformationPopup("Purchase has been canceled.");
	}

	/// <summary>
	/// Always buys the 100000 XP product. Any exception is printed and then rethrown.
	/// </summary>
	public void BuyExperiencePointsButtonClick()
	{
		try
		{
			Soomla.Store.StoreInventory.BuyItem(StoreAssets.XP_100K_PRODUCT_ID);
		}
		catch (Exception e)
		{
			print("Buy exception: " + e.Message);
			throw;
		}
	}

	#endregion

	/// <summary>
	/// Example: on a platform with 6 quality names, a saved index of 7 fails the range check and
	/// the current level is kept. A saved index of 2 is applied if it differs from the current
	/// level. When no value is saved, the default is the current level, so nothing changes.
	/// </summary>
	void Awake()
	{
		// Read up the list of available graphics qualities
		// The list can be readed, but can't be modified via scripting
		GraphicsQualities = QualitySettings.names;

		// Get selected graphics quality from player preferences
		int selectedGraphicsQuality = -1;

		// Get players last selected graphics quality value from PlayerPrefs
		// Set as current graphics if found
		selectedGraphicsQuality = PlayerPrefs.GetInt(SelectedGraphicsQualityPrefs, QualitySettings.GetQualityLevel());
		
		// Player have chosen a graphics quality earlier. Verify if these are still valid options
		// GraphicsQualities will vary between platforms.
		if (selectedGraphicsQuality >= 0 && selectedGraphicsQuality < QualitySettings.names.Length)
		{

			// Current graphics quality is same as that of player last selected.
			SelectedGraphicsQualityIndex = selectedGraphicsQuality;
			// The quality is set only when it differs, so an unchanged setting causes no switch.
			if (QualitySettings.GetQualityLevel() != SelectedGraphicsQualityIndex)
				QualitySettings.SetQualityLevel(SelectedGraphicsQualityIndex);

		}
		// Or current quality otherwise...
		else
		{
			SelectedGraphicsQualityIndex = QualitySettings.GetQualityLevel();
		}
	}

	// Use this for initialization
	void Start()
	{
		// The store is initialized first. The player is created before PopulateUnlockables and
		// UpdateLevelData, which both read it.
		InitializeInAppPurchase();

		Instance = this;

		IsLoading = false;

		player = gameObject.AddComponent<Player>();
		player.Initialize("Local");

		// Sound
		IsSoundOn = PlayerPrefs.GetInt(SoundPrefs, 1) == 0 ? false : true;
		// Pausing AudioListener silences all audio while sound is off.
		AudioListener.pause = !IsSoundOn;

		// Music
		IsMusicOn = PlayerPrefs.GetInt(MusicPrefs, 1) == 0 ? false : true;

		// Screen resolutions
		List<String> screenResolutionsList = new List<string>();
		foreach (Resolution resolution in Screen.resolutions)
		{
			screenResolutionsList.Add(resolution.width + " x " + resolution.height);
		}
		ScreenResolutions = screenResolutionsList.ToArray();

		// Always starts as false, whatever Screen.fullScreen is.
		IsFullScreen = false;

		// Levels
		if (Levels.Count > 0)
		{
			// Example: with 3 levels, a saved index of 5 becomes 0.
			currentLevel = PlayerPrefs.GetInt(SelectedLevelPrefs, 0);
			if (currentLevel >= Levels.Count)
			{
				currentLevel = 0;
			}

			SelectedDifficulty = PlayerPrefs.GetInt(SelectedDifficultyPrefs, 0);

			// This call also writes the level and difficulty preferences back.
			UpdateLevelData();
		}
		else
		{
			// With no levels, UpdateLevelData is skipped, so LevelScene and the stars keep their
			// defaults.
			LevelDescription = "No maps available!";
		}

		// The Bluetooth handler is removed before it is added, so it is never attached twice.
		PopulateUnlockables();

		// Unsubscribe just in case of a disaster
		PlayHelper.Instance.BluetoothConnectionFailed -= OnBluetoothConnectionFailed;

		// Subscribe so that we can update the UI
		PlayHelper.Instance.BluetoothConnectionFailed += OnBluetoothConnectionFailed;
	}

	/// <summary>
	/// The static store events and PlayHelper.Instance keep references to these handlers, so they
	/// are detached when this object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		UnsubscribeStoreEvents();
		PlayHelper.Instance.BluetoothConnectionFailed -= OnBluetoothConnectionFailed;
	}

	// Update is called once per frame
	void Update()
	{
		UpdateMouse();

		// IsLoading is cleared after the call, so each LoadLevel request triggers one load and one
		// MainLogic reset.
		if (IsLoading)
		{
			Application.LoadLevel(loadingLevel);

			if (MainLogic.Instance)
			{
				MainLogic.Instance.Reset();
			}
			IsLoading = false;
		}
	}

	/// <summary>
	/// Only releasing the left button clears the shared click flag.
	/// </summary>
	private void UpdateMouse()
	{
		bool isMouseClicked = Input.GetMouseButton(0);
		if (isMouseClicked == false)
		{
			ClickHasBeenHandled = false;
		}
	}

	/// <summary>
	/// Needs a non-empty Levels list, an in-range currentLevel and an initialized player. Example:
	/// SelectedDifficulty 3 on a level with CanSelectDifficulty false uses index 0, "Easy Computer
	/// AI". The computer-opponent flag becomes true, the stars come from the Easy best score, and 3
	/// is still the value saved.
	/// </summary>
	private void UpdateLevelData()
	{
		LevelDescription = Levels[currentLevel].Description;
		LevelThumbnail = Levels[currentLevel].Thumbnail;
		LevelScene = Levels[currentLevel].PlaySceneName;
		LevelIsUnlocked = player.HasUnlocked(Levels[currentLevel].UnlockableFeatureName);
		LevelIsLocked = !LevelIsUnlocked;

		CanSelectDifficulty = Levels[currentLevel].CanSelectDifficulty;
		
		// Resetting first makes a lower star count clear stars that an earlier level had set to
		// gold.
		ServiceStar1Texture = "None";
		ServiceStar2Texture = "None";
		ServiceStar3Texture = "None";
		ServiceStar4Texture = "None";
		ServiceStar5Texture = "None";

		// Prevent array index errors
		if (SelectedDifficulty >= Difficulties.Length)
		{
			// Only values that are too large are caught. Example: 4 or more becomes 0.
			SelectedDifficulty = 0;
		}

		// Read up the selected difficulty
		int selectedDifficulty = SelectedDifficulty;
		if (!CanSelectDifficulty)
		{
			selectedDifficulty = 0;
		}

		// Update what the UI should be showing
		IsMultiplayerSelected = (Difficulties[selectedDifficulty] == BluetoothMultiplayer);
		IsComputerOpponentSelected = (Difficulties[selectedDifficulty] == EasyComputerOpponent || Difficulties[selectedDifficulty] == MediumComputerOpponent || Difficulties[selectedDifficulty] == HardComputerOpponent);

		// Example: a best score worth 3 stars turns stars 1 to 3 gold and leaves stars 4 and 5 as
		// "None".
		int serviceStarCount = ScoreBoard.GetServiceStarCount(ScoreBoard.GetBestScore(LevelScene, Difficulties[selectedDifficulty]));

		if (serviceStarCount >= 1)
		{
			ServiceStar1Texture = "Star Gold";
		}
		if (serviceStarCount >= 2)
		{
			ServiceStar2Texture = "Star Gold";
		}
		if (serviceStarCount >= 3)
		{
			ServiceStar3Texture = "Star Gold";
		}
		if (serviceStarCount >= 4)
		{
			ServiceStar4Texture = "Star Gold";
		}
		if (serviceStarCount >= 5)
		{
			ServiceStar5Texture = "Star Gold";
		}

		OnSelectedLevelChanged();
	}
	
	/// <summary>
	/// Only records the request. Update performs the load.
	/// </summary>
	public void LoadLevel(string playScene)
	{
		loadingLevel = playScene;
		IsLoading = true;
	}

	public bool IsLoading { get; private set; }

	#region Button Events

	/// <summary>
	/// Starting the game waits until the panel's fade-out tween has finished.
	/// </summary>
	public void OnPanelFadeOutTweenCompleted(dfTweenPlayableBase sender)
	{
		UpgradesButtonGlowObject.SetActive(false);

		StartGame();
	}

	private void StartGame()
	{
		LoadLevel(LevelScene);
	}

	public void QuitOnClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Application.Quit();
	}

	/// <summary>
	/// Example: with 3 levels, index 2 wraps to 0.
	/// </summary>
	public void NextLevelOnClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		PreviousLevelThumbnail = LevelThumbnail;
		SwitchLevelSound.Play();
		currentLevel = (currentLevel + 1) % Levels.Count;
		UpdateLevelData();
	}

	/// <summary>
	/// Index 0 wraps to the last level.
	/// </summary>
	public void PreviousLevelOnClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		PreviousLevelThumbnail = LevelThumbnail;
		SwitchLevelSound.Play();
		currentLevel = currentLevel - 1;
		if (currentLevel < 0)
		{
			currentLevel = Levels.Count - 1;
		}
		UpdateLevelData();
	}

	public void OnSelectedDifficutlyIndexChanged(dfControl control, int value)
	{
		SelectedDifficulty = value;
		UpdateLevelData();
	}

	/// <summary>
	/// Assumes at most one of the three panels is open. A toggle calls another toggle only for a
	/// panel that is open, so the mutual calls stop after one step.
	/// </summary>
	public void ToggleShowSettings()
	{
		if (IsShowingUnlocksPanel)
		{
			ToggleShowUnlocks();
		}

		if (IsShowingAchievementsPanel)
		{
			ToggleShowAchievements();
		}

		IsShowingSettingsPanel = !IsShowingSettingsPanel;
		IsShowingStartGamePanel = !IsShowingSettingsPanel;
	}

	/// <summary>
	/// The saved value is written immediately, and pausing the AudioListener mutes sound at once.
	/// </summary>
	public void OnSoundCheckChanged(dfControl control, bool value)
	{
		IsSoundOn = value;

		// Save settings
		PlayerPrefs.SetInt(SoundPrefs, IsSoundOn ? 1 : 0);

		AudioListener.pause = !IsSoundOn;
	}

	public void OnMusicCheckChanged(dfControl control, bool value)
	{
		IsMusicOn = value;

		PlayerPrefs.SetInt(MusicPrefs, IsMusicOn ? 1 : 0);
	}

	/// <summary>
	/// Keeps the current full-screen state. The resolution is not saved to PlayerPrefs.
	/// </summary>
	public void OnScreenResolutionIndexChanged(dfControl control, int value)
	{
		Screen.SetResolution(Screen.resolutions[value].width, Screen.resolutions[value].height, Screen.fullScreen);
	}

	/// <summary>
	/// Passes true to apply expensive changes at once, and saves the chosen index as the new
	/// preferred quality.
	/// </summary>
	public void OnGraphicsQualityIndexChanged(dfControl control, int value)
	{
		QualitySettings.SetQualityLevel(value, true);
		PlayerPrefs.SetInt(SelectedGraphicsQualityPrefs, value);
		
		// Need to save the file on web, because otherwise settings are lost on refresh.
		PlayerPrefs.Save(); 
	}



	/// <summary>
	/// Rebuilds the scroll panel with one item for each feature the player has not unlocked. Labels
	/// are filled by matching their GameObject names. Spendable XP is ExperiencePoints minus
	/// SpentExperiencePoints, and the tab glow shows when any item can be bought.
	/// </summary>
	private void PopulateUnlockables()
	{
		bool hasNewUnlockables = false;

		// Destroy prefab items
		foreach (Transform child in UnlockableItemsScrollPanel.transform)
		{
			// Unity's Destroy is deferred until the end of the frame, so the old children still
			// exist while the new items are added.
			Destroy(child.gameObject);
		}

		// Re-populate
		foreach (Unlockables.UnlockableFeature unlockableFeature in Unlockables.UnlockableFeatures)
		{
			// Check if player already has this unlocked
			if (player.HasUnlocked(unlockableFeature.FeatureName))
			{
				continue;
			}

			// Create gameobject
			dfControl itemControl = UnlockableItemsScrollPanel.AddPrefab(UnlockableItemTemplatePrefab);

			dfLabel[] childLabels = itemControl.GetComponentsInChildren<dfLabel>();

			// Set content
			foreach (dfLabel label in childLabels)
			{
				switch (label.name)
				{
					case "Title":
						label.Text = unlockableFeature.Title;
						break;
					case "XP cost":
						label.Text = "XP cost: " + unlockableFeature.Cost;
						break;
					case "Requirements":
						label.Text = "Requires level " + unlockableFeature.LevelRequirement;
						break;
					case "Description":
						label.Text = unlockableFeature.Description;
						break;
				}

			}

			dfSprite iconSprite = itemControl.GetComponentInChildren<dfSprite>();
			if (iconSprite != null)
			{
				iconSprite.SpriteName = unlockableFeature.Icon;
			}

			// Might not be available for purchase yet (no sense showing functional buy button?)
			dfButton button = itemControl.GetComponentInChildren<dfButton>();
			if (button != null)
			{
				// Example: 1000 XP with 400 spent leaves 600, so a feature costing 500 is enabled
				// if the player's level meets the requirement.
				button.IsEnabled = unlockableFeature.Cost <= player.ExperiencePoints - player.SpentExperiencePoints && unlockableFeature.LevelRequirement <= player.Level;

				if (!button.IsEnabled)
				{
					button.Text = "Unavailable";
				}
				else
				{
					// The feature object travels in Tag and is cast back in
					// UnlockFeatureButtonOnClick.
					button.Tag = unlockableFeature;
					button.Click += UnlockFeatureButtonOnClick;
					hasNewUnlockables = true;
				}
			}
		}

		// Update player XP spend text
		UnlockableSpendText = "You are level " + player.Level + " and have " + (player.ExperiencePoints - player.SpentExperiencePoints) + " experience points to spend.";

		// Update tab button's glowing pulse
		if(UpgradesButtonGlowObject != null)
		{
			UpgradesButtonGlowObject.SetActive(hasNewUnlockables);
		}
	}

	/// <summary>
	/// Rebuilt each time the achievements panel changes visibility.
	/// </summary>
	private void PopulateAchievements()
	{
		// Destroy prefab items
		foreach (Transform child in AchievementItemsScrollPanel.transform)
		{
			Destroy(child.gameObject);
		}

		// Re-populate
		foreach (Achievement achievement in AchievementLibrary.Instance.Achievements)
		{
			// Create gameobject
			dfControl itemControl = AchievementItemsScrollPanel.AddPrefab(AchievementItemTemplatePrefab);

			dfLabel[] childLabels = itemControl.GetComponentsInChildren<dfLabel>();

			// Set content
			foreach (dfLabel label in childLabels)
			{
				if (label.name == "Title")
				{
					label.Text = achievement.Title;
				}
				else if (label.name == "Reward")
				{
					label.Text = achievement.RewardXp + " XP";
				}
				else if (label.name == "Description")
				{
					label.Text = achievement.Description;
				}
				else if (label.name == "Progress Text")
				{
					// Show progress as text
					label.Text = achievement.Counter + " / " + achievement.CounterGoal;
				}
			}

			// Set transparency
			dfPanel panel = itemControl.GetComponent<dfPanel>();
			if (panel != null)
			{
				// Example: counter 5 of goal 10 gives 0.3 + 0.7 × 0.5 = 0.65. A completed
				// achievement gets 1, and a counter of 0 gets 0.3.
				panel.Opacity = achievement.IsCompleted() ? 1f : (achievement.Counter > 0 ? 0.3f + (0.7f * ((float)achievement.Counter / (float)achievement.CounterGoal)) : 0.3f);
			}

			// Set progress bar value
			dfProgressBar progressBar = itemControl.GetComponentInChildren<dfProgressBar>();
			if (progressBar)
			{
				// If goal is trivial, don't show progress bar but change panel height instead
				if (achievement.CounterGoal <= 1)
				{
					progressBar.enabled = false;
					// Goals of 1 or less hide the bar and shrink the item by 28 units.
					itemControl.Height -= 28f;
				}
				else
				{
					progressBar.Value = (float)achievement.Counter / (float)achievement.CounterGoal;
				}
			}

			// Set sprite for incomplete achievements
			dfSprite icon = itemControl.GetComponentInChildren<dfSprite>();
			if (icon != null && !achievement.IsCompleted())
			{
				// Completed achievements keep the prefab's sprite.
				icon.SpriteName = "MedalAwardSilver";
			}
		}
	}

	/// <summary>
	/// The list is rebuilt because the clicked item and its button are no longer valid. The level
	/// data is refreshed because the unlock may change LevelIsLocked for the shown level.
	/// </summary>
	private void UnlockFeatureButtonOnClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Unlockables.UnlockableFeature unlockableFeature = (Unlockables.UnlockableFeature)control.Tag;
		player.Unlock(unlockableFeature.FeatureName, unlockableFeature.Cost);

		// Play "unlock" sound effect
		UnlockSound.Play();
		
		// Refresh unlockables
		PopulateUnlockables();

		// Refresh level data
		UpdateLevelData();
	}

	#endregion

	#region Information Popup

	public void ToggleInformationPopup()
	{
		IsShowingInformationPopupPanel = !IsShowingInformationPopupPanel;
	}

	public void CloseInformationPopup()
	{
		IsShowingInformationPopupPanel = false;
	}

	public void OnInformationPopupButtonClick()
	{
		if (informationPopupButtonAction != null)
		{
			informationPopupButtonAction();
		}
		else
		{
			CloseInformationPopup();
		}
	}

	/// <summary>
	/// A call without an action clears the previous one. Example: after CreateNetworkGame, a later
	/// message's button only closes the popup and no longer stops the game.
	/// </summary>
	public void ShowInformationPopup(string text, Action buttonAction = null)
	{
		IsShowingInformationPopupPanel = true;
		InformationPopupText = text;
		informationPopupButtonAction = buttonAction;
	}

	public bool IsWaitingForNetworkPeerToConnect;

	/// <summary>
	/// Centers the popup on screen. The visibility value is not used.
	/// </summary>
	public void InformationPopupPanelVisibilityChange(dfControl control, bool value)
	{
		Vector2 screenSize = control.GetManager().GetScreenSize();
		control.RelativePosition = new Vector3((screenSize.x - control.Width) / 2f, (screenSize.y - control.Height) / 2f);
	}

	#endregion

	public void UnlocksPanelVisibilityChange(dfControl control, bool value)
	{
		PopulateUnlockables();

		// Always maximize height for this panel
		Vector2 screenSize = control.GetManager().GetScreenSize();
		// Example: a screen 1080 units tall gives a height of 972 and a top of 54, which centers
		// the panel vertically.
		control.Height = screenSize.y * 0.9f;
		control.RelativePosition = new Vector3((screenSize.x - control.Width) / 2f, screenSize.y * 0.05f);
	}

	public void AchievementsPanelVisibilityChange(dfControl control, bool value)
	{
		PopulateAchievements();

		// Always maximize height for this panel
		Vector2 screenSize = control.GetManager().GetScreenSize();
		control.Height = screenSize.y * 0.9f;
		control.RelativePosition = new Vector3((screenSize.x - control.Width) / 2f, screenSize.y * 0.05f);
	}

	/// <summary>
	/// Closes any other open panel first, so the unlocks panel is never flagged alongside another
	/// panel.
	/// </summary>
	public void ToggleShowUnlocks()
	{
		if (IsShowingAchievementsPanel)
		{
			ToggleShowAchievements();
		}

		if (IsShowingSettingsPanel)
		{
			ToggleShowSettings();
		}

		IsShowingUnlocksPanel = !IsShowingUnlocksPanel;
	}

	public void ToggleShowAchievements()
	{
		if (IsShowingUnlocksPanel)
		{
			ToggleShowUnlocks();
		}

		if (IsShowingSettingsPanel)
		{
			ToggleShowSettings();
		}

		IsShowingAchievementsPanel = !IsShowingAchievementsPanel;
	}
}
