/*
 * Drives the menu, shop, options and phone features end to end. Each test writes saved data with
 * Played or Saved, launches, sends Driver commands through Do, and then checks on-screen labels,
 * the newest popup, saved values and the platform calls recorded in Bridge.shown. Store, video and
 * sign-in outcomes that the commands alone cannot produce are injected with the Bridge.Raise
 * calls. Popups stay in AndroidPopup.open until an "answer" command closes them, so each test
 * answers its popups before it taps on.
 */
using System;
using AlleTro;
using UnityEngine;
using Xunit;

/// <summary>The menu, shop and phone jobs (1-6, 16, 17, 19-22), each through the Driver with one harmless mistake.</summary>
public class MenuJobTests : GameTest
{
	/// <summary>
	/// Prefix of the store product ids; the tests append a product's suffix to match what Bridge
	/// records and to name the product in the Raise calls.
	/// </summary>
	const string Ids = "com.calvonia.championsridingtrails.";

	/// <summary>The newest open popup as "title | message", or null.</summary>
	static string Popup()
	{
		// [^1] is the last element, so with several popups open only the newest is read; an empty
		// list gives null instead of throwing.
		return AndroidPopup.open.Count == 0 ? null : AndroidPopup.open[^1].title + " | " + AndroidPopup.open[^1].message;
	}

	[Fact]
	public void Job01_LaunchShowsSavedStateMusicDueRewardAndNews()
	{
		// The reward time is 30 hours back, so a daily reward is expected at launch, and the saved
		// bundle version 1.6.0 makes the 1.7.0 news panel appear.
		Played(() =>
		{
			GameData.SaveCoin(1234); GameData.SaveBill(56); GameData.SaveHighScore(789); GameData.SaveSound(false);
			GameData.SaveBundleVersion("1.6.0");
			PlayerPrefs.SetString("DailyRewardTime", "" + DateTime.UtcNow.AddHours(-30).Ticks);
		});
		// Building the scene by hand instead of Launch lets the test tap before any frame runs;
		// Bridge and the popup list are cleared first so that records from earlier tests in the
		// shared world do not count here.
		Bridge.Reset();
		AndroidPopup.open.Clear();
		GameScene.Build();
		// Mistake: Next tapped before the first frame, while loading is not complete: ignored.
		Assert.Equal("", Driver.Tap("MMNext"));
		Do("wait 0.5");
		Assert.True(Visible("InitialScreen"));
		Assert.False(Visible("Shop") || Visible("Play"));
		Assert.Equal("1234", Label("TotalCoins"));
		Assert.Equal("56", Label("TotalBills"));
		Assert.Equal("789", Label("HighScore"));
		Assert.Equal("off", Label("Sound"));
		// With sound off the listener is paused rather than the music stopped, which is why
		// isPlaying is still expected to be true.
		Assert.True(AudioListener.pause);
		Assert.Equal("English", Label("Language"));
		Assert.True(SoundManager.instance.musicSound.isPlaying);
		Assert.Equal("day 1", Label("DailyRewardDay"));
		Assert.Equal("What's new in version 1.7.0", Label("NewsText"));
		Do("tap CloseNews");
		Assert.False(Visible("News"));
		// Closing the news records the running version, so the next launch has nothing new to
		// show.
		Assert.Equal("1.7.0", GameData.LoadBundleVersion());
	}

	[Fact]
	public void Job02_BrowseCharactersNextOpensShopBackReturns()
	{
		// Only character 2 is unlocked. One swipe right shows character 1 with its price, and a
		// second swipe reaches Tiger, which is selectable.
		Played(() => GameData.SaveUnlockCar(true, 2));
		Launch();
		Do("swipe right");
		Assert.Equal("2000 coins", Label("CarPrice"));
		// Mistake: Next on a locked character: it is not offered, the screen stays.
		Assert.Equal("MMNext is not on screen\n", Do("tap MMNext"));
		Do("swipe right");
		Assert.Equal("Tiger", Label("Character"));
		Assert.Null(Label("CarPrice"));
		Do("tap MMNext");
		Assert.True(Visible("Shop"));
		// The selection is saved as the character's index: 2 after two swipes right.
		Assert.Equal(2, PlayerPrefs.GetInt("SelectPlayer"));
		Do("tap MMBack");
		Assert.True(Visible("InitialScreen"));
		Assert.False(Visible("Shop"));

		// On the very first play Next starts the run at once.
		Saved(() => GameData.SaveFirstPlay(true));
		// Saved resets the host before writing, so this launch starts from the first-play flag
		// alone and not from the data of the first half.
		Launch();
		Do("tap MMNext");
		Assert.True(Visible("Play"));
		Assert.False(Visible("Shop"));
	}

