using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on (first commit's classes), called on the launched scene's singletons.</summary>
public class RuleTests : GameTest
{
	// From the initial screen through the shop into a run, past the countdown.
	static void Play(float after = 0.5f)
	{
		Do("tap MMNext", "tap MMPlay", "wait " + (3 + after).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.True(GameController.instace.IsPlaying());
	}

	// A local clock at HOUR o'clock (a zone of that offset, written as a tz file), for the daily mission's deadline.
	[Theory]
	[InlineData(1, 0)]   // before 3:00: today's 3:00
	[InlineData(14, 1)]  // after 3:00: tomorrow's 3:00
	public void DailyMissionDeadlineIsTheNext3am(int hour, int days)
	{
		string oldTz = Environment.GetEnvironmentVariable("TZ"), file = prefs + ".tz";
		int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
		if (offset > 13) offset -= 24;
		var b = new MemoryStream();
		Action<int> i32 = v => b.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
		b.Write(System.Text.Encoding.ASCII.GetBytes("TZif"), 0, 4);
		b.Write(new byte[16], 0, 16);
		foreach (int n in new[] { 0, 0, 0, 0, 1, 4, offset * 3600 }) i32(n);
		b.Write(new byte[] { 0, 0, (byte)'T', (byte)'S', (byte)'T', 0 }, 0, 6);
		File.WriteAllBytes(file, b.ToArray());
		try
		{
			Environment.SetEnvironmentVariable("TZ", file);
			TimeZoneInfo.ClearCachedData();
			Assert.InRange(DateTime.Now.Hour, hour, hour + 1);
			Launch();
			DateTime now = DateTime.Now;
			Assert.Equal(new DateTime(now.Year, now.Month, now.Day, 3, 0, 0).AddDays(days).Ticks, GameData.LoadTimeDailyMission());
			Do("tap OpenDailyMission");
			Assert.StartsWith(days == 0 ? "0" : "1", Label("TimeLeft"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", oldTz);
			TimeZoneInfo.ClearCachedData();
			File.Delete(file);
		}
	}

	static void SavedMission(double hoursLeft, bool d1, bool d2, bool d3, bool d4)
	{
		GameData.SaveTimeDailyMission(DateTime.Now.AddHours(hoursLeft).Ticks);
		GameData.SaveDailyMissionSymbol1("7"); GameData.SaveDailyMissionSymbol2("3");
		GameData.SaveDailyMissionSymbol3("7"); GameData.SaveDailyMissionSymbol4("5");
		GameData.SaveDailyMissionSymbolDone1(d1); GameData.SaveDailyMissionSymbolDone2(d2);
		GameData.SaveDailyMissionSymbolDone3(d3); GameData.SaveDailyMissionSymbolDone4(d4);
		GameData.SaveDailyMissionReward(3); // 1000 coins
		GameData.SaveDailyMissionRewardDone(false);
	}

	// A digit that fills two slots must be found twice; the first open slot is marked each time.
	[Fact]
	public void DailyMissionRepeatedDigitFillsOneSlotAPickup()
	{
		Saved(() => SavedMission(5, false, false, false, false));
		Launch();
		DailyMission dm = DailyMission.instance;
		dm.CompleteSymbol("7");
		Assert.True(dm.GetSymbolDone1());
		Assert.False(dm.GetSymbolDone3());
		Assert.False(dm.IsSymbolCompleted("7"));
		Assert.False(dm.IsSymbolCompleted("9"));
		Assert.False(dm.IsSymbolInMission("9"));
		dm.CompleteSymbol("7");
		Assert.True(dm.IsSymbolCompleted("7"));
		dm.CompleteSymbol("3");
		Assert.False(dm.IsDailyMissionDone());
		dm.CompleteSymbol("5");
		Do("tap OpenDailyMission");
		Assert.Equal("7 (found)", Label("Symbol3"));
		Assert.Equal("done: claim the reward", Label("DailyMissionState"));
		Assert.True(Visible("DoDailyMission"));
		Assert.True(GameData.LoadDailyMissionSymbolDone3());
	}

	// Past the deadline: an unfinished mission is replaced; a finished one waits for its reward, then is replaced.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DailyMissionPastDeadlineKeptOnlyUntilClaimed(bool done)
	{
		Saved(() => SavedMission(-1, true, true, true, done));
		Launch();
		Do("tap OpenDailyMission");
		if (done)
		{
			Assert.Equal("5 (found)", Label("Symbol4"));
			Assert.Equal("00:00:00", Label("TimeLeft"));
			Do("tap DoDailyMission");
			Assert.Equal(1000, GameData.LoadCoin());
		}
		Assert.Equal("find the four symbols in runs", Label("DailyMissionState"));
		Assert.False(Visible("DoDailyMission"));
		Assert.DoesNotContain("found", Label("Symbol1"));
		Assert.True(GameData.LoadTimeDailyMission() > DateTime.Now.Ticks);
		Assert.Equal(done ? 1000 : 0, GameData.LoadCoin());
	}

	// Rewards (scene): 100 coins, 250 coins, 1 bill, 500 coins, 3 bills.
	[Theory]
	[InlineData(23, 2, false, 2, 0)]  // not due yet
	[InlineData(25, 4, true, 4, 3)]   // the last reward repeats
	[InlineData(49, 2, false, 0, 0)]  // missed: back to the first
	public void DailyRewardDueAfter24hMissedAfter48h(int hoursAgo, int saved, bool due, int next, int bills)
	{
		Played(() =>
		{
			GameData.SaveNumReward(saved);
			PlayerPrefs.SetString("DailyRewardTime", "" + DateTime.UtcNow.AddHours(-hoursAgo).Ticks);
		});
		Launch();
		Assert.Equal(due, Visible("DoDailyReward"));
		if (due)
		{
			Assert.Equal("day " + (saved + 1), Label("DailyRewardDay"));
			Do("tap DoDailyReward");
			Assert.False(Visible("DoDailyReward"));
			Assert.False(DailyReward.instance.ValidTimeDailyReward(GameData.LoadTimeDailyReward()));
		}
		Assert.Equal(next, DailyReward.instance.GetNumReward());
		Assert.Equal(next, GameData.LoadNumReward());
		Assert.Equal(bills, GameData.LoadBill());
	}

	// Missions come from the localization file's term descriptions, three a group; shop keys count in the menu,
	// run keys in a run; each finished group moves on and raises the score multiplier, up to the sixth.
	[Fact]
	public void MissionGroupsOfThreeAndTheMultiplier()
	{
		Played(() =>
		{
			for (int i = 0; i < 3; i++) GameData.SaveMissionDone(i, true);
			GameData.SaveNitroLevel(1, 0);
			GameData.SaveMagnetLevel(1, 0);
		});
		Launch();
		Missions m = Missions.instance;
		m.policeHits = 1;
		m.playerRollFences = 1;
		Do("wait 0.2");
		Assert.Equal(3, m.GetFirstMissionInGroup());
		Assert.True(GameData.LoadMissionDone(3));   // NITRO, a shop key
		Assert.False(GameData.LoadMissionDone(4));  // POLICE_HIT, a run key
		Do("tap OpenMissions");
		Assert.Equal("Upgrade the nitro to level 1 (done)", Label("Mission1"));
		Assert.Equal("Knock out a police car in one run", Label("Mission2"));
		Assert.Equal("Roll under a fence in one run", Label("Mission3"));
		Assert.Equal("x2", Label("ScoreMultiplier"));
		Do("tap CloseMissions");
		Play();
		m.policeHits = 1;
		m.playerRollFences = 1;
		Do("wait 0.2");
		Assert.Equal(6, m.GetFirstMissionInGroup());
		Assert.Equal(3, m.GetScoreMultiplyReward());
		Assert.False(GameData.LoadMissionDone(6));  // MAGNET, a shop key: not in a run
		Assert.True(m.IsMissionKeyActive("BILL"));
		for (int i = 6; i < 18; i++) GameData.SaveMissionDone(i, true);
		Do("wait 0.2");
		Assert.True(m.AllMissionsDone());
		Assert.Equal(7, m.GetScoreMultiplyReward());
		Assert.False(m.IsMissionKeyActive("BILL"));
	}

	// Nitro: 250/750/1500 coins, then 10 bills for the top (fourth) level; past it the price table is clamped and
	// the bar shows the top. (Refusal at the top: Job04.)
	[Fact]
	public void UpgradeToTheTopLevelPaidInBills()
	{
		Played(() => { GameData.SaveBill(25); GameData.SaveNitroLevel(3, 0); });
		Launch();
		Do("tap MMNext");
		Assert.Equal("3/4", Label("NitroLevel"));
		Assert.Equal("10 bills", Label("NitroCost"));
		Do("tap MMUpgradeNitro");
		Assert.Equal("4/4", Label("NitroLevel"));
		Assert.Equal("max", Label("NitroCost"));
		Assert.Equal(15, GameData.LoadBill());
		Assert.Equal(4, GameData.LoadNitroLevel(0));
		Assert.Empty(AndroidPopup.open);
	}

	// Box bands: shield, impulse, full multiply (1-5 each), coins (50-3000), bills (1-10); an item at the cap of
	// owned items is skipped (its roll falls to the next band), and can't be bought.
	[Fact]
	public void BoxBandsAndTheCapOnOwnedItems()
	{
		Played(() => { GameData.SaveCoin(1000); GameData.SaveImpulses(3); GameData.SaveShields(3); GameData.SaveFullMultiplys(3); });
		Launch(7);
		ShopCharacter shop = ShopCharacter.instance;
		GameController.instace.consumibleItemsMax = 3;
		Assert.False(shop.BuyImpulse());
		Assert.Equal(1000, GameData.LoadCoin());
		var seen = new HashSet<ShopCharacter.BoxItem>();
		int coins = 1000, bills = 0;
		int[] owned = { 3, 3, 3 };
		for (int n = 0; n < 120; n++)
		{
			if (n == 20) GameController.instace.consumibleItemsMax = 9999;
			ShopCharacter.BoxItemInfo box = shop.UseBox();
			seen.Add(box.item);
			if (n < 20) Assert.True(box.item == ShopCharacter.BoxItem.Coin || box.item == ShopCharacter.BoxItem.Bill);
			if (box.item == ShopCharacter.BoxItem.Coin) { Assert.Contains(box.amount, new[] { 50, 200, 600, 1500, 3000 }); coins += box.amount; }
			else if (box.item == ShopCharacter.BoxItem.Bill) { Assert.Contains(box.amount, new[] { 1, 3, 5, 7, 10 }); bills += box.amount; }
			else { Assert.InRange(box.amount, 1, 5); owned[(int)box.item] += box.amount; }
		}
		Assert.Equal(5, seen.Count);
		Assert.Equal(coins, GameData.LoadCoin());
		Assert.Equal(bills, GameData.LoadBill());
		Assert.Equal(new[] { owned[0], owned[1], owned[2] }, new[] { GameData.LoadImpulses(), GameData.LoadShields(), GameData.LoadFullMultiplys() });
	}

	// Short of coins for a character (2000, with 1500 saved): a pack that covers the price is offered (here the store
	// is out of reach, so the message says so); when no pack would cover it, nothing is shown.
	[Theory]
	[InlineData(new[] { 100, 200, 600 }, true)]
	[InlineData(new[] { 100, 200, 300 }, false)]
	public void PackOfferOnlyWhenAPackCoversThePrice(int[] packs, bool offered)
	{
		Played(() => { GameData.SaveCoin(1500); });
		Launch();
		ShopCharacter.instance.buyCoinsAmount = packs;
		Do("swipe right");
		Assert.Equal("2000 coins", Label("CarPrice"));
		Do("tap MMBuyCar");
		Assert.Equal(offered ? 1 : 0, AndroidPopup.open.Count);
		if (offered) Assert.Contains("You need 500 more coins", AndroidPopup.open[0].message);
		Assert.Equal(1500, GameData.LoadCoin());
		Assert.False(GameData.LoadUnlockCar(1));
	}

	// After the free revival, one costs saveMeCount + 1 bills (4 paid before: 5), paid from the saved bills first,
	// then from the run's; each paid one raises the next cost. (Free first, and too few bills: Job13.)
	[Theory]
	[InlineData(3, 0, 2)]
	[InlineData(10, 5, 4)]
	public void SaveMeCostPaidFromSavedThenRunBills(int saved, int savedAfter, int runAfter)
	{
		Played(() => { GameData.SaveBill(saved); GameData.SaveUsedSaveMe(true); });
		Launch();
		Play();
		GameAttribute ga = GameAttribute.gameAttribute;
		ga.bill = 4;
		ga.saveMeCount = 4;
		ga.life = 0;
		Do("wait 1");
		Assert.Equal("5 bills", Label("SaveMeCost"));
		Do("tap GPSaveMe");
		Assert.False(Visible("GPSaveMe"));
		Assert.Equal(1, ga.life);
		Assert.Equal(savedAfter, GameData.LoadBill());
		Assert.Equal(runAfter, ga.bill);
		Assert.Equal(6, GameController.instace.GetSaveMeCost());
	}

	// Speed rises a step each speedAddEveryDistance up to speedMax, not while a side hit slows the run, and a sprint
	// may pass the cap. Achievements already reached (the saved index) are not sent again.
	[Fact]
	public void SpeedRiseCapAndAchievementIndex()
	{
		Played(() => { GameData.SavePlayerAchievements(1); GameData.SavePlayerConnected(true); });
		Launch();
		GameController gc = GameController.instace;
		gc.newEnemyOdds = 0;
		gc.speedAddEveryDistance = 4;
		gc.speedMax = 13.5f;
		Play(0.1f);
		GameAttribute ga = GameAttribute.gameAttribute;
		Do("wait 1.5");
		Assert.Equal(13.5f, ga.speed);
		ga.SideHit();
		Do("wait 0.7");
		Assert.Equal(10.8f, ga.speed, 3);
		ga.RestoreSideHit();
		gc.GetPlayerController().Nitro();
		Do("wait 0.7");
		Assert.Equal(23.5f, ga.speed, 3);
		Assert.Equal(13.5f, ga.GetSpeedWithoutEffects(), 3);

		AlleTro.Bridge.shown.Clear();
		ga.distance = 10000;
		Do("wait 0.1");
		Assert.Equal(new[] { "achievement: achievement_regular_horse" }, AlleTro.Bridge.shown.Where(s => s.StartsWith("achievement")));
		Assert.Equal(2, GameData.LoadPlayerAchievements());
		ga.distance = 2000000;
		Do("wait 0.1");
		Assert.Equal(4, AlleTro.Bridge.shown.Count(s => s.StartsWith("achievement")));
		Assert.Equal(5, GameData.LoadPlayerAchievements());
	}

	// One police car may run from the start and one more after each race time that moreEnemiesTimeMin/Max draw:
	// the scene holds a car for each, and the run goes on once all of them are in.
	[Fact]
	public void APoliceCarMoreAfterEachRaceTime()
	{
		Played();
		Launch();
		GameController gc = GameController.instace;
		gc.moreEnemiesTimeMin = gc.moreEnemiesTimeMax = new[] { 3f, 4f, 5f };
		Play(0.1f);
		gc.newEnemyOdds = 100;
		gc.GetPlayerController().Impulse();
		var ran = new HashSet<ControllerEnemyRandom>();
		for (int n = 0; n < 70; n++)
		{
			Do("wait 0.1");
			ran.UnionWith(gc.GetEnemyRandomController().Where(c => c.IsRunning()));
		}
		Assert.Equal(4, ran.Count);
		float distance = GameAttribute.gameAttribute.distance;
		Do("wait 0.5");
		Assert.True(GameAttribute.gameAttribute.distance > distance);
	}

	// Police cars enter on the right until the tutorial's "enemy" step is done, then on the left; after the
	// tutorial, on any of the three lanes; a car with another stopped just ahead moves to a free lane.
	// (The tutorial's order itself: Job15.)
	[Fact]
	public void PoliceLanesByTutorialStepThenAnyLaneAndDodging()
	{
		Launch();
		GameController gc = GameController.instace;
		gc.newEnemyOdds = 0;
		Do("tap MMNext", "wait 4");
		gc.TutorialStepDone("left");

		// As GameController brings them in (the first one is the one tried each time).
		foreach (GameObject o in PatternSystem.instance.GetEnemyRandom()) o.GetComponent<ControllerEnemyRandom>().Enable();
		ControllerEnemyRandom car = PatternSystem.instance.GetEnemyRandom()[0].GetComponent<ControllerEnemyRandom>();
		Func<float> spawn = () =>
		{
			car.Enable();
			Assert.True(car.Run());
			float x = car.transform.position.x;
			Assert.Equal(x < 0 ? Controller.Position.Left : x > 0 ? Controller.Position.Right : Controller.Position.Middle, car.GetPositionStand());
			car.Disable();
			return x;
		};
		Assert.Equal(1.8f, spawn());
		foreach (string step in new[] { "right", "jump", "roll", "shield" }) gc.TutorialStepDone(step);
		Assert.Equal(1.8f, spawn());
		gc.TutorialStepDone("enemy");
		Assert.Equal(-1.8f, spawn());
		gc.TutorialStepDone("nitro");
		Do("wait 3.2");
		Assert.False(gc.IsDoingTutorial());
		var lanes = new HashSet<float>();
		for (int n = 0; n < 30; n++) lanes.Add(spawn());
		Assert.Equal(new[] { -1.8f, 0f, 1.8f }, lanes.OrderBy(x => x));

		// A car with a stopped car just ahead in its lane moves to the free middle lane.
		car.randomMoves = false;
		do { car.Disable(); car.Enable(); } while (!car.Run() || car.transform.position.x != -1.8f);
		ControllerEnemyRandom stopped = PatternSystem.instance.GetEnemyRandom()[1].GetComponent<ControllerEnemyRandom>();
		stopped.transform.position = new Vector3(-1.8f, car.transform.position.y, car.GetBoxMax().z + 3.5f + stopped.transform.position.z - stopped.GetBoxMin().z);
		Do("wait 0.5");
		Assert.Equal(Controller.Position.Middle, car.GetPositionStand());
		Assert.Equal(0f, car.transform.position.x, 2);
	}

	// A crossing picks any of the scene's stops each time it is laid, forgetting the last one's progress; of its
	// traffic, the vehicle nearest the border of its side (stop[0] for right-going, stop[1] for left-going) stops.
	[Fact]
	public void CrossingStopChoice()
	{
		Launch();
		GameController gc = GameController.instace;
		Building b = PatternSystem.instance.crossBlocks[0];
		var chosen = new HashSet<GameController.CrossStop>();
		for (int n = 0; n < 40; n++) { b.Enable(); chosen.Add(b.GetStop()); }
		Assert.Equal(gc.crossStops.Length, chosen.Count);

		b.SetStopRightDone(true);
		b.SetCrashed(true);
		gc.crossStops = new[] { new GameController.CrossStop { stop = new[] { 1, 2 } } };  // borders -0.9 and 0.9
		b.Enable();
		Assert.False(b.GetStopRightDone());
		Assert.False(b.GetCrashed());
		Assert.Null(b.GetRightItemToStop());

		foreach (bool right in new[] { true, false })
		{
			float dir = right ? 1 : -1;
			List<Item> cars = b.GetItems().Where(i => i.typeItem == Item.TypeItem.Cross_Moving_Obstacle && i.LookRight(b.transform.forward, Vector3.right) == right).ToList();
			Assert.Equal(3, cars.Count);
			// Fronts 0.9 past the border, 2.1 and 0.6 before it.
			float[] fronts = { 0f, -3f * dir, -1.5f * dir };
			for (int i = 0; i < 3; i++) cars[i].transform.position += new Vector3(fronts[i] - cars[i].GetCrossItemFront().x, 0, 0);
			foreach (Item car in cars)
			{
				if (right) b.SetRightItemToStop(car); else b.SetLeftItemToStop(car);
			}
			Assert.Same(cars[2], right ? b.GetRightItemToStop() : b.GetLeftItemToStop());
		}
	}
}
