/*
 * Runs a scripted tutorial as a numbered sequence of steps. GoToStep applies the current
 * tutorialStep by setting the help and button texts and choosing a per-frame handler, which Update
 * then calls every frame. A step advances when the continue handler fires or when its handler sees
 * that the player has done what was asked and increments tutorialStep itself. Start also creates a
 * red computer opponent and registers it with MainLogic, and later steps place that opponent's
 * portals on its construction sites.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Units;

public class TutorialScript : MonoBehaviour 
{
	#region constants

	/// <summary>
	/// The continue button text.
	/// </summary>
	const string ContinueButtonText = "Continue";

	/// <summary>
	/// The skip button text.
	/// </summary>
	const string SkipButtonText = "Skip";

	#endregion

	/// <summary>
	/// The scene camera.
	/// </summary>
	public Camera SceneCamera;
	public Camera InitialCamera;
	public Camera PlayerFortCamera;
	public Camera EnemyFortCamera;
	public Camera ConstructionSiteCamera;

	/// <summary>
	/// A spawn building portal for the AI to build.
	/// </summary>
	public GameObject SpawnBuildingBluePrefab;
	public List<GameObject> SpawnBuildingRedPrefabs;

	/// <summary>
	/// The help text.
	/// </summary>
	public string HelpText = string.Empty;

	/// <summary>
	/// The text of the button.
	/// </summary>
	public string ButtonText = string.Empty;

	/// <summary>
	/// Gets or sets a value indicating whether this instance is showing help texts.
	/// </summary>
	/// <value><c>true</c> if this instance is showing help texts; otherwise, <c>false</c>.</value>
	public bool IsShowingHelpTexts = true;

	/// <summary>
	/// The state of the tutorial.
	/// </summary>
	int tutorialStep;

	/// <summary>
	/// Per-frame handler for the current step; null means the step only waits for the button. A
	/// step that does not set it keeps the previous handler, so steps 10 and 11 keep running
	/// HandleFinalBattle from step 9.
	/// </summary>
	StepFunction currentStepFunction;

	/// <summary>
	/// Set once the expected input has been seen and never cleared, so it is already true in the
	/// zoom step if it was set during the movement step.
	/// </summary>
	bool hasClicked;
	Vector3 initialCameraPosition;
	bool hasFinishedStep;
	float initialCameraFov;
	/// <summary>
	/// The camera whose pose MoveCameraToTarget eases SceneCamera toward; it must be set before any
	/// step that calls that method.
	/// </summary>
	Camera targetCamera;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// Setup the tutorial computer AI player
		Player player = this.gameObject.AddComponent<Player>();
		player.Initialize("TutorialAI");
		player.Team = "Red";
		player.Level = 1;
		MainLogic.Instance.TeamPlayers.Add(player.Team, player);

		// Initialize this instance
		this.tutorialStep = 0;
		// Step 0 uses neither the field of view nor the camera position, so capturing them after
		// GoToStep still gives the movement and zoom steps their reference values.
		this.GoToStep();
		this.initialCameraFov = this.SceneCamera.fieldOfView;
		this.initialCameraPosition = this.SceneCamera.transform.position;
		this.IsShowingHelpTexts = true;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		if (this.currentStepFunction != null)
		{
			this.currentStepFunction();
		}
	}

	/// <summary>
	/// The continue button on click event.
	/// </summary>
	/// <param name="control">Control.</param>
	/// <param name="mouseEvent">Mouse event.</param>
	public void ContinueButtonOnClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Past step 11 no case matches, so only hasFinishedStep is reset and HandleFinalBattle
		// keeps running.
		this.tutorialStep++;
		this.GoToStep();
	}

	/// <summary>
	/// Goes to step.
	/// </summary>
	void GoToStep()
	{
		this.hasFinishedStep = false;

		switch (this.tutorialStep)
		{
			case 0:
				this.HelpText = "Welcome to Tug of Magic!\n\nIn this tutorial you will learn how to play this game.";
				this.ButtonText = ContinueButtonText;
				MainLogic.Instance.IsBuildingEnabled = false;
				break;
			case 1:
				this.HelpText = "First you need to learn how to navigate.\n\nYou can move around on the playfield by simply pointing and dragging somewhere on the ground.\n\nNow try pointing and dragging on the pathway in front of the tower building.";
				this.ButtonText = SkipButtonText;
				this.currentStepFunction = this.HandleMapMovementStep;
				break;
			case 2:
				this.HelpText = "Nice, you seem to know how to get around!\n\nYou can also zoom in and out by pinching with two fingers on your screen.Try that now.";
				this.ButtonText = SkipButtonText;
				this.currentStepFunction = this.HandleMapZoomStep;
				break;
			case 3:
				this.HelpText = "Congratulations, you are now ready to learn the basic game play.";
				this.ButtonText = ContinueButtonText;
				this.currentStepFunction = null;
				break;
			case 4:
				this.HelpText = "On the center of the screen you see a big tower.\n\nThis is your home tower that you need to protect. If the tower is destroyed, it's game over and you have lost.";
				this.ButtonText = ContinueButtonText;
				this.currentStepFunction = this.MoveCameraToTarget;
				this.targetCamera = this.PlayerFortCamera;
				break;
			case 5:
				this.HelpText = "On the right side of the playfield you have your opponent's tower.\n\nThe goal of the game is to destroy this tower.\n\nYou need to summon an army that is stronger than your opponent's to do that.";
				this.ButtonText = ContinueButtonText;
				this.currentStepFunction = this.MoveCameraToTarget;
				this.targetCamera = this.EnemyFortCamera;
				break;
			case 6:
				this.HelpText = "Your army is summoned regularly from portals that you build.\n\nPortals can be built on top of these totems.";
				this.ButtonText = ContinueButtonText;
				this.currentStepFunction = this.MoveCameraToTarget;
				this.targetCamera = this.ConstructionSiteCamera;
				break;
			case 7:
				this.HelpText = "Now select the totem and then select the type of unit you would like to summon.\n\nDifferent units do different amount of damage against the opponent's units. The goal is to summon the right counter measure at all times.";
				this.ButtonText = SkipButtonText;
				this.currentStepFunction = this.HandleBuildPortalStep;
				MainLogic.Instance.IsBuildingEnabled = true;
				break;
			case 8:
				this.HelpText = "Congratulations, your first portal is built.\n\nIf you select the portal you will see a timer showing when the next unit is arriving through the portal.\n\nA unit will soon arrive.\n\n";
				this.ButtonText = SkipButtonText;
				this.targetCamera = this.InitialCamera;
				this.currentStepFunction = this.HandleWaitForFirstUnitStep;
				// The opponent's first portal always uses the first red prefab.
				this.BuildComputerPortal(this.SpawnBuildingRedPrefabs[0]);
				break;
			case 9:
				int count = 0;
				// Counts the player's units that are not portals; more than one selects the text
				// that says a unit is already on its way.
				UnitScript[] allUnits = GameObject.FindObjectsOfType<UnitScript>();
				foreach (UnitScript u in allUnits)
				{
					if (u.GetComponent<DestroyableObjectScript>().Team == MainLogic.Instance.Player.Team && u.GetComponent<SpawnBuildingScript>() == null)
					{
						count++;
					}
				}

				if (count > 1)
				{
					this.HelpText = "Your first unit is now on its way!\n\nBut be careful, the opponent has also built a portal.\n\nThe fight is on!";
				}
				else
				{
					this.HelpText = "Be careful, the opponent has also built a portal.\n\nThe fight is on!";
				}

				this.ButtonText = ContinueButtonText;
				this.currentStepFunction = this.HandleFinalBattle;

				// Snaps the scene camera to the starting view instead of easing, because the
				// handler for this step does not move the camera.
				this.SceneCamera.transform.position = this.InitialCamera.transform.position;
				this.SceneCamera.transform.rotation = this.InitialCamera.transform.rotation;
				break;
			case 10:
				this.HelpText = "This tutorial is now finished.\n\nYou get back to the main menu with the back button on your device.\n\nNow see if you can beat the opponent.\n\nGood luck!";
				this.ButtonText = ContinueButtonText;
				// Called once here so the opponent gets a matching portal at once; Update keeps
				// calling it on later frames.
				this.HandleFinalBattle();
				break;
			case 11:
				this.HandleFinalBattle();
				this.HideTutorialHelpTexts();
				break;
		}
	}

	/// <summary>
	/// Handles the map movement step of the tutorial.
	/// </summary>
	void HandleMapMovementStep()
	{
		// The step counts as done once the camera is more than 2 units from where it was at Start.
		if ((this.SceneCamera.transform.position - this.initialCameraPosition).magnitude > 2)
		{
			this.hasFinishedStep = true;
		}

		bool click = Input.GetMouseButton(0);
		if (click)
		{
			this.hasClicked = true;
		}

		// Advances only after the mouse button is released, so the drag that moved the camera ends
		// before the next step begins.
		if (this.hasClicked && !click && hasFinishedStep)
		{
			this.tutorialStep++;
			this.GoToStep();
		}
	}

	/// <summary>
	/// Handles the map zoom step of the tutorial.
	/// </summary>
	void HandleMapZoomStep()
	{
		// Done once the field of view differs from its starting value by more than 1 degree.
		if (Mathf.Abs(this.SceneCamera.fieldOfView - this.initialCameraFov) > 1)
		{
			this.hasFinishedStep = true;
		}

		bool twoFingers = false;
		if (Input.touchCount == 2)
		{
			this.hasClicked = true;
			twoFingers = true;
		}

		// Waits until two fingers are no longer down, so the pinch ends before the step changes.
		if (this.hasClicked && !twoFingers && this.hasFinishedStep)
		{
			this.tutorialStep++;
			this.GoToStep();
		}
	}

	/// <summary>
	/// Handles the build portal step of the tutorial.
	/// </summary>
	void HandleBuildPortalStep()
	{
		this.MoveCameraToTarget();

		// Any portal in the scene completes the step, whichever team owns it.
		SpawnBuildingScript building = FindObjectOfType<SpawnBuildingScript>();
		if (building != null)
		{
			this.tutorialStep++;
			this.GoToStep();
		}
	}

	/// <summary>
	/// Handles the wait for first unit step of the tutorial.
	/// </summary>
	void HandleWaitForFirstUnitStep()
	{
		this.MoveCameraToTarget();

		SpawnBuildingScript[] buildings = FindObjectsOfType<SpawnBuildingScript>();
		// Fewer than two portals, as after skipping step 7, makes the tutorial build the blue
		// portal on the player's first construction site.
		if (buildings == null || buildings.Length < 2)
		{
			ConstructionSiteScript[] sites = FindObjectsOfType<ConstructionSiteScript>();
			foreach (ConstructionSiteScript s in sites)
			{
				if (s.Team == MainLogic.Instance.Player.Team)
				{
					MainLogic.Instance.Player.Build(this.SpawnBuildingBluePrefab, s.gameObject);
					break;
				}
			}
		}

		int count = 0;
		UnitScript[] allUnits = GameObject.FindObjectsOfType<UnitScript>();
		foreach (UnitScript u in allUnits)
		{
			if (u.GetComponent<DestroyableObjectScript>().Team == MainLogic.Instance.Player.Team && u.GetComponent<SpawnBuildingScript>() == null)
			{
				count++;
			}
		}

		// More than one non-portal unit on the player's team ends the wait.
		if (count > 1)
		{
			this.tutorialStep++;
			this.GoToStep();
		}
	}

	/// <summary>
	/// Handles the final battle step of the tutorial.
	/// </summary>
	void HandleFinalBattle()
	{
		// Every portal not on the player's team is counted as the opponent's.
		int players = 0, ai = 0;
		SpawnBuildingScript[] buildings = FindObjectsOfType<SpawnBuildingScript>();
		foreach (SpawnBuildingScript b in buildings)
		{
			if (b.GetComponent<DestroyableObjectScript>().Team == MainLogic.Instance.Player.Team)
			{
				players++;
			}
			else
			{
				ai++;
			}
		}

		// While the player has more portals, the opponent gets one more, and its current count
		// picks the prefab. For example, 2 player portals against 1 opponent portal uses
		// SpawnBuildingRedPrefabs[1], so the list needs an entry at each such index.
		if (players > ai)
		{
			this.BuildComputerPortal(this.SpawnBuildingRedPrefabs[ai]);
		}
	}

	/// <summary>
	/// Builds the computer portal.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	void BuildComputerPortal(GameObject prefab)
	{
		ConstructionSiteScript[] sites = FindObjectsOfType<ConstructionSiteScript>();
		foreach (ConstructionSiteScript s in sites)
		{
			// Uses the first site not owned by the player: the prefab takes the site's position
			// and rotation and the site is destroyed. If no such site exists, nothing is built.
			if (s.Team != MainLogic.Instance.Player.Team)
			{
				Instantiate(prefab, s.transform.position, s.transform.rotation);

				GameObject.Destroy(s.gameObject);
				break;
			}
		}
	}

	/// <summary>
	/// Hides the tutorial help texts.
	/// </summary>
	void HideTutorialHelpTexts()
	{
		this.IsShowingHelpTexts = false;
	}

	/// <summary>
	/// Moves the camera to target.
	/// </summary>
	void MoveCameraToTarget()
	{
		// Using Time.deltaTime as the interpolation amount covers that fraction of the remaining
		// distance each frame, about a sixtieth at 60 frames per second, so the camera slows as it
		// nears the target.
		this.SceneCamera.transform.position = Vector3.Lerp(this.SceneCamera.transform.position, this.targetCamera.transform.position, 1*Time.deltaTime);
		this.SceneCamera.transform.rotation = Quaternion.Slerp(this.SceneCamera.transform.rotation, this.targetCamera.transform.rotation, 1*Time.deltaTime);
	}

	delegate void StepFunction();
}
