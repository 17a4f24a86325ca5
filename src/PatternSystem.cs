using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The track and the enemies. During a run it keeps blocks (Building) laid end to end ahead of the player: the
/// start block, then tutorial blocks while the tutorial runs, then standard blocks with now and then a crossing.
/// A block is laid when the player reaches the spawn check (which then moves one block on) and leaves play once
/// the camera has passed it. A standard block's optional items follow GameController's time rules: the bill, one
/// power-up spot (coin bag, nitro, magnet or multiply), the daily mission's symbol, falling obstacles (the vertical
/// obstacle rule) and coins up in the air (the vertical coin rule).
/// </summary>
public class PatternSystem : MonoBehaviour {

	public static PatternSystem instance;

	public GameObject enemyFollow;
	public List<GameObject> enemyRandom = new List<GameObject>();
	public int amountEnemyRandom;

	public Building startBlock;
	public List<Building> tutorialBlocks = new List<Building>();
	public List<Building> standardBlocks = new List<Building>();
	public List<Building> crossBlocks = new List<Building>();
	public float blockLength = 100f;
	public float trackStart = -20f;
	public int blocksAhead = 3;
	// One block in crossOdds is a crossing (never two in a row).
	public int crossOdds = 4;
	public ColliderSpawnCheck spawnCheck;
	// CoinRotation's detector, kept detectorAhead ahead of the player.
	public Transform coinDetector;
	public float detectorAhead = 30f;

