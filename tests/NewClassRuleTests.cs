using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the added game classes bring and the jobs rest on, where the job tests do not already go:
/// GameAttribute (side hit once, the save-me resets), Controller (the sprint boost of nitro and impulse, the save-me
/// wait), Item and PatternSystem (pickup counts, the time rules that fill a block, crossing stops, block recycling) and
/// GUIControllerGP (save-me countdown, resume countdown dropped on suspend, the version recorded on a first launch).
/// </summary>
public class NewClassRuleTests : GameTest
{
	static GameController GC => GameController.instace;
	static GameAttribute GA => GameAttribute.gameAttribute;
	static PatternSystem PS => PatternSystem.instance;
	static Controller Player => GC.GetPlayerController();

	// A player who has done the tutorial starts a run from the shop, with no police cars. When go is false it
	// returns during the start countdown (the run paused), else after it.
	void StartRun(Action saved = null, bool go = true)
	{
		Played(saved);
		Launch();
		PS.amountEnemyRandom = 0;
		Do("tap MMNext", "tap MMPlay");
		if (go) Do("wait 3.1");
	}

	// The first call leaves the track with its start block only; each call lays standard block INDEX next (the first
	// at z 80), at the given race time.
	static Building Lay(int index, float raceTime = -1)
	{
		List<Building> all = PS.standardBlocks.ToList();
		if (PS.blocksAhead != 1)
		{
			PS.blocksAhead = 1;
			PS.crossOdds = int.MaxValue;
			PS.ResetTrack();
		}
		PS.standardBlocks = new List<Building> { all[index] };
		if (raceTime >= 0) GC.raceTime = raceTime;
		PS.spawnCheck.isCollision = true;
		Host.Frame();
		PS.standardBlocks = all;
		return all[index];
	}

	static Item[] Items(Building b, Item.TypeItem type) => b.GetItems().Where(i => i.typeItem == type).ToArray();

	static void Teleport(float x, float z, Controller.Position lane)
	{
		Player.SetPositionStand(lane);
		Player.transform.position = new Vector3(x, 0, z);
	}

	/************ GameAttribute ************/

	[Fact]
	public void SideHitCountsOnce_SaveMeResetsLifeSpeedObstaclesAheadAndLane()
	{
		StartRun();
		GC.speedAddEveryDistance = 1;
		float s = GA.speed;
		GA.SideHit();
		GA.SideHit();
		Assert.Equal(s - GC.speedLessSideHit, GA.speed, 3);
		Player.Nitro();
		// What GameController.SaveMe relies on: life back, no slowdown (restored once), no boost; the obstacles near
		// the player out of play, those far ahead kept; the player back on its lane.
		GA.life = 0;
		GA.ResetAttributesSaveMe();
		GA.RestoreSideHit();
		Assert.Equal(1, GA.life);
		Assert.True(GA.SideHitRestored());
		Assert.Equal(s, GA.speed, 3);
		Assert.Equal(s, GA.GetSpeedWithoutEffects(), 3);
		Building b = Lay(0);
		Teleport(0.7f, 90, Controller.Position.Right);
		Player.transform.position += Vector3.up * 2;
		Item[] obstacles = Items(b, Item.TypeItem.Obstacle);
		GA.ResetSceneElements();
		foreach (Item o in obstacles)
			Assert.Equal(o.GetBoxMin().z > 90 + GA.clearAhead, o.itemActive);
		Assert.Contains(obstacles, o => o.itemActive);
		GA.ResetController();
		Assert.Equal(new Vector3(1.8f, GC.posStartSaveMe.y, 90 + GC.posStartSaveMe.z), Player.transform.position);
		Do("wait 0.5");
		Assert.True(GA.speed > s); // restored: the speed rises again
	}

	/************ Controller ************/

	// The sprint's boost is the larger of the running nitro's and impulse's, from the moment either ends.
	[Fact]
	public void SprintBoostFollowsWhicheverOfNitroAndImpulseStillRuns()
	{
		StartRun();
		GC.nitroTimeFactor = 0.25f;
		GC.impulseTime = 3;
		Controller c = Player;
		c.Nitro();
		c.Impulse();
		Assert.Equal(c.nitroSpeed, GA.speed - GA.GetSpeedWithoutEffects(), 3);
		Do("wait 1.2");
		Assert.Equal(GC.impulseSpeed, GA.speed - GA.GetSpeedWithoutEffects(), 3);
		Do("wait 2");
		Assert.False(c.IsSprintActive());
		Assert.Equal(0, GA.speed - GA.GetSpeedWithoutEffects(), 3);
	}