	[Fact]
	public void Job03_BuyCharactersWithCoinsBillsOrStore()
	{
		Played(() => { GameData.SaveCoin(2500); GameData.SaveBill(10); });
		Launch();
		Do("swipe right", "tap MMBuyCar");
		// 2500 coins less the 2000 paid for character 1 leaves 500; the bills are untouched.
		Assert.Equal("500", Label("TotalCoins"));
		Assert.True(Visible("MMNext"));
		Assert.True(GameData.LoadUnlockCar(1));
		// Mistake: too few bills for Tiger (30): the pack can't be offered without a store.
		Do("swipe right");
		Assert.Equal("30 bills", Label("CarPrice"));
		Do("tap MMBuyCar");
		// 20 is Tiger's 30 bills less the 10 owned. Answering the popup buys nothing, so both the
		// unlock and the bill count stay as they were.
		Assert.Equal("Not enough bills | You need 20 more bills. The store is not available right now. Try again later.", Popup());
		Do("answer ok");
		Assert.False(GameData.LoadUnlockCar(2));
		Assert.Equal("10", Label("TotalBills"));
		Do("swipe right");
		Assert.Equal("1,99 EUR", Label("CarPrice"));
		// A character priced in money goes to the store under its product id; Bridge records the
		// attempt as billing unavailable, and the character stays locked.
		Do("tap MMBuyCar");
		Assert.Contains("purchase: " + Ids + "fourthplayer (billing unavailable)", Bridge.shown);
		Assert.Equal("Store not available | In-app purchases are not available on this device.", Popup());
		Assert.False(GameData.LoadUnlockCar(3));
	}

	[Fact]
	public void Job04_UpgradesPaidShownRefusedAtTopAndLengthenPowerUps()
	{
		Played(() => { GameData.SaveCoin(1000); GameData.SaveBill(50); GameData.SaveMagnetLevel(4, 0); });
		Launch();
		Do("tap MMNext");
		Assert.Equal("0/4", Label("NitroLevel"));
		Assert.Equal("250 coins", Label("NitroCost"));
		// 1000 coins less 250 for nitro and 300 for the score multiplier leaves 450; the next
		// levels are shown at 750 and 900.
		Do("tap MMUpgradeNitro", "tap MMUpgradeMultScore");
		Assert.Equal("1/4", Label("NitroLevel"));
		Assert.Equal("750 coins", Label("NitroCost"));
		Assert.Equal("1/4", Label("MultScoreLevel"));
		Assert.Equal("900 coins", Label("MultScoreCost"));
		Assert.Equal("450", Label("TotalCoins"));
		Assert.Equal(1, GameData.LoadNitroLevel(0));
		// Mistake: an upgrade at the top level is refused, nothing is paid.
		Assert.Equal("max", Label("MagnetCost"));
		Do("tap MMUpgradeMagnet");
		Assert.Equal("4/4", Label("MagnetLevel"));
		Assert.Equal("50", Label("TotalBills"));
		Assert.Empty(AndroidPopup.open);
		// Nitro level 1 lasts 5 s instead of 4.
		Do("tap MMPlay", "wait 3.2");
		GameController.instace.GetPlayerController().Nitro();
		Do("wait 4.5");
		Assert.True(GameController.instace.GetPlayerController().IsSprintActive());
	}

