using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every screen of the game over the scene's NGUI objects: the GameObject it sits on holds the panels as
/// children (menu, shop, popups, play HUD, pause, save me, score), which hold the labels and buttons. What is
/// shown is the panels' active flags; labels and panels are found by object name.
/// </summary>
public class GUIControllerGP : MonoBehaviour
{
	public static GUIControllerGP instance;

	public UILabel language;
	public UIButton[] buyMissionButtons;
	public GameObject[] buyCoinsButtons;
	public GameObject[] buyBillsButtons;
	public GameObject cameraScore;
	public GameObject goAnim;
	public GameObject panelPlay;
	public UIButton noAdsBttShop, noAdsBttBuyCoins, coinsx2BttShop, coinsx2BttBuyCoins;
	public UILabel noAdsShop, noAdsBuyCoins, coinsx2Shop, coinsx2BuyCoins;

	// The phone's apps can't be asked here, so the social pages open in the browser.
	[HideInInspector] public bool facebookInstalled;
	[HideInInspector] public bool twitterInstalled;
	[HideInInspector] public bool googlePlusInstalled;
	// Set when a social page was opened online; the reward is given when the app comes back.
	[HideInInspector] public bool socialNetworkReward;
	// A replay from the score screen goes through the shop instead of starting at once.
	public bool replayWithShop;
	// Sound effects without the nitro music.
	public bool noMusicyesSound;

	public float goTime = 1.5f;
	public float noticeTime = 2f;
	public float boxScreenTime = 3f;
	// The promoted apps {name, store id} used until the promotion service saves others.
	public string[] crossPromotionUp;
	public string[] crossPromotionDown;

	Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
	int highScoreAtStart;

	void Awake()
	{
		instance = this;
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
			objects[t.name] = t.gameObject;
	}

	void Start()
	{
		language.text = I2.Loc.LocalizationManager.CurrentLanguage;
		UpdateSoundBtt();
		ShowSavedTotals();
		// A social button stays hidden once its page was visited with its reward.
		if (GameData.LoadFacebookButton()) Show("FacebookButton", false);
		if (GameData.LoadTwitterButton()) Show("TwitterButton", false);
		if (GameData.LoadGooglePlusButton()) Show("GoogleButton", false);
		if (GameData.LoadUrlIconUpCrossPromotion() == string.Empty)
		{
			GameData.SaveNameIconUpCrossPromotion(crossPromotionUp[0]);
			GameData.SaveUrlIconUpCrossPromotion(crossPromotionUp[1]);
			GameData.SaveNameIconDownCrossPromotion(crossPromotionDown[0]);
			GameData.SaveUrlIconDownCrossPromotion(crossPromotionDown[1]);
		}
		Text("PromotionUp", GameData.LoadNameIconUpCrossPromotion());
		Text("PromotionDown", GameData.LoadNameIconDownCrossPromotion());
		if (GameData.LoadNoAds()) Purchased(noAdsBttShop, noAdsBttBuyCoins, noAdsShop, noAdsBuyCoins);
		if (GameData.LoadCoinsx2()) Purchased(coinsx2BttShop, coinsx2BttBuyCoins, coinsx2Shop, coinsx2BuyCoins);
		// The daily reward: missed for more than a day, the rewards start over; due, the panel offers it.
		long time = GameData.LoadTimeDailyReward();
		if (time != -1)
		{
			if (DailyReward.instance.ExeededTimeDailyReward(time)) DailyReward.instance.Reset();
			else if (DailyReward.instance.ValidTimeDailyReward(time)) OpenDailyReward();
		}
		if (AppEventHandler.FirstTimeNewVersion())
		{
			Text("NewsText", "What's new in version " + AppEventHandler.bundleVersion);
			Show("News", true);
		}
		else if (GameData.LoadBundleVersion() == string.Empty)
		{
			// The first launch records the version, so a later one can tell it is new.
			AppEventHandler.UpdateToNewVersion();
			GameData.SaveToDisk();
		}
		UpdateDailyMissionRewardAlert();
	}

