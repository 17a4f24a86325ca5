using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The run jobs (7-15, 18), played through the example's commands. Where a test needs a pickup or a hit, it puts an
/// item of a track block in play right before the character instead of waiting for the track to bring one.
/// </summary>
public class RunJobTests : GameTest
{
	static GameController GC => GameController.instace;
	static GameAttribute GA => GameAttribute.gameAttribute;
	static Controller Player => GC.GetPlayerController();
	static int Num(string label) => int.Parse(Label(label));
	readonly HashSet<Item> used = new HashSet<Item>();

	// Launches with the tutorial and the first play over (and the test's own saved data), then menu, shop, run,
	// and waits out the countdown.
	void Play(int seed = 1, Action saved = null)
	{
		Played(saved);
		Launch(seed);
		Do("tap MMNext", "tap MMPlay", "wait 3.1");
	}

	// An item (by object name) of a block in play that this test has not used yet.
	Item Find(string name)
	{
		PatternSystem ps = PatternSystem.instance;
		return new[] { ps.startBlock }.Concat(ps.tutorialBlocks).Concat(ps.standardBlocks).Concat(ps.crossBlocks)
			.Where(b => b.buildingActive).SelectMany(b => b.GetItems()).First(i => i.name == name && used.Add(i));
	}

	// Puts the item in play `ahead` metres before the character, `x` beside its lane.
	static Item Put(Item it, float ahead, float x = 0)
	{
		it.Enable();
		Vector3 p = Player.transform.position;
		it.transform.position = new Vector3(p.x + x, it.transform.position.y, p.z + ahead);
		return it;
	}

	Item Put(string name, float ahead, float x = 0) { return Put(Find(name), ahead, x); }

	[Fact]
	public void Job07_RunCountsDownThenRunsOnStreamedTrackWithHud()
	{
		Played(() => GameData.SaveImpulses(1));
		Launch(6);
		Do("tap MMNext");
		Assert.True(Visible("Shop"));
		Do("tap MMPlay");
		Assert.True(Visible("Play"));
		Assert.Equal("3", Label("Countdown"));
		// Mistake: an item tapped during the countdown is not used (the run is still paused).
		Do("tap GPUseImpulse");
		Assert.Equal("1", Label("ImpulseAmount"));
		Assert.False(Player.IsImpulseActive());
		GC.speedAddEveryDistance = 30;
		Do("wait 3.1");
		Assert.False(Visible("Resume"));
		Assert.Equal("GO!", Label("GoText"));
		Do("wait 7");
		// The start block's coins in the middle lane, each worth scoreAddItem on top of the distance.
		int coins = Num("RunCoins");
		Assert.True(coins >= 4, "coins " + coins);
		Assert.True(Num("RunScore") > 80 + 100 * coins, "score " + Label("RunScore"));
		Assert.True(GA.speed > GA.startSpeed);
		Assert.Equal(GA.speed - GA.startSpeed, GC.GetSpeedTotalInc(), 2);
		// Passing the spawn check laid a fourth block ahead.
		PatternSystem ps = PatternSystem.instance;
		Assert.Equal(3, ps.standardBlocks.Concat(ps.crossBlocks).Count(b => b.buildingActive));
		// The tunnel's traffic overhead turns at the track's edge and comes back.
		Transform tunnel = Find("TunnelCar").transform;
		float x = tunnel.position.x;
		Do("wait 5");
		Assert.True(tunnel.position.x > x, "tunnel car at " + tunnel.position.x);
	}

	[Fact]
	public void Job08_SwipesChangeLaneJumpAndRollAndTheChaserFollows()
	{
		Play(9);
		Do("wait 2");
		ControllerEnemyFollow chaser = GC.GetEnemyFollowController();
		Assert.True(chaser.IsRunning());
		Do("swipe left", "wait 0.3");
		Assert.Equal(GC.GetLeftLaneX(), Player.transform.position.x, 2);
		// The chaser, right behind, changes lane where the character did.
		Do("wait 0.5");
		Assert.Equal(GC.GetLeftLaneX(), chaser.transform.position.x, 2);
		// Mistake: a swipe left in the left lane keeps the character on the road.
		Do("swipe left", "wait 0.3");
		Assert.Equal(GC.GetLeftLaneX(), Player.transform.position.x, 2);
		Do("swipe right", "wait 0.3");
		Assert.Equal(GC.GetMiddleLaneX(), Player.transform.position.x, 2);
		Do("swipe up");
		Assert.True(Player.transform.position.y > 0.3f);
		Do("wait 1");
		Assert.Equal(0f, Player.transform.position.y, 2);
		// Rolling passes under a fence.
		Put("RollFence", 6);
		Do("swipe down", "wait 1");
		Assert.Equal(1, Missions.instance.playerRollFences);
		Assert.Equal(1, GA.life);
	}