	[Fact]
	public void Job05_BuySingleUseItemsAndOpenAMagicBox()
	{
		Played(() => { GameData.SaveCoin(1500); GameData.SaveBill(3); });
		Launch();
		// Impulse and shield together cost 700 coins, leaving 800.
		Do("tap MMNext", "tap MMShowSingleUseItems", "tap MMBuyImpulse", "tap MMBuyShield");
		Assert.Equal("1", Label("ImpulseOwned"));
		Assert.Equal("1", Label("ShieldOwned"));
		Assert.Equal("800", Label("TotalCoins"));
		// Mistake: a full multiply costs 5 bills, there are 3.
		Do("tap MMBuyFullMultiply");
		Assert.StartsWith("Not enough bills | You need 2 more bills.", Popup());
		Do("answer ok");
		Assert.Equal("0", Label("FullMultiplyOwned"));
		Do("tap MMBuyBox");
		Assert.True(Visible("BoxScreen"));
		// Splitting at the first space only keeps the prize kind whole even if it has several
		// words.
		string[] prize = Label("BoxPrize").Split(' ', 2);
		int amount = int.Parse(prize[0]);
		// The box takes 500 coins (800 before, 300 after). The earlier buys left 3 bills, 1
		// impulse, 1 shield and no full multiply, so subtracting those bases gives what the box
		// added of the kind the label names. Any other kind is counted as full multiplies.
		int got = prize[1] switch
		{
			"coins" => GameData.LoadCoin() - 300, "bills" => GameData.LoadBill() - 3, "impulses" => GameData.LoadImpulses() - 1,
			"shields" => GameData.LoadShields() - 1, _ => GameData.LoadFullMultiplys()
		};
		Assert.Equal(amount, got);
	}

	[Fact]
	public void Job06_FreeCoinsAndStoreProductsAnswerUnpaid()
	{
		Played();
		Launch();
		Do("tap MMNext", "tap MMFreeCoins");
		Assert.Equal("No video | There is no video available right now. Try again later.", Popup());
		Do("answer ok", "tap MMNoAds");
		Assert.Contains("purchase: " + Ids + "noads (billing unavailable)", Bridge.shown);
		Assert.Equal("Store not available | In-app purchases are not available on this device.", Popup());
		Do("answer ok");
		Assert.False(GameData.LoadNoAds());
		Assert.Equal("remove ads", Label("NoAdsShop"));
		// The store reports a successful purchase (the test's own call).
		Bridge.RaiseTransactionComplete("purchased", Ids + "noads", "", true);
		// The purchased event alone is enough to save no ads and change the shop text, with no
		// store call behind it.
		Assert.True(GameData.LoadNoAds());
		Assert.Equal(ShopCharacter.textPurchased, Label("NoAdsShop"));
		// A purchased no-ads button is disabled, so the Driver refuses the tap instead of reaching
		// the store again.
		Assert.Equal("MMNoAds is disabled\n", Do("tap MMNoAds"));

		Do("tap OpenCoinsAndBills");
		Assert.Equal("5000 coins", Label("PackCoinsAmount2"));
		Do("tap PackCoins2");
		Assert.Contains("purchase: " + Ids + "pileofcoins (billing unavailable)", Bridge.shown);
		Do("answer ok");
		// The failed store call grants nothing: coins stay at 0 until the product-consumed event
		// arrives.
		Assert.Equal("0", Label("TotalCoins"));
		Bridge.RaiseProductConsumed(true, Ids + "pileofcoins", "");
		// Coins are granted on consumption, 0 before and 5000 after, and are both shown and saved.
		Assert.Equal("5000", Label("TotalCoins"));
		Assert.Equal(5000, GameData.LoadCoin());
	}

