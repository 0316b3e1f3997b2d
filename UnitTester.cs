/*
 * Measures how unit types fare against each other by cycling through every pairing of a red and a
 * blue unit prefab. For each pair, Update spawns ten of each facing one another and lets them
 * fight until one side is down or 180 seconds pass. It then counts the survivors, adds the result
 * to that pair's Statistics entry, destroys the spawned units and rewrites a tab-separated results
 * file. batchState moves through Spawn, Fight and Evaluate in separate if blocks, so more than one
 * state can run in the same frame.
 */
using System.Linq;
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Achievements;

public class UnitTester : MonoBehaviour 
{
	/// <summary>
	/// Holds one accumulated result per red/blue pair; Unit1 and the fields ending in 1 are the red
	/// side, and Unit2 and those ending in 2 are the blue side.
	/// </summary>
	[Serializable]
	public class Statistics
	{
		public GameObject Unit1;
		public GameObject Unit2;
		public int SpawnedUnit1;
		public int SpawnedUnit2;
		public int KilledUnit1;
		public int KilledUnit2;

		public int SpawnedUnit1Cost;
		public int SpawnedUnit2Cost;

		public GameObject Winner;
		public float Factor;
		public float CostWeightedFactor;
	}

	private int redUnitIndex = 0;
	private int blueUnitIndex = 0;

	public List<GameObject> RedUnits = new List<GameObject>();
	public List<GameObject> BlueUnits = new List<GameObject>();
	/// <summary>
	/// Indexed by both redUnitIndex and blueUnitIndex to read portal build costs, so its order must
	/// line up with both unit lists.
	/// </summary>
	public List<GameObject> UnitPortals = new List<GameObject>();

	public float batchTime;
	private List<GameObject> spawnedUnits = new List<GameObject>();
	private float maxBatchTime = 180;

	private enum BatchState
	{
		Spawn,
		Fight,
		Evaluate,
		Finished
	};

	private BatchState batchState;

	private int spawnCount;

	public List<Statistics> StatisticData = new List<Statistics>();


	void Start()
	{
		this.batchState = BatchState.Spawn;
	}

	void Update()
	{
		if(this.batchState == BatchState.Spawn)
		{
			batchTime = 0;
			spawnCount = 0;

			// The inner loop runs once, so each team gets 10 units in a single row and spawnCount
			// ends at 10.
			for(int x=0; x<10; x++)
			for(int z=0; z<1; z++)
			{
				this.BuildUnit(this.RedUnits[redUnitIndex], x, z);
				this.BuildUnit(this.BlueUnits[blueUnitIndex], x, z);

				spawnCount++;
			}

			this.batchState = BatchState.Fight;
		}

		if(this.batchState == BatchState.Fight)
		{
			batchTime += Time.deltaTime;

			// On timeout batchTime stays above 10, so the Evaluate block below scores the batch in
			// this same frame without the extra wait.
			if(this.batchTime > this.maxBatchTime)
			{
				this.batchState = BatchState.Evaluate;
			}

			int count1 = 0, count2 = 0;
			foreach(DestroyableObjectScript d in  DestroyableObjectScript.AliveDestroyableObjects)
			{
				if(!d.IsDead)
				{
					if(d.Team == "Red")
					{
						count1++;
					}
					
					if(d.Team == "Blue")
					{
						count2++;
					}
				}
			}
			// One living object is subtracted from each team, so a team counts as beaten once at
			// most one of its objects is alive.
			count1--;
			count2--;

			if(count1 <= 0 || count2 <= 0)
			{
				this.batchState = BatchState.Evaluate;
				// Restarting the clock gives the survivors about 10 more seconds before the count
				// is taken.
				batchTime = 0;
			}
		}

		if(this.batchState == BatchState.Evaluate && this.batchTime <= 10)
		{
			batchTime += Time.deltaTime;
		}
		else if(this.batchState == BatchState.Evaluate)
		{
			batchTime += Time.deltaTime;

			int count1 = 0, count2 = 0;
			foreach(DestroyableObjectScript d in  DestroyableObjectScript.AliveDestroyableObjects)
			{
				if(!d.IsDead)
				{
					if(d.Team == "Red")
					{
						count1++;
					}
					
					if(d.Team == "Blue")
					{
						count2++;
					}
				}
			}
			count1--;
			count2--;
			print(this.RedUnits[redUnitIndex] + "\t" + count1 + "\t" + this.BlueUnits[blueUnitIndex] + "\t" + count2);

			Statistics stat = this.FindOrCreateStatistics(this.RedUnits[redUnitIndex], this.BlueUnits[blueUnitIndex]);

			stat.SpawnedUnit1 += spawnCount;
			stat.SpawnedUnit2 += spawnCount;
			stat.SpawnedUnit1Cost += UnitPortals[redUnitIndex].GetComponent<SpawnBuildingScript>().BuildCost * this.spawnCount;
			stat.SpawnedUnit2Cost += UnitPortals[blueUnitIndex].GetComponent<SpawnBuildingScript>().BuildCost * this.spawnCount;

			// Losses are units spawned minus survivors; for example, 10 spawned with 3 left adds
			// 7.
			stat.KilledUnit1 += spawnCount - count1;
			stat.KilledUnit2 += spawnCount - count2;
			// The side that lost fewer units wins, and a tie goes to the red unit.
			stat.Winner = stat.KilledUnit1 > stat.KilledUnit2 ? stat.Unit2 : stat.Unit1;
			stat.Factor = (float)stat.KilledUnit2 / (float)stat.KilledUnit1;
			// Example: red losses 4, blue losses 8, red cost 250 and blue cost 500 give Factor 2
			// and CostWeightedFactor 2 × 500/250 = 4.
			stat.CostWeightedFactor = (float)stat.KilledUnit2 / (float)stat.KilledUnit1 * ((float)stat.SpawnedUnit2Cost / (float)stat.SpawnedUnit1Cost);

			foreach(GameObject o in spawnedUnits)
			{
				Destroy(o);
			}
			spawnedUnits.Clear();

			SaveStatisticsToFile();

			this.batchState = BatchState.Spawn;

			// Red varies fastest, so every red unit meets one blue unit before blue advances.
			// After the last pair both indexes wrap, and later rounds add to the existing entries.
			redUnitIndex++;
			if(redUnitIndex >= RedUnits.Count)
			{
				blueUnitIndex++;
				redUnitIndex = 0;

				if(blueUnitIndex >= BlueUnits.Count)
				{
					print("Starting over...");
					blueUnitIndex = 0;
					this.batchState = BatchState.Spawn;
				}
			}
		}
	}

