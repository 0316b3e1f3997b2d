using UnityEngine;
using Assets.Scripts.Units;
using Assets.Scripts;
using Assets.Scripts.Achievements;

public class SpawnBuildingScript : UnitScript
{
	/// <summary>
	/// The object that will be spawned from this portal.
	/// </summary>
	public GameObject SpawnObject;
	public float SpawnDelay = 20;
	public int BuildCost = 25;
	public int[] UpgradeCost = new int[0];

	public override string UnlockableFeatureName
	{
		get
		{
			return this.SpawnObject.GetComponent<UnitScript>().UnlockableFeatureName;
		}
	}

	/// <summary>
	/// Gets the time until spawn.
	/// </summary>
	/// <value>The time until spawn.</value>
	public float TimeUntilSpawn
	{
		get;
		private set;
	}

	NavigationCache navigationCache = new NavigationCache();
	Vector3? enemyFortressPosition = null;

	void Start()
	{
		// The first unit arrives after a third of the delay. With the default 20, that is about
		// 6.7 seconds after Start.
		this.TimeUntilSpawn = this.SpawnDelay/3;
		this.CanBeUpgraded = this.EvaluateCanBeUpgraded();
	}

    // Update is called once per frame
	void Update()
	{
        if (MainLogic.IsGameOver)
        {
            return;
        }

		// In network play, only the owner of this portal counts down and spawns.
		if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine)
		{
			return;
		}

		// The timer keeps falling while SpawnObject is null. Once one is assigned, the spawn
		// happens on the next frame.
		this.TimeUntilSpawn -= Time.deltaTime;
		if (this.TimeUntilSpawn <= 0 && this.SpawnObject != null)
		{
			// Instantiate a new game object
			GameObject newGameObject = PlayHelper.Instance.UnifiedInstantiate(null, this.SpawnObject, transform.position, Quaternion.LookRotation(transform.right));
			if (newGameObject != null)
			{
				// Set the soldier level to the same as this portal's level
				UnitScript unitScript = newGameObject.GetComponent<UnitScript>();
				if (unitScript != null)
				{
					unitScript.Level = this.Level;
				}

				NavAgentScript navAgent = newGameObject.GetComponent<NavAgentScript>(); 
				if(navAgent!=null)
				{
					navAgent.NavigationCache = navigationCache;
					
					// The path to the enemy tower is calculated once, using the first spawned
					// unit's agent. It is then shared with every later unit through
					// navigationCache. If no tower is found, the lookup is tried again at the next
					// spawn.
					if(enemyFortressPosition == null)
					{
						GameObject fortress = NavAgentBase.FindFortress(this.GetComponent<DestroyableObjectScript>().Team == "Blue" ? "Red" : "Blue");
						
						if(fortress!=null)
						{
							enemyFortressPosition = fortress.transform.position;
							NavMeshPath path = new NavMeshPath();
							NavMeshAgent agent = navAgent.GetComponent<NavMeshAgent>();
							if(agent!=null)
							{
								agent.CalculatePath(this.enemyFortressPosition.Value, path);
								navigationCache.Insert(this.enemyFortressPosition.Value, path);
							}
						}
					}
				}
			}

			// Adding the delay instead of resetting keeps this frame's overshoot. For example,
			// -0.02 becomes 19.98, so spawns stay SpawnDelay apart on average.
			this.TimeUntilSpawn += this.SpawnDelay;
		}
	}

	/// <summary>
	/// Upgrades go only from Levels 0, 1 or 2, and only if the spawned unit allows the next level.
	/// </summary>
	private bool EvaluateCanBeUpgraded()
	{
		if (this.SpawnObject != null)
		{
			UnitScript unitScript = this.SpawnObject.GetComponent<UnitScript>();
			if (unitScript != null)
			{
				// Evaluate Level 0
				if (this.Level == 0 && unitScript.CanBeUpgradedToLevel1)
				{
					return true;
				}
				// Evaluate Level 1
				if (this.Level == 1 && unitScript.CanBeUpgradedToLevel2)
				{
					return true;
				}
				// Evaluate Level 2
				if (this.Level == 2 && unitScript.CanBeUpgradedToLevel3)
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool Upgrade(Player player)
	{
		if (CanBeUpgraded)
		{
			// Check the cost
			if (this.UpgradeCost.Length > this.Level)
			{
				if (player.Money < this.UpgradeCost[this.Level])
				{
					return false;
				}

				player.Money -= this.UpgradeCost[this.Level];
			}

			// Upgrade this barrack
			this.Level++;

			// Achievement Accountant
			if (player.Team == MainLogic.Instance.Player.Team)
			{
				AchievementAccountant.OnBuildingUpgraded(this);
			}

			// Evaluate if this barrack can still be upgraded
			this.CanBeUpgraded = this.EvaluateCanBeUpgraded();
			
			return true;
		}

		return false;
	}
}