	[Fact]
	public void Job16_MissionsListedBoughtAndCompletedInARun()
	{
		// Mission indices in saved data start at 0 and labels at 1: mission 2 saved done is shown
		// as Mission3, and LoadMissionDone(0) below reads Mission1.
		Played(() => { GameData.SaveCoin(600); GameData.SaveMissionDone(2, true); GameData.SaveFullMultiplys(1); });
		// The texts' sheet lists another term before the missions.
		var terms = I2.Loc.LocalizationManager.Sources[0].mTerms;
		// The last term moves to the front of the first source for the launch and the missions
		// panel, then goes back. The mission labels checked below stay right only if they are
		// looked up by term rather than by position.
		var other = terms[terms.Count - 1];
		terms.Remove(other);
		terms.Insert(0, other);
		Launch();
		Do("tap OpenMissions");
		terms.Remove(other);
		terms.Add(other);
		Assert.Equal("Run 200 m in one run", Label("Mission1"));
		Assert.Equal("Jump off a ramp in one run (done)", Label("Mission3"));
		Assert.Equal("500 coins", Label("MissionPrice2"));
		Assert.Equal("x1", Label("ScoreMultiplier"));
		Do("tap MMBuyMission2");
		Assert.Equal("Collect 10 coins in one run (done)", Label("Mission2"));
		// Mission2 cost 500 of the 600 coins; Mission1 also costs 500, hence the 400 missing
		// below.
		Assert.Equal("100", Label("TotalCoins"));
		// Mistake: too few coins for the first mission.
		Do("tap MMBuyMission1");
		Assert.StartsWith("Not enough coins | You need 400 more coins.", Popup());
		Do("answer ok", "tap CloseMissions");
		Assert.False(GameData.LoadMissionDone(0));
		// The run does the 200 m (full multiply: five times as fast); the group is complete.
		Do("tap MMNext", "tap MMPlay", "wait 3.2", "tap GPUseFullMultiply", "wait 4");
		Assert.True(GameData.LoadMissionDone(0));
		Assert.Equal("score x2", Label("ScoreReward"));
	}

	[Fact]
	public void Job17_DailyRewardCollectedOnceNextOneNextDay()
	{
		// One reward was collected earlier and the last one was 25 hours ago, so the day-2 reward
		// of 250 coins is offered.
		Played(() => { GameData.SaveNumReward(1); PlayerPrefs.SetString("DailyRewardTime", "" + DateTime.UtcNow.AddHours(-25).Ticks); });
		Launch();
		Assert.Equal("day 2", Label("DailyRewardDay"));
		Assert.Equal("250 coins", Label("DailyRewardPrize"));
		Do("tap DoDailyReward");
		Assert.Equal("250", Label("TotalCoins"));
		// Mistake: collecting it again: the offer is gone.
		Assert.Equal("DoDailyReward is not on screen\n", Do("tap DoDailyReward"));
		Assert.Equal(250, GameData.LoadCoin());
		// The collection just saved the current time, so a relaunch on the same file offers no
		// reward.
		Launch();
		Assert.Null(Label("DailyRewardDay"));
		// Only the reward time is rewritten, again 25 hours back. The reward count saved by the
		// collection stays in the same file, so the offer moves on to day 3.
		Saved(() => PlayerPrefs.SetString("DailyRewardTime", "" + DateTime.UtcNow.AddHours(-25).Ticks));
		Launch();
		Assert.Equal("day 3", Label("DailyRewardDay"));
		Assert.Equal("1 bills", Label("DailyRewardPrize"));
	}

	[Fact]
	public void Job19_SoundAndLanguageAreSwitchedAndKept()
	{
		Played();
		Launch();
		Do("tap MMChangeLanguage", "tap MMSound");
		Assert.Equal("Spanish", Label("Language"));
		Assert.Equal("off", Label("Sound"));
		Assert.True(AudioListener.pause);
		// A relaunch on the same file reads back both switches, including the paused listener.
		Launch();
		Assert.Equal("Spanish", Label("Language"));
		Assert.Equal("off", Label("Sound"));
		Assert.True(AudioListener.pause);
		Do("tap OpenMissions");
		// The missions panel follows the saved language too.
		Assert.Equal("Corre 200 m en una carrera", Label("Mission1"));
		// Mistake: next language after the last one: back to the first.
		Do("tap CloseMissions", "tap MMChangeLanguage", "tap MMSound");
		Assert.Equal("English", Label("Language"));
		Assert.Equal("on", Label("Sound"));
		Assert.False(AudioListener.pause);
		Assert.True(GameData.LoadSound());
	}

