/*
 * Runs a daily mission of four random digit symbols with one random reward, all kept in GameData
 * and saved to disk on every change. Start restores the saved state and, when no deadline was ever
 * stored (-1), calls NewMission; NewMission sets a deadline at the next 03:00 local time, then a
 * reward, then new symbols. CompleteSymbol marks symbols done and refreshes the HUD through
 * GUIControllerGP. GiveReward pays out, flags the reward as claimed and then asks
 * CheckTimeDailyMission to start a new mission if the deadline has passed.
 */
using UnityEngine;
using System;

public class DailyMission : MonoBehaviour 
{
	public enum RewardType { Impulse, Shield, FullMultiply, Coin, Bill, Box }

	[Serializable]
	public struct Reward
	{
		public RewardType item;
		public string spriteName;
		public UIAtlas atlas;
		public float amountAnchorX;
		public float amountAnchorY;
		public int amount;		
	}
	
	/// <summary>
	/// Filled in the Inspector; it must hold at least one entry, because Start and SetReward index
	/// into it and the saved reward is stored as an index.
	/// </summary>
	public Reward[] rewards;
	Reward currentReward;

	string symbol1;
	string symbol2;
	string symbol3;
	string symbol4;

	bool symbolDone1;
	bool symbolDone2;
	bool symbolDone3;
	bool symbolDone4;

	/// <summary>
	/// Deadline as DateTime ticks; -1 from GameData means no mission has been set yet.
	/// </summary>
	long missionTimeOut;

	public AlleTro.Bridge bridge;

	public static DailyMission instance;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		currentReward = rewards[GameData.LoadDailyMissionReward()];
		symbol1 = GameData.LoadDailyMissionSymbol1();
		symbol2 = GameData.LoadDailyMissionSymbol2();
		symbol3 = GameData.LoadDailyMissionSymbol3();
		symbol4 = GameData.LoadDailyMissionSymbol4();

		symbolDone1 = GameData.LoadDailyMissionSymbolDone1();
		symbolDone2 = GameData.LoadDailyMissionSymbolDone2();
		symbolDone3 = GameData.LoadDailyMissionSymbolDone3();
		symbolDone4 = GameData.LoadDailyMissionSymbolDone4();

		missionTimeOut = GameData.LoadTimeDailyMission();

