/*
 * Tracks mission progress. On Start it builds the mission list from localization terms, rebuilds
 * it whenever the source updates from Google, and loads lifetime totals from GameData. Missions
 * are handled in consecutive groups of three. Each frame, Update checks the current group's
 * unfinished missions against per-run counters while playing, or against shop upgrades and magic
 * box use otherwise, and saves completion through GameData. A frame that finds no unfinished
 * mission in the group runs GroupCompleted, which moves to the next group, raises the score
 * reward, refreshes the GUI and clears per-run counters; other scripts such as JumpableObstacle
 * feed the counters through the static instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Missions : MonoBehaviour
{
	/// <summary>
	/// Parallel lists: index i in both is mission number i, the same index used for GameData's done
	/// flags.
	/// </summary>
	List<MissionData> missions;
	List<string> missionTerms;
	int nMissionsInGroup = 3;
	/// <summary>
	/// Starts at 0 on every load. Update then moves past groups already saved as done, one per
	/// frame, and each step also runs GroupCompleted's reward, GUI and sound calls.
	/// </summary>
	int missionGroup = 0;
	/// <summary>
	/// Integer division: 10 missions give 3 groups, and AllMissionsDone turns true at group 3, so
	/// the tenth mission is never checked.
	/// </summary>
	int maxMissionGroup;
	
	/// <summary>
	/// Assigned in Awake, so it is ready before any Start runs; if several instances exist, the
	/// last Awake wins.
	/// </summary>
	public static Missions instance;
	
	I2.Loc.LanguageSource source;

	//Score Multiply Reward ID Group
	int scoreMultiply = 1;

	public const string distKey = "DISTANCE";
	public const string coinsKey = "COIN";
	public const string billsKey = "BILL";
	public const string policeHitsKey = "POLICE_HIT";
	public const string nitroKey = "NITRO";
	public const string magnetKey = "MAGNET";
	public const string multScoreKey = "MULT_SCORE";
	public const string saveMeKey = "SAVE_ME";
	public const string rampKey = "RAMP";
	public const string usePlayerKey = "USE_PLAYER";
	public const string fenceJumpKey = "FENCE_JUMP";
	public const string fenceRollKey = "FENCE_ROLL";
	/// <summary>
	/// Unlike the constants, these two are public serialized strings, so an Inspector value
	/// replaces the default and changes which key matches.
	/// </summary>
	public string totalDistKey = "TOTAL_DISTANCE";
	public string totalPoliceHitsKey = "TOTAL_POLICE_HIT";
	public const string totalFullMultiplysKey = "USE_FULLMULTIPLY";
	public const string totalMagicBoxKey = "USE_MAGIC_BOX";
	public const string totalImpulsesKey = "USE_IMPULSE";
	public const string totalShieldsKey = "USE_SHIELD";

	//SAVES MISSIONS OF THIS PLAY
	[HideInInspector] public float distance;
	[HideInInspector] public int coin;
	[HideInInspector] public int bill;
	[HideInInspector] public int policeHits;
	[HideInInspector] public int saveMeCount;
	[HideInInspector] public int playerRamps;
	[HideInInspector] public int playerJumpFences;
	[HideInInspector] public int playerRollFences;
	/// <summary>
	/// Lifetime totals, loaded in Start. ResetMissionAttributes leaves them alone; some are zeroed
	/// when their mission completes.
	/// </summary>
	[HideInInspector] public float totalDistance;
	[HideInInspector] public int totalPoliceHits;
	[HideInInspector] public int totalFullMultiplys;
	[HideInInspector] public int totalMagicBoxes;
	[HideInInspector] public int totalImpulses;
	[HideInInspector] public int totalShields;
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		// The handler is subscribed before the first import, so later Google updates rebuild the
		// list the same way.
		source = I2.Loc.LocalizationManager.Sources[0];
		source.Event_OnSourceUpdateFromGoogle += ImportMissions;
		ImportMissions(source);

		// Runs after the import so the totals and counters start from a known state.
		StartMissionAttributes();
	}
	
	void StartMissionAttributes()
	{
		totalDistance = GameData.LoadTotalDistance();
		totalPoliceHits = GameData.LoadTotalPoliceHits();
		totalFullMultiplys = GameData.LoadTotalFullMultiplys();
		totalMagicBoxes = GameData.LoadTotalMagicBoxes();
		totalImpulses = GameData.LoadTotalImpulses();
		totalShields = GameData.LoadTotalShields();

		ResetMissionAttributes();
	}

	/// <summary>
	/// Clears only per-run counters. Lifetime totals and saved done flags stay as they are.
	/// </summary>
	public void ResetMissionAttributes()
	{
		distance = 0;
		coin = 0;
		bill = 0;
		policeHits = 0;
		saveMeCount = 0;
		playerRamps = 0;
		playerJumpFences = 0;
		playerRollFences = 0;
	}

	/// <summary>
	/// A term becomes a mission only if its Description splits into exactly two comma parts and the
	/// second parses as an int. For example, "COIN,500" gives key COIN and amount 500, while
	/// "COIN,abc" or "COIN,500,x" is skipped. Term order sets the mission numbers, so reordering
	/// terms changes which saved flag belongs to which mission.
	/// </summary>
	void ImportMissions(I2.Loc.LanguageSource source)
	{
		missions = new List<MissionData> ();
		missionTerms = new List<string> ();
		List<string> terms = source.GetTermsList ();
		foreach(string term in terms)
		{
			// int.TryParse accepts surrounding spaces in the amount, but the key is not trimmed,
			// so " COIN" would match no constant.
			string[] descript = source.GetTermData(term).Description.Split(new char[] {','});
			if(descript.Length == 2)
			{
				int n;
				bool result = int.TryParse(descript[1], out n);
				if(result)
				{
					missions.Add(new MissionData(descript[0], n));
					missionTerms.Add(term);
				}
			}
		}
		
		// Group count rounds down; a last group with fewer than three missions is never reached.
		maxMissionGroup = missions.Count / nMissionsInGroup;
	}


	void Update () 
	{
		// Once every full group is finished, no mission is checked again.
		if(AllMissionsDone()) return;
		
		//MISSIONS OF PLAYING
		if(GameController.instace.IsPlaying() == true)
		{
			// Window of mission numbers [first, first + 3), clamped to the list end.
			int firstMission = GetFirstMissionInGroup();
			int lastMission = firstMission + nMissionsInGroup;
			
			if(lastMission > missions.Count)
				lastMission = missions.Count;
			
			//Check all missions to finish this group
			bool groupOpen = false;
			for(int numMission = firstMission; numMission < lastMission; numMission++)
			{
				MissionData mission = missions[numMission];
				
				//Not finish
				if(GameData.LoadMissionDone(numMission) == false)
				{
					// Set for any unfinished mission, even if the check below completes it this
					// frame, so GroupCompleted fires on a later frame. Missions whose key is only
					// checked in the shop branch still keep the group open during play.
					groupOpen = true;
					
					//Ckeck mission
					
					//Distance
					if(mission.key == distKey)
						CheckDistanceMission(mission.amount, numMission);
					
					//Coin
					if(mission.key == coinsKey)
						CheckCoinsMission(mission.amount, numMission);

					//Bill
					if(mission.key == billsKey)
						CheckBillsMission(mission.amount, numMission);
					
					//Police hits
					if(mission.key == policeHitsKey)
						CheckPoliceHitsMission(mission.amount, numMission);
					
					//Use Save Me
					if(mission.key == saveMeKey)
						CheckSaveMeMission(mission.amount, numMission);

					//Use Ramps
					if(mission.key == rampKey)
						CheckRampMission(mission.amount, numMission);

					//Use Player
					if(mission.key == usePlayerKey)
						CheckUsePlayerMission(mission.amount, numMission);

					//Fence Jump
					if(mission.key == fenceJumpKey)
						CheckFenceJumpMission(mission.amount, numMission);

					//Fence Roll
					if(mission.key == fenceRollKey)
						CheckFenceRollMission(mission.amount, numMission);

					//Total Distance
					if(mission.key == totalDistKey)
						CheckTotalDistanceMission(mission.amount, numMission);

					//Total Police Hits
					if(mission.key == totalPoliceHitsKey)
						CheckTotalPoliceHitsMission(mission.amount, numMission);

					//Total Full Multiply Use
					if(mission.key == totalFullMultiplysKey)
						CheckTotalFullMultiplysMission(mission.amount, numMission);

					//Total Use Impulse
					if(mission.key == totalImpulsesKey)
						CheckTotalImpulsesMission(mission.amount, numMission);

					//Total Use Shield
					if(mission.key == totalShieldsKey)
						CheckTotalShieldsMission(mission.amount, numMission);
				}
			}
			
			//All missions of the group done
			if(groupOpen == false)
				GroupCompleted();
		}
		
		//MISSIONS OF SHOP
		else
		{
			// Outside play, only upgrade levels and magic box use are checked; play-time missions
			// stay open here and block completion.
			int firstMission = GetFirstMissionInGroup();
			int lastMission = firstMission + nMissionsInGroup;
			
			if(lastMission > missions.Count)
				lastMission = missions.Count;

			bool groupOpen = false;
			for(int numMission = firstMission; numMission < lastMission; numMission++)
			{
				MissionData mission = missions[numMission];
				
				if(GameData.LoadMissionDone(numMission) == false)
				{
					groupOpen = true;
					
					//Ckeck mission
					
					//Nitro
					if(mission.key == nitroKey)
						CheckNitroMission(mission.amount, numMission);

					//Magnet
					else if(mission.key == magnetKey)
						CheckMagnetMission(mission.amount, numMission);

					//Score multiply
					else if(mission.key == multScoreKey)
						CheckMultScoreMission(mission.amount, numMission);

					//Magic Box Use
					else if(mission.key == totalMagicBoxKey)
						CheckUseMagicBox(mission.amount, numMission);
				}
			}
			
			// Reached only when every mission in the window was already saved as done before this
			// frame.
			if(groupOpen == false)
				GroupCompleted();
		}
	}
	
	//Mission Completed Effect
	void GroupCompleted()
	{
		//Next Group
		missionGroup++;

		// Starts at 1 and rises by one per completed group, including groups passed over on load.
		scoreMultiply++;

		//Update Missions on GUI
		GUIControllerGP.instance.UpdateMissions();
		GUIControllerGP.instance.ShowRewardHud(false, true);
		GUIControllerGP.instance.ShowScoreReward();

		//Reset Mission Data
		ResetMissionAttributes();

		//Play Coin Sound
		if(GameController.instace.IsPlaying() == true)
			SoundManager.instance.PlayingSound("BuyClic");
	}

	//Distance
	void CheckDistanceMission(int amount, int numMission)
	{
		// Distance is truncated first: 99.9 does not meet an amount of 100.
		if((int)distance >= amount)
			GameData.SaveMissionDone(numMission, true);
	}

	void CheckPoliceHitsMission(int amount, int numMission)
	{
		if(policeHits >= amount)
			GameData.SaveMissionDone(numMission, true);
	}
	
	void CheckCoinsMission(int amount, int numMission)
	{
		if((coin >= amount))
			GameData.SaveMissionDone(numMission, true);
	}

	void CheckBillsMission(int amount, int numMission)
	{
		if((bill >= amount))
			GameData.SaveMissionDone(numMission, true);
	}
	
	void CheckNitroMission(int amount, int numMission)
	{
		// Done as soon as any character's level reaches the amount; the same pattern is used for
		// magnet and score multiply.
		foreach(ShopCharacter.CharacterData data in ShopCharacter.instance.players)
			if(data.nitroLevel >= amount)
			{
				GameData.SaveMissionDone(numMission, true);
				return;
			}
	}
	
	void CheckMagnetMission(int amount, int numMission)
	{
		foreach(ShopCharacter.CharacterData data in ShopCharacter.instance.players)
			if(data.magnetLevel >= amount)
			{
				GameData.SaveMissionDone(numMission, true);
				return;
			}
	}

	void CheckMultScoreMission(int amount, int numMission)
	{
		foreach(ShopCharacter.CharacterData data in ShopCharacter.instance.players)
			if(data.multScoreLevel >= amount)
			{
				GameData.SaveMissionDone(numMission, true);
				return;
			}
	}

	void CheckUseMagicBox(int amount,  int numMission)
	{
		if(totalMagicBoxes >= amount)
		{
			GameData.SaveMissionDone(numMission, true);
			// After completion the lifetime count restarts at zero and is written to disk at once,
			// so a later mission with the same key counts from zero.
			totalMagicBoxes = 0;
			GameData.SaveTotalMagicBoxes(totalMagicBoxes);
			GameData.SaveToDisk();
		}
	}

	void CheckSaveMeMission(int amount, int numMission)
	{
		if(saveMeCount >= amount)
			GameData.SaveMissionDone(numMission, true);
	}

	void CheckRampMission(int amount, int numMission)
	{
		if(playerRamps >= amount)
			GameData.SaveMissionDone(numMission, true);
	}

	void CheckUsePlayerMission(int nPlayer, int numMission)
	{
		// Here the amount is an index into the players list, and the mission completes when that
		// entry is the current player.
		if(ShopCharacter.instance.GetPlayer() == ShopCharacter.instance.players[nPlayer].player)
			GameData.SaveMissionDone(numMission, true);
	}

	void CheckFenceJumpMission(int amount, int numMission)
	{
		if(playerJumpFences >= amount)
			GameData.SaveMissionDone(numMission, true);
	}
	
	void CheckFenceRollMission(int amount, int numMission)
	{
		if(playerRollFences >= amount)
			GameData.SaveMissionDone(numMission, true);
	}

	void CheckTotalDistanceMission(int amount, int numMission)
	{
		// Compares the float lifetime distance against the int amount without truncation.
		if(totalDistance >= amount)
			GameData.SaveMissionDone(numMission, true);
	}

	void CheckTotalPoliceHitsMission(int amount, int numMission)
	{
		if(totalPoliceHits >= amount)
			GameData.SaveMissionDone(numMission, true);
	}

	void CheckTotalFullMultiplysMission(int amount, int numMission)
	{
		if(totalFullMultiplys >= amount)
		{
			GameData.SaveMissionDone(numMission, true);
			// Same reset-and-save pattern as the magic box check, used for full multiplies,
			// impulses and shields.
			totalFullMultiplys = 0;
			GameData.SaveTotalFullMultiplys(totalFullMultiplys);
			GameData.SaveToDisk();
		}
	}
	
	void CheckTotalImpulsesMission(int amount, int numMission)
	{
		if(totalImpulses >= amount)
		{
			GameData.SaveMissionDone(numMission, true);
			totalImpulses = 0;
			GameData.SaveTotalImpulses(totalImpulses);
			GameData.SaveToDisk();
		}
	}
	
	void CheckTotalShieldsMission(int amount, int numMission)
	{
		if(totalShields >= amount)
		{
			GameData.SaveMissionDone(numMission, true);
			totalShields = 0;
			GameData.SaveTotalShields(totalShields);
			GameData.SaveToDisk();
		}
	}

	public int GetScoreMultiplyReward()
	{
		return scoreMultiply;
	}

	public int GetFirstMissionInGroup()
	{
		// For example, group 2 starts at mission 6 and covers missions 6 to 8.
		return missionGroup * nMissionsInGroup;
	}

	public int GetNumMissionsInGroup()
	{
		return nMissionsInGroup;
	}
	
	public bool AllMissionsDone()
	{
		return (missionGroup >= maxMissionGroup);
	}
	
	public string GetKey(int numMission)
	{
		// Returns the localization term for mission numMission, taken from the same index as
		// missions.
		return missionTerms[numMission];
	}
	
	public I2.Loc.LanguageSource GetLanguageSource()
	{
		return source;
	}
	
	/// <summary>
	/// True only while a mission with this key is in the current group and not yet saved as done.
	/// </summary>
	public bool IsMissionKeyActive(string key)
	{
		int firstMission = GetFirstMissionInGroup();
		int lastMission = firstMission + nMissionsInGroup;
		
		if(lastMission > missions.Count)
			lastMission = missions.Count;

		for(int numMission = firstMission; numMission < lastMission; numMission++)
		{
			MissionData mission = missions[numMission];
			if(mission.key == key && GameData.LoadMissionDone(numMission) == false)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Clears every saved done flag and returns to group 0; scoreMultiply keeps its value. With an
	/// empty list the loop never runs, so missionGroup is left as it was.
	/// </summary>
	void ResetMissions()
	{
		for (int i = 0; i < missions.Count; i++) 
		{
			missionGroup = 0;
			GameData.SaveMissionDone(i, false);
		}
	}
	
	/// <summary>
	/// One mission: the key from the term's Description and its integer amount.
	/// </summary>
	[System.Serializable]
	public class MissionData
	{
		public string key;
		public int amount;
		public MissionData(string k, int n)
		{
			key = k;
			amount = n;
		}
	}
}