	[Fact]
	public void Job20_OptionsCrossPromotionAndSocialButtons()
	{
		Played();
		Launch();
		Do("tap OpenOptions", "tap OMLeaderboard");
		// Without a sign-in, the leaderboard first asks to sign in.
		Assert.Equal("Sign in | Sign in to see the leaderboard?", Popup());
		// Mistake: not signed in and declining: no leaderboard.
		Do("answer no", "tap OMRateUs", "tap OMSendFeedback", "tap OMRestore");
		// Declining records no leaderboard call; the rate, feedback and restore taps that follow
		// are each checked on their own.
		Assert.DoesNotContain(Bridge.shown, s => s.StartsWith("leaderboard"));
		Assert.Contains("store page: rate", Bridge.shown);
		// The feedback mail's subject carries the platform and the version.
		Assert.Contains("mail: Feedback (ANDROID - V1.7.0) to support@studio.example", Bridge.shown);
		Assert.Equal("Restore failed | Your purchases could not be restored. Try again later.", Popup());
		Do("answer ok", "tap MMCrossPromotionDown", "tap FacebookButton");
		Assert.Contains("store page: com.example.skyrunner", Bridge.shown);
		Assert.Contains("page: https://www.facebook.com/examplestudio", Bridge.shown);
		Assert.False(Visible("FacebookButton"));
		// The social reward comes when the game returns from the background after the page was
		// opened: 200 coins from 0, with the button hidden.
		Do("background", "foreground");
		Assert.Equal("200", Label("TotalCoins"));
		// Offline: the page opens, but no reward on return and the button stays.
		Host.reachability = NetworkReachability.NotReachable;
		Do("tap TwitterButton", "background", "foreground");
		Assert.Contains("page: https://twitter.com/examplestudio", Bridge.shown);
		Assert.True(Visible("TwitterButton"));
		// Offline, the page still opens, but the coins stay at the 200 from the first reward.
		Assert.Equal(200, GameData.LoadCoin());
	}

	[Fact]
	public void Job21_BackKeyAsksToQuit()
	{
		Played();
		Launch();
		Do("key escape");
		Assert.Equal("Quit | Do you want to quit the game?", Popup());
		// Mistake: back pressed by accident, answered no: the game stays.
		Do("answer no");
		// Host.quitCalled records a quit request, so the test can check that none was made.
		Assert.False(Host.quitCalled);
		Assert.True(Visible("InitialScreen"));
		Do("key escape", "answer yes");
		Assert.True(Host.quitCalled);
	}

	[Fact]
	public void Job22_GameCenterSignInAndAdSoundListeners()
	{
		Played(() => GameData.SaveHighScore(12000));
		Launch();
		// With a saved high score of 12000, the sign-in reports one achievement and not the next.
		Bridge.RaiseGameCenterAuth(true);
		Assert.True(GameData.LoadPlayerConnected());
		Assert.Contains("achievement: achievement_regular_horse", Bridge.shown);
		Assert.DoesNotContain("achievement: achievement_fast_horse", Bridge.shown);
		// Mistake: Game Center holds a lower score: it is not taken, the local one is sent.
		Bridge.RaiseScoreLoaded(true, 5000);
		Assert.Equal("12000", Label("HighScore"));
		Assert.Contains("score: 12000 to LEADERBOARD_ID", Bridge.shown);
		// A remote score above the local one replaces the shown high score.
		Bridge.RaiseScoreLoaded(true, 20000);
		Assert.Equal("20000", Label("HighScore"));
		Do("tap OpenOptions", "tap OMLeaderboard");
		Assert.Contains("leaderboard: LEADERBOARD_ID", Bridge.shown);
		// A failed sign-in leaves the player signed out.
		Bridge.RaiseGameCenterAuth(false);
		Assert.False(GameData.LoadPlayerConnected());
		// The ad's audio start pauses the listener and its finish unpauses it, matching the game's
		// own sound pause.
		Bridge.RaiseAdDisplay("video", "audio_starting", "save-me");
		Assert.True(AudioListener.pause);
		Bridge.RaiseAdDisplay("video", "audio_finished", "save-me");
		Assert.False(AudioListener.pause);
	}
}