	void Update()
	{
		GameAttribute ga = GameAttribute.gameAttribute;
		if (panelPlay.activeSelf)
		{
			Text("RunScore", (int)ga.distance);
			Text("RunCoins", ga.coin);
			Text("RunBills", ga.bill);
			// An item button waits while its effect runs.
			Controller player = GameController.instace.GetPlayerController();
			if (player != null)
			{
				GetButton("GPUseImpulse").isEnabled = !player.IsImpulseActive();
				GetButton("GPUseShield").isEnabled = !player.IsShieldActive();
				GetButton("GPUseFullMultiply").isEnabled = !player.IsFullMultiplyActive();
			}
		}
		Show("Suspended", ga.suspended);
		if (ga.suspended) PauseButtons(false);
		if (Shown("SaveMe"))
		{
			UpdateSaveMeLabels();
		}
		if (Shown("DailyMission")) Text("TimeLeft", DailyMission.instance.GetTimeLeftStr());
	}

	// The save-me offer's cost, the bills the player has, and the seconds left to take it.
	void UpdateSaveMeLabels()
	{
		int cost = GameController.instace.GetSaveMeCost();
		Text("SaveMeCost", cost == 0 ? "free" : cost + " bills");
		Text("SaveMeBills", GameData.LoadBill() + GameAttribute.gameAttribute.bill);
		Text("SaveMeCountdown", Mathf.Max(0, Mathf.CeilToInt(GameController.instace.GetWaitTimeSaveMe() - Time.time)));
	}

	/**************** Screens ****************/

	// true: the initial screen (character choice); false: the shop of the chosen character.
	public void InitialScreen(bool show)
	{
		Show("TopBar", true);
		Show("InitialScreen", show);
		Show("Shop", !show);
	}

	public void ShopScreen()
	{
		InitialScreen(false);
		ShowUpgradeItemsShop();
		UpdateUpgradeBars();
	}

	public void ShowGuiMM(bool initialScreen)
	{
		if (initialScreen) InitialScreen(true);
		else ShopScreen();
	}

	// Takes the play screens away (HUD, pause, countdown, save me, score).
	public void HideGuiGP()
	{
		foreach (string panel in new string[] { "Play", "Pause", "Resume", "Suspended", "SaveMe", "Score" })
			Show(panel, false);
		goAnim.SetActive(false);
	}

	public bool IsInitialScreen()
	{
		return Shown("InitialScreen");
	}

	public bool IsShopScreen()
	{
		return Shown("Shop");
	}

	public bool IsSaveMeScreen()
	{
		return Shown("SaveMe");
	}

	public bool IsMissionsOpen()
	{
		return Shown("Missions");
	}

	public bool IsDailyMissionOpen()
	{
		return Shown("DailyMission");
	}

	public bool IsDailyRewardOpen()
	{
		return Shown("DailyReward");
	}

	/**************** Panels ****************/

	public void OpenCoinsAndBills()
	{
		for (int i = 0; i < 3; i++)
		{
			Text("PackCoinsAmount" + (i + 1), ShopCharacter.instance.buyCoinsAmount[i] + " coins");
			Text("PackBillsAmount" + (i + 1), ShopCharacter.instance.buyBillsAmount[i] + " bills");
		}
		Show("CoinsAndBills", true);
	}

	public void CloseCoinsAndBills()
	{
		Show("CoinsAndBills", false);
	}

	public void OpenOptions()
	{
		Show("Options", true);
	}

	public void CloseOptions()
	{
		Show("Options", false);
	}

	public void OpenMissions()
	{
		UpdateMissions();
		Show("Missions", true);
	}

	public void CloseMissions()
	{
		Show("Missions", false);
	}

	public void OpenDailyMission()
	{
		// A mission past its deadline is replaced (unless its reward waits to be claimed).
		DailyMission.instance.CheckTimeDailyMission();
		UpdateDailyMission();
		Show("DailyMission", true);
	}

	public void CloseDailyMission()
	{
		Show("DailyMission", false);
	}