	bool loadingComplete;
	bool tutorial;
	bool lastCross;
	float nextZ;
	List<Building> inPlay = new List<Building>();
	List<GameObject> activeObstacles = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		loadingComplete = true;
	}

	public bool GetLoadingComplete()
	{
		return loadingComplete;
	}

	public List<GameObject> GetActiveObstacles()
	{
		return activeObstacles;
	}

	public List<GameObject> GetEnemyRandom()
	{
		return enemyRandom;
	}

	public GameObject GetEnemyFollow()
	{
		return enemyFollow;
	}

	// From the tutorial's blocks to the normal ones.
	public void TutorialDone()
	{
		tutorial = false;
	}

	// Takes every block out of play; at a run's start (GameAttribute.Init) lays the first blocks again.
	public void ResetTrack()
	{
		foreach (Building b in inPlay) b.Disable();
		inPlay.Clear();
		nextZ = trackStart;
		lastCross = false;
		GameController.instace.verticalObstacleTime = 0;
		GameController.instace.verticalCoinsTime = 0;
		spawnCheck.isCollision = false;
		spawnCheck.transform.position = new Vector3(0, 0, trackStart + spawnCheck.nextPos);
		if (GameAttribute.gameAttribute.isPlaying)
		{
			tutorial = GameController.instace.IsDoingTutorial();
			Place(startBlock);
			for (int i = 1; i < blocksAhead; i++) PlaceNext();
		}
		UpdateObstacles();
	}

	void Update()
	{
		if (!GameAttribute.gameAttribute.isPlaying || inPlay.Count == 0) return;
		float z = GameController.instace.GetPlayerController().transform.position.z;
		coinDetector.position = new Vector3(0, 1, z + detectorAhead);
		if (spawnCheck.isCollision)
		{
			spawnCheck.isCollision = false;
			spawnCheck.transform.position += new Vector3(0, 0, spawnCheck.nextPos);
			PlaceNext();
		}
		float cameraZ = GameController.instace.cameraFol.transform.position.z;
		for (int i = inPlay.Count - 1; i >= 0; i--)
		{
			if (inPlay[i].transform.position.z + blockLength < cameraZ)
			{
				inPlay[i].Disable();
				inPlay.RemoveAt(i);
			}
		}
		UpdateObstacles();
	}

	void UpdateObstacles()
	{
		activeObstacles.Clear();
		foreach (Building b in inPlay)
			foreach (Item it in b.GetItems())
				if (it.itemActive && it.IsObstacle()) activeObstacles.Add(it.gameObject);
	}

	void PlaceNext()
	{
		List<Building> kind = standardBlocks;
		if (tutorial) kind = tutorialBlocks;
		else if (!lastCross && Random.Range(0, crossOdds) == 0 && Free(crossBlocks).Count > 0) kind = crossBlocks;
		List<Building> free = Free(kind);
		Place(free[Random.Range(0, free.Count)]);
	}

	List<Building> Free(List<Building> list)
	{
		return list.FindAll(b => !b.buildingActive);
	}

	void Place(Building b)
	{
		b.Reset();
		b.transform.position = new Vector3(0, 0, nextZ);
		b.Enable();
		nextZ += blockLength;
		inPlay.Add(b);
		lastCross = b.typeBuilding == Building.TypeBuilding.Cross;
		if (lastCross)
		{
			// The police cars speed through a crossing ahead.
			foreach (GameObject enemy in enemyRandom) enemy.GetComponent<ControllerEnemyRandom>().SetCrossRoad(b);
		}
		else Fill(b);
	}

	// Puts a block's items in play: in the tutorial all of them; else the fixed ones always, the optional ones by
	// the time rules.
	void Fill(Building b)
	{
		if (tutorial)
		{
			foreach (Item it in b.GetItems()) it.Enable();
			return;
		}
		GameController gc = GameController.instace;
		float t = gc.raceTime;
		bool bill = false, power = false, symbolSpot = false, falls = false, airCoins = false;
		foreach (Item it in b.GetItems())
		{
			bill |= it.typeItem == Item.TypeItem.Bill;
			power |= it.typeItem >= Item.TypeItem.CoinBag && it.typeItem <= Item.TypeItem.Multiply;
			symbolSpot |= it.typeItem == Item.TypeItem.Symbol;
			falls |= it.HasObstacleFall();
			airCoins |= IsAirCoin(it);
		}
		// A bill: billMinTime after the last one, then one block in billOdds.
		bill = bill && Random.Range(0, (int)gc.billOdds) == 0 && Due(ref gc.billTime, gc.billMinTime, t);
		Item.TypeItem powerType = Item.TypeItem.Coin;
		if (power && Due(ref gc.powerupTime, gc.powerupMinTime, t))
		{
			List<Item.TypeItem> can = new List<Item.TypeItem> { Item.TypeItem.CoinBag };
			if (t - gc.nitroTime > gc.nitroMinTime) can.Add(Item.TypeItem.Nitro);
			if (t - gc.magnetTime > gc.magnetMinTime) can.Add(Item.TypeItem.Magnet);
			if (t - gc.multTime > gc.multMinTime) can.Add(Item.TypeItem.Multiply);
			powerType = can[Random.Range(0, can.Count)];
			if (powerType == Item.TypeItem.Nitro) gc.nitroTime = t;
			if (powerType == Item.TypeItem.Magnet) gc.magnetTime = t;
			if (powerType == Item.TypeItem.Multiply) gc.multTime = t;
		}
		// A symbol of the daily mission that is not done yet.
		string symbol = null;
		if (symbolSpot && t - gc.missionSymbolTime > gc.missionSymbolMinTime)
		{
			List<string> digits = new List<string>();
			for (int d = 0; d < 10; d++)
				if (DailyMission.instance.IsSymbolInMission("" + d) && !DailyMission.instance.IsSymbolCompleted("" + d)) digits.Add("" + d);
			if (digits.Count > 0)
			{
				symbol = digits[Random.Range(0, digits.Count)];
				gc.missionSymbolTime = t;
			}
		}
		// Falling obstacles from verticalObstacleIniTime on, twice as often after verticalObstacleMoreTime.
		falls = falls && t > gc.verticalObstacleIniTime
			&& Due(ref gc.verticalObstacleTime, t > gc.verticalObstacleMoreTime ? gc.verticalObstacleMinTime / 2 : gc.verticalObstacleMinTime, t);
		airCoins = airCoins && t > gc.verticalCoinsIniTime && Due(ref gc.verticalCoinsTime, gc.verticalCoinsMinTime, t);

		foreach (Item it in b.GetItems())
		{
			bool on;
			if (it.typeItem == Item.TypeItem.Bill) on = bill;
			else if (it.typeItem >= Item.TypeItem.CoinBag && it.typeItem <= Item.TypeItem.Multiply) on = it.typeItem == powerType;
			else if (it.typeItem == Item.TypeItem.Symbol) on = symbol != null;
			else if (it.HasObstacleFall()) on = falls;
			else if (IsAirCoin(it)) on = airCoins;
			else on = true;
			if (it.typeItem == Item.TypeItem.Symbol) it.symbol = symbol;
			if (on) it.Enable();
			else it.Disable();
		}
	}

	// Coins up in the air (over a fence) are the vertical coins.
	static bool IsAirCoin(Item it)
	{
		return it.typeItem == Item.TypeItem.Coin && it.transform.localPosition.y > 1.5f;
	}

	// A rule is due when min seconds have passed since its time; its time becomes now.
	static bool Due(ref float time, float min, float now)
	{
		if (now - time <= min) return false;
		time = now;
		return true;
	}
}