	[Fact]
	public void SaveMeScreenCountsDown_WithNoVideoToWatchTheWaitGoesOnAndTheRunEnds()
	{
		StartRun();
		Item obstacle = Items(Lay(0), Item.TypeItem.Obstacle).First(o => o.transform.position.x == 0);
		Teleport(0, obstacle.GetBoxMin().z - 3, Controller.Position.Middle);
		for (int i = 0; i < 60 && !Visible("SaveMe"); i++) Host.Frame();
		// It opens with its cost and countdown filled.
		Assert.Equal(("free", "5"), (Label("SaveMeCost"), Label("SaveMeCountdown")));
		Do("wait 2.5");
		Assert.Equal("3", Label("SaveMeCountdown"));
		// No video is available: a message says so, and unlike a bill purchase it does not hold the countdown.
		Do("tap GPSaveMeVideo", "wait 1");
		Assert.NotEmpty(AndroidPopup.open);
		Assert.Equal("2", Label("SaveMeCountdown"));
		Do("wait 2");
		Assert.False(Visible("GPSaveMe"));
		Assert.True(Visible("GPReplay"));
		Assert.Equal(0, GA.life);
	}

	/************ Item and PatternSystem ************/

	[Fact]
	public void PickupsCountForTheRunAndMissions_DoubleCoinsDoublesTheRunsCoins_TheChaserOnlyTakesThem()
	{
		StartRun(() => GameData.SaveCoinsx2(true), go: false);
		Building b = Lay(0);
		Item Take(Item it) { it.Enable(); it.ItemGet(Player); Assert.False(it.itemActive); return it; }
		Item[] coins = Items(b, Item.TypeItem.Coin);
		Take(coins[0]);
		Assert.Equal((2, 1, 100f), (GA.coin, Missions.instance.coin, GA.distance));
		GC.coinsx2 = false;
		Take(coins[1]);
		Take(Items(b, Item.TypeItem.CoinBag)[0]);
		Assert.Equal((13, 12), (GA.coin, Missions.instance.coin));
		Take(Items(b, Item.TypeItem.Bill)[0]);
		Assert.Equal((1, 1, 400f), (GA.bill, Missions.instance.bill, GA.distance));
		// The chaser takes a coin out of play; the run gets nothing.
		coins[2].Enable();
		coins[2].ItemGet(GC.GetEnemyFollowController());
		Assert.False(coins[2].itemActive);
		Assert.Equal((13, 400f), (GA.coin, GA.distance));
	}

	[Fact]
	public void TimeRulesDecideWhichPickupsALaidBlockHolds()
	{
		StartRun(go: false);
		DailyMission d = DailyMission.instance;
		d.CompleteSymbol(d.GetSymbol1());
		d.CompleteSymbol(d.GetSymbol2());
		d.CompleteSymbol(d.GetSymbol3());
		Item.TypeItem[] powers = { Item.TypeItem.CoinBag, Item.TypeItem.Nitro, Item.TypeItem.Magnet, Item.TypeItem.Multiply };
		Func<Building, Item[]> on = b => b.GetItems().Where(i => i.itemActive).ToArray();
		Func<Building, Item[]> powerOn = b => on(b).Where(i => powers.Contains(i.typeItem)).ToArray();

		// Early in a run: no bill, no falling obstacle, no coins up in the air; the power-up spot can only hold a
		// coin bag (nitro, magnet and multiply have their own later start).
		Building b2 = Lay(2, 10);
		Assert.DoesNotContain(on(b2), i => i.HasObstacleFall() || i.transform.localPosition.y > 1.5f);
		Assert.Equal(new[] { Item.TypeItem.CoinBag }, powerOn(b2).Select(i => i.typeItem));
		// A symbol of the daily mission that is still missing; the next one and the next power-up wait their time.
		Building b4 = Lay(4, 12);
		Item symbol = Items(b4, Item.TypeItem.Symbol)[0];
		Assert.True(symbol.itemActive);
		Assert.Equal(d.GetSymbol4(), symbol.symbol);
		Assert.Empty(powerOn(b4));
		Assert.False(Items(Lay(1, 14), Item.TypeItem.Symbol)[0].itemActive);

		// Later: a bill (odds 1 in 1 here) and then none until billMinTime has passed; coins up in the air.
		GC.billOdds = 1;
		Building b0 = Lay(0, 100);
		Assert.True(Items(b0, Item.TypeItem.Bill)[0].itemActive);
		Assert.Contains(on(b0), i => i.typeItem == Item.TypeItem.Coin && i.transform.localPosition.y > 1.5f);
		Assert.Single(powerOn(b0));
		Building b5 = Lay(5, 101);
		Assert.False(Items(b5, Item.TypeItem.Bill)[0].itemActive);
		Assert.Empty(powerOn(b5));
		Assert.True(Items(Lay(3, 100 + GC.billMinTime + 1), Item.TypeItem.Bill)[0].itemActive);
	}