	/// <summary>
	/// Saves the statistics to file.
	/// </summary>
	private void SaveStatisticsToFile()
	{
		// The whole file is rebuilt from every entry on each save, with a header row, tab
		// separators and CRLF line endings. Spawn and kill counts are not written.
		string output = string.Empty;
		output += "Unit 1";
		output += "\t";
		output += "Unit 2";
		output += "\t";
		output += "Unit 1 cost";
		output += "\t";
		output += "Unit 2 cost";
		output += "\t";
		output += "Winner";
		output += "\t";
		output += "Superiority Factor";
		output += "\t";
		output += "Cost Weighted Superiority Factor";
		output += "\r\n";
		foreach(Statistics d in this.StatisticData)
		{
			output += d.Unit1.name;
			output += "\t";
			output += d.Unit2.name;
			output += "\t";
			output += d.SpawnedUnit1Cost;
			output += "\t";
			output += d.SpawnedUnit2Cost;
			output += "\t";
			output += d.Winner.name;
			output += "\t";
			output += d.Factor;
			output += "\t";
			output += d.CostWeightedFactor;
			output += "\r\n";
		}

		// The relative path puts the file in the process's working directory, and each save
		// overwrites it.
		System.IO.File.WriteAllText("TugOfWarUnitStatistics.txt", output);
	}

	/// <summary>
	/// Finds the or creates statistics.
	/// </summary>
	/// <returns>The or create statistics.</returns>
	/// <param name="redUnit">Red unit.</param>
	/// <param name="blueUnit">Blue unit.</param>
	private Statistics FindOrCreateStatistics(GameObject redUnit, GameObject blueUnit)
	{
		// Matches by prefab reference and order matters, so (A, B) and (B, A) are separate
		// entries.
		foreach(Statistics d in this.StatisticData)
		{
			if(d.Unit1 == redUnit && d.Unit2 == blueUnit)
			{
				return d;
			}
		}

		Statistics s = new Statistics();
		s.Unit1 = redUnit;
		s.Unit2 = blueUnit;
		s.SpawnedUnit1 = 0;
		s.SpawnedUnit2 = 0;
		this.StatisticData.Add(s);
		return s;
	}

	/// <summary>
	/// Builds the unit.
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	private void BuildUnit(GameObject unit, float x, float z)
	{
		Vector3 positionAddition = new Vector3(x*4, 0, z*2);
		Vector3 dirAddition = new Vector3(1, 0, 0);

		// Find the head of the spawn train
		DestroyableObjectScript d = unit.GetComponent<DestroyableObjectScript>();
		if (d != null && d.Team == "Red")
		{
			// Subtracting (-20,0,0) moves red 20 units toward +X, facing -X, and blue 20 units
			// toward -X, facing +X. Slot 3 puts red at (32,0,0) and blue at (-8,0,0), facing each
			// other.
			positionAddition = positionAddition - new Vector3(-20, 0, 0);
			dirAddition = new Vector3(-1, 0, 0);
		}
		
		if (d != null && d.Team == "Blue")
		{
			positionAddition = positionAddition - new Vector3(20, 0, 0);
			dirAddition = new Vector3(1, 0, 0);
		}

		// Instantiate a new game object
		GameObject newObject = Instantiate(unit, positionAddition, Quaternion.LookRotation(dirAddition, new Vector3(0, 1, 0))) as GameObject;

		// Recorded so that Evaluate can destroy every unit from this batch before the next spawn.
		spawnedUnits.Add(newObject);
	}
}
