/*
 * Hands out a sequence of daily rewards by index, saving the index and a time stamp through
 * GameData. A reward counts as claimable when the stamp is more than 24 and at most 48 hours old;
 * after 48 hours ExeededTimeDailyReward is true. Start calls Reset when no time was ever saved.
 */
using UnityEngine;
using System;

public class DailyReward : MonoBehaviour 
{
	[Serializable]
	public struct Reward
	{
		public bool isCoin;
		public bool isBill;
		public int amount;		
	}

	public Reward[] rewards;

	int numReward;

	public static DailyReward instance;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		numReward = GameData.LoadNumReward();

		if(GameData.LoadTimeDailyReward() == -1)
			Reset();
	}

	public bool ValidTimeDailyReward (long time) 
	{
		// Elapsed time is measured against UtcNow, so the passed ticks must be UTC: ticks from 30
		// hours ago give valid, from 50 hours ago give exceeded.
		TimeSpan elapsedTime = new TimeSpan(DateTime.UtcNow.Ticks - time);
		
		return elapsedTime.TotalHours > 24 && !ExeededTimeDailyReward(time);
	}
	
	public bool ExeededTimeDailyReward (long time) 
	{
		TimeSpan elapsedTime = new TimeSpan(DateTime.UtcNow.Ticks - time);
		
		return elapsedTime.TotalHours > 48;
	}

	public void GiveReward()
	{
		Reward r = rewards[numReward];

		if(r.isCoin)
			ShopCharacter.instance.AddCoins(r.amount);
		else if(r.isBill)
			ShopCharacter.instance.AddBills(r.amount);

		// After the last reward the index stays put and only the time stamp is renewed, so the
		// final reward repeats.
		if(numReward < rewards.Length -1)
			UpdateNumReward(numReward + 1);

		else
		{
			GameData.SaveTimeDailyReward();
			GameData.SaveToDisk();
		}

		SoundManager.instance.PlayingSound("BuyClic", false, Vector3.zero);
	}

	public void UpdateNumReward(int n)
	{
		numReward = n;
		GameData.SaveNumReward(n);
		GameData.SaveTimeDailyReward();
		GameData.SaveToDisk();
	}

	public void Reset()
	{
		UpdateNumReward(0);
	}

	public int GetNumReward()
	{
		return numReward;
	}

}