		if(missionTimeOut == -1)
			NewMission();
	}

	public void CheckTimeDailyMission()
	{
		if(ExeededTimeDailyMission())
			NewMission();
	}

	/// <summary>
	/// Also true for a stored -1, since any current tick count is larger.
	/// </summary>
	public bool ExeededTimeDailyMission()
	{
		return DateTime.Now.Ticks > missionTimeOut;
	}

	public void GiveReward()
	{
		switch(currentReward.item)
		{
			case RewardType.Coin:
				ShopCharacter.instance.AddCoins(currentReward.amount);
				break;
			
			case RewardType.Bill:
				ShopCharacter.instance.AddBills(currentReward.amount);
				break;
			
			case RewardType.Impulse:
				ShopCharacter.instance.AddImpulses(currentReward.amount);
				break;
			
			case RewardType.Shield:
				ShopCharacter.instance.AddShields(currentReward.amount);
				break;
			
			case RewardType.FullMultiply:
				ShopCharacter.instance.AddFullMultiplys(currentReward.amount);
				break;
			
			// Box grants no amount; it only opens the box screen.
			case RewardType.Box:
				GUIControllerGP.instance.OpenBoxScreen();
				break;
		}

		// The claimed flag is saved before CheckTimeDailyMission, so if the deadline has already
		// passed, NewMission's guard lets a fresh mission replace this one right away.
		GameData.SaveDailyMissionRewardDone(true);
		GameData.SaveToDisk();
		SoundManager.instance.PlayingSound("BuyClic", false, Vector3.zero);
		instance.CheckTimeDailyMission();
		GUIControllerGP.instance.UpdateDailyMission();
	}

	/// <summary>
	/// A mission whose four symbols are all done but whose reward is unclaimed is kept, even after
	/// its deadline, so the reward cannot be lost; any other case gets new deadline, reward and
	/// symbols.
	/// </summary>
	public void NewMission()
	{
		if(!IsDailyMissionDone() || IsDailyMissionRewardDone())
		{
			SetDeadline();
			SetReward();
			SetSymbols();
			GameData.SaveDailyMissionRewardDone(false);
			GameData.SaveToDisk();
			GUIControllerGP.instance.UpdateDailyMission();
		}	
	}

	/// <summary>
	/// Picks the next 03:00 local time: at 01:30 the deadline is 03:00 the same day, at 14:00 it is
	/// 03:00 the next day.
	/// </summary>
	void SetDeadline()
	{
		DateTime zeroTime = new DateTime(1, 1, 1, 3, 0, 0, DateTimeKind.Local);
		DateTime now = DateTime.Now;

		DateTime timeOut;
		// Only the time of day is compared, by putting it on the same dummy date as zeroTime.
		if (new DateTime(1, 1, 1, now.Hour, now.Minute, now.Second, DateTimeKind.Local).CompareTo(zeroTime) < 0)
        {
			timeOut = new DateTime(now.Year, now.Month, now.Day, zeroTime.Hour, zeroTime.Minute, zeroTime.Second);
        }
		else
        {
			DateTime tomorrow = now.AddDays(1);
			timeOut = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, zeroTime.Hour, zeroTime.Minute, zeroTime.Second);
        }
		
		missionTimeOut = timeOut.Ticks;

		GameData.SaveTimeDailyMission(missionTimeOut);
		GameData.SaveToDisk();
	}

	void SetReward()
	{
		// The integer overload of Random.Range excludes its upper bound, so this is a valid index
		// from 0 to Length-1.
		int random = UnityEngine.Random.Range(0, rewards.Length);
		
		GameData.SaveDailyMissionReward(random);
		GameData.SaveToDisk();

		currentReward = rewards[random];
	}

	void SetSymbols()
	{
		// Each symbol is one digit from "0" to "9"; two or more symbols can come out equal.
		symbol1 = "" + UnityEngine.Random.Range(0, 10);
		symbol2 = "" + UnityEngine.Random.Range(0, 10);
		symbol3 = "" + UnityEngine.Random.Range(0, 10);
		symbol4 = "" + UnityEngine.Random.Range(0, 10);

		GameData.SaveDailyMissionSymbol1(symbol1);
		GameData.SaveDailyMissionSymbol2(symbol2);
		GameData.SaveDailyMissionSymbol3(symbol3);
		GameData.SaveDailyMissionSymbol4(symbol4);

		SetSymbolDone1(false);
		SetSymbolDone2(false);
		SetSymbolDone3(false);
		SetSymbolDone4(false);
		
		GameData.SaveToDisk();
	}
	
	/// <summary>
	/// Clamped to zero once the deadline has passed, so the result is never negative.
	/// </summary>
	public TimeSpan GetTimeLeft()
	{
		TimeSpan remainingTime;
		
		if(ExeededTimeDailyMission())
			remainingTime = new TimeSpan(0);
		else
			remainingTime = new TimeSpan(missionTimeOut - DateTime.Now.Ticks);
		
		return remainingTime;
	}

	public string GetTimeLeftStr()
	{
		// Only the Hours, Minutes and Seconds parts are used, each padded to two digits: 1 h 5 min
		// 9 s gives "01:05:09".
		TimeSpan remainingTime = instance.GetTimeLeft();
		string text = string.Empty;
		text += (remainingTime.Hours < 10) ? "0" + remainingTime.Hours + ":" : remainingTime.Hours + ":";
		text += (remainingTime.Minutes < 10) ? "0" + remainingTime.Minutes + ":" : remainingTime.Minutes + ":";
		text += (remainingTime.Seconds < 10) ? "0" + remainingTime.Seconds : "" + remainingTime.Seconds;

		return text;
	}
	
	public string GetRewardIcon()
	{
		return currentReward.spriteName;
	}

	public UIAtlas GetRewardAtlas()
	{
		return currentReward.atlas;
	}

	public float GetRewardAmountAnchorX()
	{
		return currentReward.amountAnchorX;
	}

	public float GetRewardAmountAnchorY()
	{
		return currentReward.amountAnchorY;
	}
	
	public int GetRewardAmount()
	{
		return currentReward.amount;
	}
	
	public string GetSymbol1()
	{
		return symbol1;
	}

	public string GetSymbol2()
	{
		return symbol2;
	}

	public string GetSymbol3()
	{
		return symbol3;
	}

	public string GetSymbol4()
	{
		return symbol4;
	}

	public bool GetSymbolDone1()
	{
		return symbolDone1;
	}

	public bool GetSymbolDone2()
	{
		return symbolDone2;
	}

	public bool GetSymbolDone3()
	{
		return symbolDone3;
	}

	public bool GetSymbolDone4()
	{
		return symbolDone4;
	}

	/// <summary>
	/// True only when all four symbols are done.
	/// </summary>
	public bool IsDailyMissionDone()
	{
		return symbolDone1 && symbolDone2 && symbolDone3 && symbolDone4;
	}

	public bool IsDailyMissionRewardDone()
	{
		return GameData.LoadDailyMissionRewardDone();
	}

	public void SetSymbolDone1(bool done)
	{
		symbolDone1 = done;
		GameData.SaveDailyMissionSymbolDone1(symbolDone1);
		GameData.SaveToDisk();
	}

	public void SetSymbolDone2(bool done)
	{
		symbolDone2 = done;
		GameData.SaveDailyMissionSymbolDone2(symbolDone2);
		GameData.SaveToDisk();
	}

	public void SetSymbolDone3(bool done)
	{
		symbolDone3 = done;
		GameData.SaveDailyMissionSymbolDone3(symbolDone3);
		GameData.SaveToDisk();
	}

	public void SetSymbolDone4(bool done)
	{
		symbolDone4 = done;
		GameData.SaveDailyMissionSymbolDone4(symbolDone4);
		GameData.SaveToDisk();
	}

	/// <summary>
	/// Marks only the first symbol slot that matches and is still undone, so a digit that appears
	/// twice needs two calls to finish both slots.
	/// </summary>
	public void CompleteSymbol(string symbol)
	{
		if(symbol == symbol1 && !GetSymbolDone1())
		{
			SetSymbolDone1(true);
			ShowGUI();
		}

		else if(symbol == symbol2 && !GetSymbolDone2())
		{
			SetSymbolDone2(true);
			ShowGUI();
		}

		else if(symbol == symbol3 && !GetSymbolDone3())
		{
			SetSymbolDone3(true);
			ShowGUI();
		}

		else if(symbol == symbol4 && !GetSymbolDone4())
		{
			SetSymbolDone4(true);
			ShowGUI();
		}
	}

	void ShowGUI()
	{
		if(IsDailyMissionDone())
			GUIControllerGP.instance.ShowRewardHud(true, false);

		else
			GUIControllerGP.instance.ShowSymbolsHud();
	}

	/// <summary>
	/// Returns false when the symbol is in no slot or when any slot holding it is still undone;
	/// true only when every matching slot is done.
	/// </summary>
	public bool IsSymbolCompleted(string symbol)
	{
		bool result = false;

		if(symbol == symbol1)
		{
			if(GetSymbolDone1())
				result = true;
			else
				return false;
		}

		if(symbol == symbol2)
		{
			if(GetSymbolDone2())
				result = true;
			else
				return false;
		}

		if(symbol == symbol3)
		{
			if(GetSymbolDone3())
				result = true;
			else
				return false;
		}

		if(symbol == symbol4)
		{
			if(GetSymbolDone4())
				result = true;
			else
				return false;
		}

		return result;
	}

	public bool IsSymbolInMission(string symbol)
	{
		return symbol == symbol1 || symbol == symbol2 || symbol == symbol3 || symbol == symbol4;
	}



}