	void OpenDailyReward()
	{
		DailyReward.Reward r = DailyReward.instance.rewards[DailyReward.instance.GetNumReward()];
		Text("DailyRewardDay", "day " + (DailyReward.instance.GetNumReward() + 1));
		Text("DailyRewardPrize", r.amount + (r.isCoin ? " coins" : " bills"));
		Show("DailyReward", true);
	}

	public void CloseDailyReward()
	{
		Show("DailyReward", false);
	}

	public void CloseNews()
	{
		AppEventHandler.UpdateToNewVersion();
		GameData.SaveToDisk();
		Show("News", false);
	}

	// A bought magic box (or a daily mission's box reward) is opened at once; the screen shows what it gave.
	public void OpenBoxScreen()
	{
		ShopCharacter.BoxItemInfo info = ShopCharacter.instance.UseBox();
		Text("BoxPrize", info.amount + " " + new string[] { "impulses", "shields", "full multiplies", "coins", "bills" }[(int)info.item]);
		Show("BoxScreen", true);
		StopCoroutine("CloseBoxScreen");
		StartCoroutine("CloseBoxScreen");
	}

	IEnumerator CloseBoxScreen()
	{
		yield return new WaitForSecondsRealtime(boxScreenTime);
		Show("BoxScreen", false);
	}

	/**************** Shop ****************/

	public void ShowUpgradeItemsShop()
	{
		Show("UpgradeItems", true);
		Show("SingleUseItems", false);
	}

	public void ShowSingleUseItemsShop()
	{
		Show("UpgradeItems", false);
		Show("SingleUseItems", true);
	}

	// The browsed character and its three upgrade bars, with their prices.
	public void UpdateUpgradeBars()
	{
		ShopCharacter shop = ShopCharacter.instance;
		Text("Character", shop.players[shop.GetIndexSelect()].name);
		UpdateUpgradeBars("Nitro");
		UpdateUpgradeBars("Magnet");
		UpdateUpgradeBars("MultScore");
		shop.StartCoroutine(shop.SetUpgradeItemsCost());
	}

	public void UpdateUpgradeBars(string item)
	{
		Text(item + "Level", UpgradeLevel(item) + "/" + UpgradeLevels(item).Length);
	}

	int UpgradeLevel(string item)
	{
		ShopCharacter.CharacterData c = ShopCharacter.instance.players[ShopCharacter.instance.GetIndexSelect()];
		if (item == "Nitro")
		{
			return c.nitroLevel;
		}
		else if (item == "Magnet")
		{
			return c.magnetLevel;
		}
		else
		{
			return c.multScoreLevel;
		}
	}

	ShopCharacter.ItemData[] UpgradeLevels(string item)
	{
		ShopCharacter shop = ShopCharacter.instance;
		if (item == "Nitro")
		{
			return shop.nitroLevels;
		}
		else if (item == "Magnet")
		{
			return shop.magnetLevels;
		}
		else
		{
			return shop.multScoreLevels;
		}
	}

	// The next level's price; the top level has none.
	void SetUpgradeCost(string item, int price, ShopCharacter.PriceType priceType)
	{
		Text(item + "Cost", UpgradeLevel(item) >= UpgradeLevels(item).Length ? "max" : Price(price, priceType));
	}

	static string Price(int price, ShopCharacter.PriceType priceType)
	{
		return price + (priceType == ShopCharacter.PriceType.Coin ? " coins" : " bills");
	}

	// The browsed character's price shows (with its buy button) only while it is locked; Next needs an unlocked one.
	public void ShowCarCost(bool show)
	{
		Show("CarCost", show);
		Show("MMNext", !show);
	}

	public void SetCarCost(string price, ShopCharacter.PriceType priceType)
	{
		if (priceType == ShopCharacter.PriceType.Coin)
		{
			Text("CarPrice", price + " coins");
		}
		else if (priceType == ShopCharacter.PriceType.Bill)
		{
			Text("CarPrice", price + " bills");
		}
		else
		{
			Text("CarPrice", price);
		}
	}

	public void SetNitroCost(int price, ShopCharacter.PriceType priceType)
	{
		SetUpgradeCost("Nitro", price, priceType);
	}