	[Fact]
	public void Job09_PowerUpsMultiplyPullCoinsAndSprintThroughObstacles()
	{
		Play();
		Do("wait 2");
		Put("Multiply", 5);
		Do("wait 0.6");
		Assert.True(Player.IsMultiplyActive());
		int score = Num("RunScore");
		Do("wait 1");
		Assert.True(Num("RunScore") - score >= 2 * GA.speed * 0.95f, "score " + score + " -> " + Label("RunScore"));

		Put("Magnet", 5);
		Do("wait 0.6");
		Assert.True(Player.magnet.activeSelf);
		int coins = Num("RunCoins");
		Item coin = Put("Coin", 8, 1.8f);
		Do("wait 1");
		Assert.False(coin.itemActive);
		Assert.True(Num("RunCoins") > coins);

		float speed = GA.speed;
		Put("Nitro", 5);
		Do("wait 0.5");
		Assert.True(Player.IsSprintActive());
		Assert.Equal(speed + Player.nitroSpeed, GA.speed, 2);
		// Mistake: a second nitro while sprinting does not add its boost again.
		Put("Nitro", 6);
		Do("wait 0.5");
		Assert.Equal(speed + Player.nitroSpeed, GA.speed, 2);
		Item obstacle = Put("Obstacle", 6);
		Do("wait 0.5");
		Assert.False(obstacle.itemActive);
		Assert.Equal(1, GA.life);
		Assert.False(Visible("SaveMe"));
	}

	[Fact]
	public void Job10_SingleUseItemsSpendOneAndRunForTheirTime()
	{
		Play(1, () => { GameData.SaveImpulses(2); GameData.SaveShields(1); GameData.SaveFullMultiplys(1); });
		Do("wait 2");
		GC.impulseTime = 1;
		float speed = GA.speed;
		Do("tap GPUseImpulse");
		Assert.Equal("1", Label("ImpulseAmount"));
		Assert.Equal(speed + GC.impulseSpeed, GA.speed, 2);
		// Mistake: a second tap while the impulse runs uses nothing (its button waits).
		Assert.Contains("GPUseImpulse is disabled", Do("tap GPUseImpulse"));
		Assert.Equal("1", Label("ImpulseAmount"));
		Do("wait 1.2");
		Assert.False(Player.IsImpulseActive());
		Assert.Equal(speed, GA.speed, 2);

		Do("tap GPUseShield");
		Assert.Equal("0", Label("ShieldAmount"));
		Put("Obstacle", 5);
		Do("wait 0.6");
		// The shield took the front hit, and is spent by it.
		Assert.Equal(1, GA.life);
		Assert.False(Player.IsShieldActive());

		Do("tap GPUseFullMultiply");
		Assert.Equal("0", Label("FullMultiplyAmount"));
		int score = Num("RunScore");
		Do("wait 1");
		Assert.True(Num("RunScore") - score >= GC.fullMultiplyValue * GA.speed * 0.95f);
		Assert.Equal(new[] { 1, 0, 0 }, new[] { GameData.LoadImpulses(), GameData.LoadShields(), GameData.LoadFullMultiplys() });
	}

