/*
 * Turns the guiPanels table into a GUI hierarchy and wires GUIControllerGP to it. Each widget spec
 * is parsed in a fixed order (group before '/', label text after '=', then a '*' or '#' kind
 * prefix) and the resulting object is stored in one dictionary. Panels are stored under their own
 * name, groups under "Panel/Group" and widgets under "Panel/Name", without the group. Later steps
 * look up every controller field, play button and guiHidden entry by those keys, so renaming a
 * spec means renaming each lookup too.
 */
using UnityEngine;
using System.Collections.Generic;

public static partial class GameScene {

	// The GUI's panels (the direct children of "GUI") and their widgets, separated by '|':
	// "Name" or "Name=text" a UILabel, "*Name" a button running GUICallbacks' OnClickName (a trailing digit numbers
	// the buttons of one handler: MMBuyMission1..3 run OnClickMMBuyMission), "#Name" a UISprite;
	// "Group/..." puts the widget in a child group of the panel.
	static readonly string[][] guiPanels = {
		new[] { "TopBar", "TotalCoins|TotalBills|*OpenCoinsAndBills" },
		new[] { "InitialScreen", "Character|HighScore|Language|Sound|CarCost/CarPrice|CarCost/*MMBuyCar|*MMNext|*MMChangeLanguage|*MMSound" +
			"|*OpenMissions|*OpenDailyMission|DailyMissionAlert=daily mission reward ready|*OpenOptions" +
			"|PromotionUp|*MMCrossPromotionUp|PromotionDown|*MMCrossPromotionDown" },
		new[] { "Shop", "*MMBack|*MMPlay|*MMShowUpgradeItems|*MMShowSingleUseItems" +
			"|UpgradeItems/NitroLevel|UpgradeItems/NitroCost|UpgradeItems/*MMUpgradeNitro" +
			"|UpgradeItems/MagnetLevel|UpgradeItems/MagnetCost|UpgradeItems/*MMUpgradeMagnet" +
			"|UpgradeItems/MultScoreLevel|UpgradeItems/MultScoreCost|UpgradeItems/*MMUpgradeMultScore" +
			"|SingleUseItems/BoxCost|SingleUseItems/*MMBuyBox|SingleUseItems/ImpulseOwned|SingleUseItems/ImpulseCost|SingleUseItems/*MMBuyImpulse" +
			"|SingleUseItems/ShieldOwned|SingleUseItems/ShieldCost|SingleUseItems/*MMBuyShield" +
			"|SingleUseItems/FullMultiplyOwned|SingleUseItems/FullMultiplyCost|SingleUseItems/*MMBuyFullMultiply" +
			"|*MMFreeCoins|NoAdsShop=remove ads|*MMNoAds|Coinsx2Shop=double coins|*GPCoinsx2" },
		new[] { "CoinsAndBills", "PackCoinsAmount1|*PackCoins1|PackCoinsAmount2|*PackCoins2|PackCoinsAmount3|*PackCoins3" +
			"|PackBillsAmount1|*PackBills1|PackBillsAmount2|*PackBills2|PackBillsAmount3|*PackBills3" +
			"|NoAdsBuyCoins=remove ads|*MMNoAds|Coinsx2BuyCoins=double coins|*GPCoinsx2|*CloseCoinsAndBills" },
		new[] { "Options", "*OMLeaderboard|*OMRateUs|*OMSendFeedback|*OMRestore|*FacebookButton|*TwitterButton|*GoogleButton|*CloseOptions" },
		new[] { "Missions", "Mission1|MissionPrice1|*MMBuyMission1|Mission2|MissionPrice2|*MMBuyMission2|Mission3|MissionPrice3|*MMBuyMission3" +
			"|ScoreMultiplier|*CloseMissions" },
		new[] { "DailyMission", "Symbol1|Symbol2|Symbol3|Symbol4|#RewardIcon|RewardAmount|TimeLeft|DailyMissionState|*DoDailyMission|*CloseDailyMission" },
		new[] { "DailyReward", "DailyRewardDay|DailyRewardPrize|*DoDailyReward" },
		new[] { "News", "NewsText|*CloseNews" },
		new[] { "BoxScreen", "BoxPrize" },
		new[] { "Play", "RunScore|RunCoins|RunBills|ImpulseAmount|*GPUseImpulse|ShieldAmount|*GPUseShield|FullMultiplyAmount|*GPUseFullMultiply" +
			"|*GPPause|*GPSuspend|Go/GoText=GO!|RewardHud|ScoreReward|SymbolsHud" },
		new[] { "Pause", "PauseTitle=paused|*GPResume|*GPHome" },
		new[] { "Resume", "Countdown" },
		new[] { "Suspended", "SuspendedTitle=suspended|*GPResumeSuspend" },
		new[] { "SaveMe", "SaveMeCost|SaveMeBills|SaveMeCountdown|*GPSaveMe|*GPSaveMeVideo" },
		new[] { "Score", "FinalScore|FinalCoins|FinalBills|BestScore|NewRecord=new record!|*GPReplay|*GPNext|*ScoreShare" },
	};

	// What the launch does not show (by "Panel/Name"); the menu starts on the initial screen.
	static readonly string[] guiHidden = { "Shop", "CoinsAndBills", "Options", "Missions", "DailyMission", "DailyReward", "News",
		"BoxScreen", "Play", "Pause", "Resume", "Suspended", "SaveMe", "Score", "InitialScreen/CarCost", "InitialScreen/DailyMissionAlert",
		"Shop/SingleUseItems", "DailyMission/DoDailyMission", "Play/Go", "Play/RewardHud", "Play/ScoreReward", "Play/SymbolsHud", "Score/NewRecord" };