	public void SetMagnetCost(int price, ShopCharacter.PriceType priceType)
	{
		SetUpgradeCost("Magnet", price, priceType);
	}

	public void SetMultScoreCost(int price, ShopCharacter.PriceType priceType)
	{
		SetUpgradeCost("MultScore", price, priceType);
	}

	public void SetBoxCost(int price, ShopCharacter.PriceType priceType)
	{
		Text("BoxCost", Price(price, priceType));
	}

	public void SetImpulseCost(int price, ShopCharacter.PriceType priceType)
	{
		Text("ImpulseCost", Price(price, priceType));
	}

	public void SetShieldCost(int price, ShopCharacter.PriceType priceType)
	{
		Text("ShieldCost", Price(price, priceType));
	}

	public void SetFullMultiplyCost(int price, ShopCharacter.PriceType priceType)
	{
		Text("FullMultiplyCost", Price(price, priceType));
	}

	// The owned amount, in the shop and on the item button of the play HUD.
	public void SetImpulseAmount(int amount)
	{
		Text("ImpulseOwned", amount);
		Text("ImpulseAmount", amount);
	}

	public void SetShieldAmount(int amount)
	{
		Text("ShieldOwned", amount);
		Text("ShieldAmount", amount);
	}

	public void SetFullMultiplyAmount(int amount)
	{
		Text("FullMultiplyOwned", amount);
		Text("FullMultiplyAmount", amount);
	}

	void ShowSavedTotals()
	{
		SetTotalCoins(GameData.LoadCoin());
		SetTotalBills(GameData.LoadBill());
		SetHighScore(GameData.LoadHighScore());
	}

	public void SetTotalCoins(int coins)
	{
		Text("TotalCoins", coins);
	}

	public void SetTotalBills(int bills)
	{
		Text("TotalBills", bills);
	}

	public void SetHighScore(int score)
	{
		Text("HighScore", score);
	}

	public void UpdateSoundBtt()
	{
		Text("Sound", GameData.LoadSound() ? "on" : "off");
	}

	// A visited social page hides its button for good (its reward is given once).
	public void DisableFacebookButton()
	{
		GameData.SaveFacebookButton(true);
		SocialUsed("FacebookButton");
	}

	public void DisableTwitterButton()
	{
		GameData.SaveTwitterButton(true);
		SocialUsed("TwitterButton");
	}

	public void DisableGooglePlusButton()
	{
		GameData.SaveGooglePlusButton(true);
		SocialUsed("GoogleButton");
	}

	void SocialUsed(string button)
	{
		GameData.SaveToDisk();
		Show(button, false);
	}

	// The one-off purchase's buttons greyed out, as ShopCharacter does when it is bought.
	void Purchased(UIButton shopButton, UIButton packsButton, UILabel shopLabel, UILabel packsLabel)
	{
		shopButton.isEnabled = packsButton.isEnabled = false;
		shopLabel.text = packsLabel.text = ShopCharacter.textPurchased;
		shopLabel.color = packsLabel.color = Color.gray;
	}

	/**************** A run ****************/

	// From the menu (or the score screen) to the play HUD: the chosen character races, a countdown, then Go.
	public IEnumerator Replay()
	{
		if (GameController.instace.IsPlaying())
		{
			// From the score screen: the last run is closed first, and its game loop is given frames to end.
			GameController.instace.EndPlaying();
			yield return 0;
			yield return 0;
		}
		cameraScore.SetActive(false);
		SoundManager.instance.StopScore();
		foreach (string panel in new string[] { "TopBar", "InitialScreen", "Shop", "CoinsAndBills", "Options", "Missions", "DailyMission", "DailyReward", "News", "BoxScreen", "Score" })
			Show(panel, false);
		ShopCharacter shop = ShopCharacter.instance;
		shop.StartAnimation();
		shop.AnimatorRace(shop.GetSelectedPlayer(), 1f);
		// The chaser starts behind the character (it catches up, then drops back).
		shop.StartEnemyAnimation();
		shop.ShowBuildingsBehind();
		Missions.instance.ResetMissionAttributes();
		highScoreAtStart = GameData.LoadHighScore();
		foreach (string notice in new string[] { "RewardHud", "ScoreReward", "SymbolsHud" })
			Show(notice, false);
		panelPlay.SetActive(true);
		GameController.instace.StartPlaying();
		GameAttribute.gameAttribute.Pause();
		yield return Countdown(3);
		if (!GameAttribute.gameAttribute.pause) EnableGo();
	}