	[Fact]
	public void Job11_ASideHitSlowsAndBringsTheChaserASecondEndsTheRun()
	{
		Play();
		// The chaser of the run's start has dropped back.
		Do("wait 6");
		ControllerEnemyFollow chaser = GC.GetEnemyFollowController();
		Assert.False(chaser.IsRunning());
		float speed = GA.speed;
		// Mistake: a lane change into the side of an obstacle is forgiven once.
		Put("Obstacle", 1.5f, GC.GetLeftLaneX());
		Do("swipe left", "wait 0.3");
		Assert.Equal(1, GA.life);
		Assert.Equal(GC.GetMiddleLaneX(), Player.transform.position.x, 2);
		Assert.Equal(speed - GC.speedLessSideHit, GA.speed, 2);
		Assert.True(chaser.IsRunning());
		Assert.True(chaser.transform.position.z < Player.transform.position.z);
		// With the chaser close behind, a second side hit ends the run.
		Do("wait 1");
		Put("Obstacle", 1.5f, GC.GetLeftLaneX());
		Do("swipe left", "wait 1");
		Assert.Equal(0, GA.life);
		Assert.True(Visible("SaveMe"));
	}

	[Fact]
	public void Job12_PauseAndSuspendFreezeTheRunUntilACountdownResumesIt()
	{
		Play();
		Do("wait 1", "tap GPPause");
		Assert.True(Visible("Pause"));
		Assert.Equal(0f, AudioListener.volume);
		int score = Num("RunScore");
		Do("wait 1");
		Assert.Equal(score, Num("RunScore"));
		// Mistake: suspend is refused while paused (its button waits).
		Assert.Contains("GPSuspend is disabled", Do("tap GPSuspend"));
		Do("tap GPResume");
		Assert.False(Visible("Pause"));
		Assert.Equal("3", Label("Countdown"));
		Do("wait 3.1");
		Assert.False(Visible("Resume"));
		Do("wait 0.5");
		Assert.True(Num("RunScore") > score);

		// Put away (no frames run meanwhile), the run is suspended; back, a countdown resumes it.
		score = Num("RunScore");
		Do("background", "wait 1");
		Assert.True(GA.suspended && GA.pause);
		Do("foreground");
		Assert.Equal(score, Num("RunScore"));
		Assert.False(Visible("Suspended"));
		Assert.True(Visible("Resume"));
		Do("wait 3.5");
		Assert.True(Num("RunScore") > score);
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void Job13_DeathOffersSaveMeFreeThenForBillsElseTheRunEndsAndIsSaved()
	{
		Play();
		Do("wait 1");
		Put("Obstacle", 5);
		Do("wait 1");
		Assert.True(Visible("SaveMe"));
		Assert.Equal("free", Label("SaveMeCost"));
		Do("tap GPSaveMe");
		Assert.False(Visible("SaveMe"));
		Assert.True(GameData.LoadUsedSaveMe());
		int score = Num("RunScore");
		Do("wait 1");
		Assert.True(Num("RunScore") > score);

		Put("Obstacle", 5);
		Do("wait 1");
		Assert.Equal("1 bills", Label("SaveMeCost"));
		// Mistake: no bills for the second save me; the store is not available, a message says so while the
		// countdown waits.
		string shown = Do("tap GPSaveMe", "wait 6");
		Assert.Contains("popup: Not enough bills | You need 1 more bills.", shown);
		Assert.True(Visible("SaveMe"));
		Do("answer ok");
		Assert.True(Visible("Score"));
		int final = Num("FinalScore"), coins = Num("FinalCoins");
		Assert.True(final > 0);
		// Saved to the file: read back as a new launch would.
		Host.prefsFile = prefs;
		Assert.Equal(final, GameData.LoadHighScore());
		Assert.Equal(coins, GameData.LoadCoin());
	}

	[Fact]
	public void Job14_ScoreScreenSharesReplaysAndGoesHome()
	{
		Play();
		GC.saveMeTime = 1;
		Do("wait 1");
		Put("Obstacle", 5);
		Do("wait 1");
		// Mistake: pause is refused while the save-me offer is up.
		Assert.Contains("GPPause is disabled", Do("tap GPPause"));
		Do("wait 1.5");
		Assert.True(Visible("Score"));
		Assert.Contains("share: ", Do("tap ScoreShare"));
		Do("tap GPReplay", "wait 0.1");
		Assert.False(Visible("Score"));
		Assert.Equal("3", Label("Countdown"));
		Do("wait 4");
		Assert.True(Num("RunScore") > 0);

		Put("Obstacle", 5);
		Do("wait 3");
		Assert.True(Visible("Score"));
		Do("tap GPNext");
		Assert.True(Visible("InitialScreen"));
		Assert.False(Visible("Score"));

		Do("tap MMNext", "tap MMPlay", "wait 3.5", "tap GPPause", "tap GPHome");
		Assert.True(Visible("InitialScreen"));
		Assert.False(Visible("Play"));
		Assert.False(GA.isPlaying);
	}

	[Fact]
	public void Job15_TutorialPromptsEachStepInOrderAndIsSavedDoneAtTheEnd()
	{
		Launch();
		// The very first play starts the run from the initial screen.
		Do("tap MMNext");
		Assert.True(Visible("Play"));
		Do("wait 3.7");
		Assert.Equal("Swipe left to change lane", Label("Tutorial"));
		// Mistake: a step out of order is not taken.
		Do("swipe right", "wait 0.7");
		Assert.Equal("Swipe left to change lane", Label("Tutorial"));
		Do("swipe left", "wait 0.7");
		Assert.Equal("Swipe right to change lane", Label("Tutorial"));
		Do("swipe right", "wait 0.7");
		Assert.Equal("Swipe up to jump", Label("Tutorial"));
		Do("swipe up", "wait 1");
		Assert.Equal("Swipe down to roll", Label("Tutorial"));
		Do("swipe down", "wait 1", "tap GPUseShield");
		// The tutorial's shield is free.
		Assert.Equal("3", Label("ShieldAmount"));
		Assert.Equal(GC.GetTutorialStepInd("enemy"), GC.tutorialStep);
		// A police car comes alongside: the arrow points at it; swiping that way bumps it (then again with a nitro).
		// Each step's prompt shows, and a bump takes one step.
		foreach (string step in new[] { "enemy", "nitro" })
		{
			int index = GC.GetTutorialStepInd(step);
			GameObject arrow = GC.tutorialSteps[index].gui;
			bool prompted = false;
			for (int i = 0; i < 600 && GC.tutorialStep <= index; i++)
			{
				Do("wait 0.1");
				prompted |= arrow.activeSelf;
				if (arrow.activeSelf) Do("swipe " + (arrow.GetComponent<UISprite>().flip == UIBasicSprite.Flip.Nothing ? "right" : "left"));
			}
			Assert.True(prompted, step);
			Assert.Equal(index + 1, GC.tutorialStep);
		}
		Assert.True(GameData.LoadTutorial());
		Do("wait 3.5");
		Assert.False(GameData.LoadTutorial());
		Assert.False(GameData.LoadFirstPlay());
		Assert.Null(Label("Tutorial"));
	}

	[Fact]
	public void Job18_DailyMissionSymbolsAreMarkedWhenPickedUp()
	{
		Play(6, () =>
		{
			GameData.SaveTimeDailyMission(DateTime.Now.AddHours(2).Ticks);
			GameData.SaveDailyMissionReward(3);
			GameData.SaveDailyMissionSymbol1("1");
			GameData.SaveDailyMissionSymbol2("2");
			GameData.SaveDailyMissionSymbol3("3");
			GameData.SaveDailyMissionSymbol4("4");
			GameData.SaveDailyMissionSymbolDone1(true);
			GameData.SaveDailyMissionSymbolDone2(true);
			GameData.SaveDailyMissionSymbolDone3(true);
		});
		Do("wait 1");
		// Mistake: a symbol that is not in the mission marks nothing.
		Item symbol = Put("Symbol", 5);
		symbol.symbol = "7";
		Do("wait 0.6");
		Assert.False(symbol.itemActive);
		Assert.False(GameData.LoadDailyMissionSymbolDone4());
		Assert.False(Visible("RewardHud"));
		Put(symbol, 5).symbol = "4";
		Do("wait 0.6");
		Assert.True(GameData.LoadDailyMissionSymbolDone4());
		Assert.Equal("Daily mission complete!", Label("RewardHud"));
		Do("tap GPPause", "tap GPHome");
		Assert.True(Visible("DailyMissionAlert"));
		Do("tap OpenDailyMission");
		Assert.True(Visible("DoDailyMission"));
	}
}