	// GUIControllerGP with its panels, labels and buttons (each running its GUICallbacks handler).
	static void BuildGui()
	{
		// Far from the track, so that the buttons' colliders never meet the characters.
		GameObject gui = Child(root.transform, "GUI", new Vector3(0f, -10000f, 0f));
		GUIControllerGP g = guiController = gui.AddComponent<GUIControllerGP>();
		Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
		// Panels are created in table order; a panel name repeated in the table would overwrite
		// its dictionary entry.
		foreach (string[] p in guiPanels)
		{
			GameObject panel = made[p[0]] = Child(gui.transform, p[0], Vector3.zero);
			foreach (string w in p[1].Split('|'))
			{
				Transform parent = panel.transform;
				string name = w;
				// Only the first '/' splits, and only when it is not at index 0, so there is one
				// group level. Label text must stay free of '/' in ungrouped specs, or it would be
				// taken as a group.
				int slash = w.IndexOf('/');
				if (slash > 0)
				{
					string group = p[0] + "/" + w.Substring(0, slash);
					// A group is created the first time one of its widgets appears and reused
					// after that, e.g. UpgradeItems holds all nine upgrade widgets.
					if (!made.ContainsKey(group)) made[group] = Child(parent, w.Substring(0, slash), Vector3.zero);
					parent = made[group].transform;
					name = w.Substring(slash + 1);
				}
				string text = "";
				int eq = name.IndexOf('=');
				if (eq > 0) { text = name.Substring(eq + 1); name = name.Substring(0, eq); }
				// For labels the first character is part of the name and is not stripped. An empty
				// spec (as from "||") would fail here.
				char kind = name[0];
				if (kind == '*' || kind == '#') name = name.Substring(1);
				// Two widgets with the same name in one panel, even in different groups, would
				// share one key, and the later one would win.
				GameObject o = made[p[0] + "/" + name] = Child(parent, name, Vector3.zero);
				if (kind == '#') o.AddComponent<UISprite>();
				else if (kind != '*') o.AddComponent<UILabel>().text = text;
				else
				{
					UIButton b = o.AddComponent<UIButton>();
					b.target = guiCallbacks;
					b.methodName = "OnClick" + name;
					// GetMethod sees public methods only. If there is no exact handler, the last
					// character is dropped: "PackCoins2" gives "OnClickPackCoins2", then
					// "OnClickPackCoins".
					if (typeof(GUICallbacks).GetMethod(b.methodName) == null) b.methodName = b.methodName.Substring(0, b.methodName.Length - 1);
				}
			}
		}

		// The menu's play buttons wait for the track (GUIButton turns their colliders on once it has loaded).
		foreach (string b in new[] { "InitialScreen/MMNext", "Shop/MMPlay" })
		{
			// Only these two buttons get a collider and GUIButton here; the other buttons are left
			// as UIButton alone.
			made[b].AddComponent<BoxCollider>();
			made[b].AddComponent<GUIButton>();
		}
		// The initial screen's background picks its texture for the device.
		GameObject background = Child(made["InitialScreen"].transform, "Background", Vector3.zero);
		background.AddComponent<UITexture>();
		background.AddComponent<GUITextureResolution>();

		g.language = made["InitialScreen/Language"].GetComponent<UILabel>();
		// The arrays hold three entries each, matching the widgets numbered 1 to 3 in the Missions
		// and CoinsAndBills specs. Index i maps to suffix i + 1.
		g.buyMissionButtons = new UIButton[3];
		g.buyCoinsButtons = new GameObject[3];
		g.buyBillsButtons = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			g.buyMissionButtons[i] = made["Missions/MMBuyMission" + (i + 1)].GetComponent<UIButton>();
			g.buyCoinsButtons[i] = made["CoinsAndBills/PackCoins" + (i + 1)];
			g.buyBillsButtons[i] = made["CoinsAndBills/PackBills" + (i + 1)];
		}
		g.panelPlay = made["Play"];
		g.goAnim = made["Play/Go"];
		g.noAdsBttShop = made["Shop/MMNoAds"].GetComponent<UIButton>();
		g.noAdsBttBuyCoins = made["CoinsAndBills/MMNoAds"].GetComponent<UIButton>();
		g.coinsx2BttShop = made["Shop/GPCoinsx2"].GetComponent<UIButton>();
		g.coinsx2BttBuyCoins = made["CoinsAndBills/GPCoinsx2"].GetComponent<UIButton>();
		g.noAdsShop = made["Shop/NoAdsShop"].GetComponent<UILabel>();
		g.noAdsBuyCoins = made["CoinsAndBills/NoAdsBuyCoins"].GetComponent<UILabel>();
		g.coinsx2Shop = made["Shop/Coinsx2Shop"].GetComponent<UILabel>();
		g.coinsx2BuyCoins = made["CoinsAndBills/Coinsx2BuyCoins"].GetComponent<UILabel>();
		g.crossPromotionUp = new[] { "Street Racer", "com.example.streetracer" };
		g.crossPromotionDown = new[] { "Sky Runner", "com.example.skyrunner" };

		// The score screen's camera shows the character on its own (ShopCharacter places it).
		GameObject cameraScore = Child(root.transform, "CameraScore", Vector3.zero);
		// The camera starts inactive; GUIControllerGP receives it through cameraScore.
		cameraScore.AddComponent<Camera>();
		cameraScore.SetActive(false);
		g.cameraScore = cameraScore;

		// This runs after every lookup, and each entry must be a dictionary key or the indexer
		// throws. "Shop/SingleUseItems" resolves through its group key, and hiding a panel hides
		// all its widgets with it.
		foreach (string h in guiHidden) made[h].SetActive(false);
	}
}