	public void Pause()
	{
		GameAttribute.gameAttribute.Pause();
		PauseButtons(false);
		Show("Pause", true);
	}

	public void Resume(int seconds)
	{
		StopCoroutine("Countdown");
		StartCoroutine("Countdown", seconds);
	}

	// Counts down in real time (the run is paused, Time.timeScale 0), then the run goes on. Putting the app
	// away meanwhile (suspended) drops the countdown; coming back starts another.
	IEnumerator Countdown(int seconds)
	{
		Show("Pause", false);
		Show("Resume", true);
		PauseButtons(false);
		SoundManager.instance.PlayCountDown();
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			if (GameAttribute.gameAttribute.suspended)
			{
				SoundManager.instance.StopCountDown();
				Show("Resume", false);
				yield break;
			}
			Text("Countdown", Mathf.CeilToInt(end - Time.realtimeSinceStartup));
			yield return 0;
		}
		Show("Resume", false);
		GameAttribute.gameAttribute.Resume();
		EnablePauseBtt();
	}

	public bool IsResuming()
	{
		return Shown("Resume");
	}

	public void EnablePauseBtt()
	{
		PauseButtons(true);
	}

	void PauseButtons(bool enabled)
	{
		GetButton("GPPause").isEnabled = enabled;
		GetButton("GPSuspend").isEnabled = enabled;
	}

	public void EnableGo()
	{
		StopCoroutine("GoSign");
		StartCoroutine("GoSign");
	}

	IEnumerator GoSign()
	{
		goAnim.SetActive(true);
		SoundManager.instance.PlayingSound("Go");
		yield return new WaitForSeconds(goTime);
		goAnim.SetActive(false);
	}

	public void UseSingleUseItem1()
	{
		GetButton("GPUseImpulse").isEnabled = false;
	}

	public void UseSingleUseItem2()
	{
		GetButton("GPUseShield").isEnabled = false;
	}

	public void UseSingleUseItem3()
	{
		GetButton("GPUseFullMultiply").isEnabled = false;
	}

	public void ShowRewardHud(bool dailyMission, bool missions)
	{
		StartCoroutine(Notice("RewardHud", dailyMission ? "Daily mission complete!" : "Missions complete!"));
	}

	public void ShowScoreReward()
	{
		StartCoroutine(Notice("ScoreReward", "score x" + Missions.instance.GetScoreMultiplyReward()));
	}

	public void ShowSymbolsHud()
	{
		DailyMission d = DailyMission.instance;
		int found = (d.GetSymbolDone1() ? 1 : 0) + (d.GetSymbolDone2() ? 1 : 0) + (d.GetSymbolDone3() ? 1 : 0) + (d.GetSymbolDone4() ? 1 : 0);
		StartCoroutine(Notice("SymbolsHud", "symbols " + found + "/4"));
	}

	IEnumerator Notice(string name, string text)
	{
		Text(name, text);
		Show(name, true);
		yield return new WaitForSeconds(noticeTime);
		Show(name, false);
	}

	// The player's death: the save-me offer with its cost and countdown (the player's "Dead" coroutine waits on it).
	public void SaveMeOn()
	{
		PauseButtons(false);
		Show("SaveMe", true);
		UpdateSaveMeLabels();
		SoundManager.instance.PlaySaveMe();
	}

	public void SaveMeOff()
	{
		Show("SaveMe", false);
		SoundManager.instance.StopSaveMe();
	}

	// The run is over (its coins, bills and high score are saved): the score screen, with the character.
	public IEnumerator End()
	{
		SaveMeOff();
		HideGuiGP();
		GameController.instace.TutorialHide();
		GameAttribute ga = GameAttribute.gameAttribute;
		Text("FinalScore", (int)ga.distance);
		Text("FinalCoins", ga.coin);
		Text("FinalBills", ga.bill);
		Text("BestScore", GameData.LoadHighScore());
		Show("NewRecord", (int)ga.distance > highScoreAtStart);
		ShowSavedTotals();
		ShopCharacter.instance.ShowCarOnScore();
		SoundManager.instance.PlayScore();
		Show("Score", true);
		yield break;
	}

	// Back to the menu state of the scene: the characters in the shop row, the sidewalks behind them.
	public void StopPlaying()
	{
		cameraScore.SetActive(false);
		SoundManager.instance.StopScore();
		ShopCharacter.instance.EndAnimation();
		ShopCharacter.instance.Init();
		ShowSavedTotals();
		UpdateDailyMissionRewardAlert();
	}

	/**************** Missions ****************/

	// The current group of three: texts in the current language, done marks, buy buttons with prices.
	public void UpdateMissions()
	{
		Missions m = Missions.instance;
		bool allDone = m.AllMissionsDone();
		for (int i = 0; i < 3; i++)
		{
			int n = m.GetFirstMissionInGroup() + i;
			bool done = allDone || GameData.LoadMissionDone(n);
			Show("Mission" + (i + 1), !allDone);
			if (!allDone) Text("Mission" + (i + 1), m.GetLanguageSource().GetTermTranslation(m.GetKey(n)) + (done ? " (done)" : ""));
			Show("MissionPrice" + (i + 1), !done);
			buyMissionButtons[i].gameObject.SetActive(!done);
			if (!done) Text("MissionPrice" + (i + 1), ShopCharacter.instance.missionPrice[n] + " coins");
		}
		Text("ScoreMultiplier", "x" + m.GetScoreMultiplyReward() + (allDone ? " (all missions done)" : ""));
	}

	/**************** Daily mission ****************/

	public void UpdateDailyMission()
	{
		DailyMission d = DailyMission.instance;
		Symbol(1, d.GetSymbol1(), d.GetSymbolDone1());
		Symbol(2, d.GetSymbol2(), d.GetSymbolDone2());
		Symbol(3, d.GetSymbol3(), d.GetSymbolDone3());
		Symbol(4, d.GetSymbol4(), d.GetSymbolDone4());
		UISprite icon = GetObject("RewardIcon").GetComponent<UISprite>();
		icon.spriteName = d.GetRewardIcon();
		icon.atlas = d.GetRewardAtlas();
		Text("RewardAmount", "x" + d.GetRewardAmount());
		Text("TimeLeft", d.GetTimeLeftStr());
		bool claim = d.IsDailyMissionDone() && !d.IsDailyMissionRewardDone();
		if (claim)
		{
			Text("DailyMissionState", "done: claim the reward");
		}
		else if (d.IsDailyMissionRewardDone())
		{
			Text("DailyMissionState", "reward collected");
		}
		else
		{
			Text("DailyMissionState", "find the four symbols in runs");
		}
		Show("DoDailyMission", claim);
		UpdateDailyMissionRewardAlert();
	}

	void Symbol(int n, string symbol, bool done)
	{
		Text("Symbol" + n, symbol + (done ? " (found)" : ""));
	}

	// The initial screen's mark that a daily mission reward waits to be claimed.
	public void UpdateDailyMissionRewardAlert()
	{
		DailyMission d = DailyMission.instance;
		Show("DailyMissionAlert", d.IsDailyMissionDone() && !d.IsDailyMissionRewardDone());
	}

	/**************** Objects by name ****************/

	GameObject GetObject(string name)
	{
		return objects[name];
	}

	UIButton GetButton(string name)
	{
		return objects[name].GetComponent<UIButton>();
	}

	void Text(string label, object value)
	{
		objects[label].GetComponent<UILabel>().text = "" + value;
	}

	void Show(string name, bool show)
	{
		objects[name].SetActive(show);
	}

	bool Shown(string name)
	{
		return objects[name].activeSelf;
	}
}