	[Fact]
	public void CrossingTrafficStopsAtTheChosenBordersOnlyWhileThePlayerIsNear()
	{
		StartRun();
		PS.blocksAhead = 1;
		PS.ResetTrack();
		PS.crossOdds = 1;
		PS.spawnCheck.isCollision = true;
		Host.Frame();
		Building cross = PS.crossBlocks.First(b => b.buildingActive);
		GA.speed = 0; // the player stands where it is put
		Teleport(0, cross.GetCrossMin().z - GC.nearCrossDistBefore - 10, Controller.Position.Middle);
		Do("wait 2");
		Assert.False(cross.GetStopRightDone() || cross.GetStopLeftDone());
		Teleport(0, cross.GetCrossMin().z - GC.nearCrossDistBefore + 5, Controller.Position.Middle);
		Do("wait 3");
		float[] borders = GC.GetCrossBorders();
		int[] stop = cross.GetStop().stop;
		Assert.True(cross.GetStopRightDone() && cross.GetStopLeftDone());
		Assert.Equal(borders[stop[0]], cross.GetRightItemToStop().GetCrossItemFront().x, 2);
		Assert.Equal(borders[stop[1]], cross.GetLeftItemToStop().GetCrossItemFront().x, 2);
		// No vehicle stands in the lanes between the two borders.
		foreach (Item car in Items(cross, Item.TypeItem.Cross_Moving_Obstacle))
			Assert.True(car.GetBoxMax().x <= borders[stop[0]] + 0.01f || car.GetBoxMin().x >= borders[stop[1]] - 0.01f, car.GetBoxMin().x + ".." + car.GetBoxMax().x);
		Assert.Equal(1, GA.life);
	}

	[Fact]
	public void BlocksBehindTheCameraLeaveThePlay_AfterARunTheTrackStartsOver()
	{
		StartRun();
		Player.Impulse(); // sprints through what lies ahead
		Do("wait 6");
		float cameraZ = GC.cameraFol.transform.position.z;
		List<Building> blocks = PS.standardBlocks.Concat(PS.crossBlocks).Append(PS.startBlock).ToList();
		Assert.False(PS.startBlock.buildingActive);
		Assert.All(blocks.Where(b => b.buildingActive), b => Assert.True(b.transform.position.z + PS.blockLength >= cameraZ));
		Do("tap GPPause", "tap GPHome");
		Assert.DoesNotContain(blocks, b => b.buildingActive);
		Do("tap MMNext", "tap MMPlay");
		Assert.True(PS.startBlock.buildingActive);
		Assert.Equal(PS.trackStart, PS.startBlock.transform.position.z);
		Assert.Equal(PS.blocksAhead, blocks.Count(b => b.buildingActive));
		Assert.Equal(PS.trackStart + PS.spawnCheck.nextPos, PS.spawnCheck.transform.position.z);
	}

	/************ GUIControllerGP ************/

	[Fact]
	public void PuttingTheAppAwayMidCountdown_ComingBackStartsAFreshOne()
	{
		StartRun();
		Do("tap GPPause", "tap GPResume", "wait 1.1");
		Assert.Equal("2", Label("Countdown"));
		Do("background", "wait 5", "foreground");
		Assert.Equal("3", Label("Countdown"));
		Do("wait 2.5");
		Assert.True(GA.pause);
		Do("wait 0.6");
		Assert.False(Visible("Resume") || GA.pause);
		Assert.Contains("GPPause", Do("screen"));
	}

	[Fact]
	public void TheFirstLaunchRecordsTheVersion_SoTheNextShowsNoNews()
	{
		Launch();
		Assert.False(Visible("News"));
		Assert.Equal(AppEventHandler.bundleVersion, GameData.LoadBundleVersion());
		Launch();
		Assert.False(Visible("News"));
	}
}
