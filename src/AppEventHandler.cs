/*
 * Connects the game to native mobile services through the static AlleTro.Bridge: leaderboard
 * sign-in and achievements, interstitial and rewarded ads, and in-app purchases. It also handles
 * app pause and resume, and the back-key quit dialog. Awake registers the leaderboard and billing
 * listeners, and Start fetches the ad placements. Ad, purchase and score results then arrive as
 * events that route into ShopCharacter, GameData, GUIControllerGP and GameController. A chain of
 * self-removing handlers runs after the store connects and re-syncs what the store says is owned
 * with the flags saved in GameData. The ad timer, the race counter and the billing-setup flag are
 * static, so every instance shares them.
 */
using UnityEngine;
using System;
using I2.Loc;

public class AppEventHandler : MonoBehaviour
{
	/// <summary>
	/// Leaderboard id passed to every show, load and report call below.
	/// </summary>
	public const string LeaderboardId = "LEADERBOARD_ID";

	public static string bundleVersion = "1.7.0";
	public static string bundleId = "com.calvonia.championsridingtrails";

	public static string gameName = "Champions Riding Trails 3D";

	/// <summary>
	/// Matched by index with AchievementPoints, so both arrays must keep the same length and order.
	/// </summary>
	public static readonly string[] Achievements = {"achievement_slow_horse", "achievement_regular_horse", 
		"achievement_fast_horse", "achievement_faster_horse", "achievement_the_fastest_horse"};
	/// <summary>
	/// High-score thresholds checked in OnGameCenterAuth. For example, a saved high score of 150000
	/// meets the first three values and unlocks the first three achievements.
	/// </summary>
	public static readonly int[] AchievementPoints = {2500, 10000, 100000, 1000000, 2000000};

	private const string PlayhavenAppToken = "PLAYHAVEN_APP_TOKEN";
	private const string PlayhavenAppSecret = "PLAYHAVEN_APP_SECRET";

	/// <summary>
	/// Store product ids. They are matched by value in the switch statements below, so changing a
	/// string changes which purchase handler a store event reaches.
	/// </summary>
	public const string DoubleCoinsId = "com.calvonia.championsridingtrails.doublecoins";
	public const string NoAdsId = "com.calvonia.championsridingtrails.noads";

	/// <summary>
	/// Ids for unlockable riders. GetPlayerId and GetPlayerIndex map them to slots 2 through 15, in
	/// declaration order.
	/// </summary>
	public const string ThirdPlayerId = "com.calvonia.championsridingtrails.thirdplayer";
	public const string FourthPlayerId = "com.calvonia.championsridingtrails.fourthplayer";
	public const string FifthPlayerId = "com.calvonia.championsridingtrails.fifthplayer";
	public const string SixthPlayerId = "com.calvonia.championsridingtrails.sixthplayer";
	public const string SeventhPlayerId = "com.calvonia.championsridingtrails.seventhplayer";
	public const string EighthPlayerId = "com.calvonia.championsridingtrails.eighthplayer";
	public const string NinePlayerId = "com.calvonia.championsridingtrails.nineplayer";
	public const string TenPlayerId = "com.calvonia.championsridingtrails.tenplayer";
	public const string ElevenPlayerId = "com.calvonia.championsridingtrails.elevenplayer";
	public const string TwelvePlayerId = "com.calvonia.championsridingtrails.twelveplayer";
	public const string ThirteenPlayerId = "com.calvonia.championsridingtrails.thirteenplayer";
	public const string FourteenPlayerId = "com.calvonia.championsridingtrails.fourteenplayer";
	public const string FifteenPlayerId = "com.calvonia.championsridingtrails.fifteenplayer";
	public const string SixteenPlayerId = "com.calvonia.championsridingtrails.sixteenplayer";

	/// <summary>
	/// Coin packs are consumable. Purchase sends them to Consume, and the coins are granted only
	/// when the consume result comes back.
	/// </summary>
	public const string StackOfCoinsId = "com.calvonia.championsridingtrails.stackofcoins";
	public const string PileOfCoinsId = "com.calvonia.championsridingtrails.pileofcoins";
	public const string VaultOfCoinsId = "com.calvonia.championsridingtrails.vaultofcoins";

	/// <summary>
	/// These three consumables are granted through BuyPackBills rather than BuyPackCoins.
	/// </summary>
	public const string BunchOfNutsId = "com.calvonia.championsridingtrails.bunchofbucks";
	public const string HeapOfNutsId = "com.calvonia.championsridingtrails.heapofbucks";
	public const string CrateOfNutsId = "com.calvonia.championsridingtrails.crateofbucks";

	private string[] NotificationsText;

	private readonly int[] NotificationsTime = {172800, 432000, 604800, 1296000, 2074000, 2592000, 5184000};

	public static int RacesBetweenAds = 2;
	/// <summary>
	/// Seconds of menu idle time that Update accumulates from Time.deltaTime before showing a
	/// main-menu interstitial.
	/// </summary>
	public float TimeBetweenAds = 30.0f;
	/// <summary>
	/// Static, so every instance shares it and ResetAdvertisingTimer can clear it from other code.
	/// </summary>
	private static float totalTime = 0.0f;

	private bool isiOSorAndroid;

	/// <summary>
	/// Counter changed only through UpdateAddRaces, RasetAddRaces and read through GetAddRaces.
	/// </summary>
	private static int addRaces = 0;

	private static bool saveMeVideoComplete = false;

	/// <summary>
	/// Static guard that keeps InitBilling from registering products and handlers a second time
	/// when another instance runs Awake.
	/// </summary>
	private static bool listnersAddedBilling = false;
	
	/// <summary>
	/// Cap on automatic leaderboard sign-in attempts for a player who has never connected. See
	/// InitAndroid.
	/// </summary>
	private int maxConnectionAttemps = 3;

	public AlleTro.Bridge bridge;
	public UniRate uniRate;
	
	void Awake()
	{
		// InitAndroid runs on every platform and before isiOSorAndroid is set, so its bridge calls
		// do not depend on that flag.
		InitIOS();
		InitAndroid();
		
		isiOSorAndroid = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		
		// Billing is set up in Awake so its handlers are attached before Start begins fetching
		// ads.
		InitBilling();
		uniRate.daysUntilPrompt = 1.0f;
	}

	void Start()
	{
		// Assumes at least one localization source is loaded. Index 0 is the only source read
		// here.
		LanguageSource source = LocalizationManager.Sources[0];
		
		NotificationsText = new string[7];
		NotificationsText[0] = source.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_01");
		NotificationsText[1] = source.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_02");
		NotificationsText[2] = source.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_03");
		NotificationsText[3] = source.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_04");
		NotificationsText[4] = source.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_05");
		NotificationsText[5] = source.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_06");
		NotificationsText[6] = source.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_07");
		
		if(isiOSorAndroid)
		{
			//Heyzap
			AlleTro.Bridge.startHeyzapAds("HEYZAP_PUBLISHER_ID", "FLAG_DISABLE_AUTOMATIC_FETCHING");  
			// Each listener name is registered on the native side and then matched by a managed
			// delegate subscription. An event needs both to arrive in the handlers below.
			AlleTro.Bridge.setDisplayListenerHeyzapAds("InterstitialAdDisplayListener");
			AlleTro.Bridge.setDisplayListenerHeyzapAds("VideoAdDisplayListener");
			AlleTro.Bridge.setDisplayListenerHeyzapAds("IncentivizedAdDisplayListener");
			AlleTro.Bridge.InterstitialAdDisplayListenerDelegate += InterstitialAdDisplayListener;
			AlleTro.Bridge.VideoAdDisplayListenerDelegate += VideoAdDisplayListener;
			AlleTro.Bridge.IncentivizedAdDisplayListenerDelegate += IncentivizedAdDisplayListener;
			// Each tag is fetched up front. The display listeners fetch a tag again after it
			// hides, so the next show has content ready.
			AlleTro.Bridge.fetchHZInterstitialAd("main-menu");
			AlleTro.Bridge.fetchHZInterstitialAd("score-menu");
			AlleTro.Bridge.fetchHZIncentivizedAd("free-coins");
			AlleTro.Bridge.fetchHZIncentivizedAd("save-me");
		}
		
		ShowPromotion();
	}
	
	private void InitAndroid()
	{
		AlleTro.Bridge.EnableImmersiveMode();
		
		//GameCenterListenners
		AlleTro.Bridge.addEventListener("GAME_CENTER_PLAYER_AUTHENTICATED");
		AlleTro.Bridge.addEventListener("GAME_CENTER_LEADERBOARD_SCORE_LOADED");
		AlleTro.Bridge.addEventListener("PLAYER_DISCONNECTED");
		
		AlleTro.Bridge.OnGameCenterAuth += OnGameCenterAuth;
		AlleTro.Bridge.OnScoreLoaded += OnScoreLoaded;
		AlleTro.Bridge.OnPlayerDisconnected += OnPlayerDisconnected;
		
		// If the bridge already reports a connected player, the auth handler runs at once instead
		// of waiting for a native callback.
		if(AlleTro.Bridge.IsPlayerConnected)
			OnGameCenterAuth(true);
		// Sign-in is attempted when the player was connected before, or while the saved attempt
		// count is under the cap. For example, a count of 2 with a cap of 3 saves 3 and
		// initializes. On the next launch, 3 is not below 3, so sign-in only runs if an earlier
		// one succeeded.
		int connectionAttemps = GameData.LoadPlayerConnectionAttemps();
		if(GameData.LoadPlayerConnected() || connectionAttemps < maxConnectionAttemps)
		{
			connectionAttemps++;
			GameData.SavePlayerConnectionAttemps(connectionAttemps);
			AlleTro.Bridge.initGameCenterManager();
		}
	}
	
	private void InitIOS()
	{

	}

	private void InitBilling()
	{
		// A second instance returns here, because the flag is static and set at the end of the
		// first run.
		if(listnersAddedBilling)
			return;
		// Every product is registered before the store is loaded, so the store can report on each
		// of them.
		AlleTro.Bridge.addProduct(DoubleCoinsId);
		AlleTro.Bridge.addProduct(NoAdsId);
		AlleTro.Bridge.addProduct(ThirdPlayerId);
		AlleTro.Bridge.addProduct(FourthPlayerId);
		AlleTro.Bridge.addProduct(FifthPlayerId);
		AlleTro.Bridge.addProduct(SixthPlayerId);
		AlleTro.Bridge.addProduct(SeventhPlayerId);
		AlleTro.Bridge.addProduct(EighthPlayerId);
		AlleTro.Bridge.addProduct(NinePlayerId);
		AlleTro.Bridge.addProduct(TenPlayerId);
		AlleTro.Bridge.addProduct(ElevenPlayerId);
		AlleTro.Bridge.addProduct(TwelvePlayerId);
		AlleTro.Bridge.addProduct(ThirteenPlayerId);
		AlleTro.Bridge.addProduct(FourteenPlayerId);
		AlleTro.Bridge.addProduct(FifteenPlayerId);
		AlleTro.Bridge.addProduct(SixteenPlayerId);
		AlleTro.Bridge.addProduct(StackOfCoinsId);
		AlleTro.Bridge.addProduct(PileOfCoinsId);
		AlleTro.Bridge.addProduct(VaultOfCoinsId);
		AlleTro.Bridge.addProduct(BunchOfNutsId);
		AlleTro.Bridge.addProduct(HeapOfNutsId);
		AlleTro.Bridge.addProduct(CrateOfNutsId);
		
		AlleTro.Bridge.addEventListener("ON_PRODUCT_PURCHASED");
		AlleTro.Bridge.addEventListener("ON_PRODUCT_CONSUMED");
		
		AlleTro.Bridge.OnProductConsumed += OnProductConsumed;
		AlleTro.Bridge.OnTransactionComplete += OnTransactionComplete;
		AlleTro.Bridge.OnRestoreComplete += OnRestoreComplete;
		
		AlleTro.Bridge.SubscribeInAppPurchases();

		// The setup-finished handler is attached before loadStore, so it is in place when the
		// connection result comes back. It then drives OnBillingConnected,
		// OnRetriveProductsFinised and UpdateStoreData in turn.
		AlleTro.Bridge.addEventListener("ON_BILLING_SETUP_FINISHED");
		AlleTro.Bridge.OnBillingConnected += OnBillingConnected;

		AlleTro.Bridge.loadStore();
		
		listnersAddedBilling = true;
	}

	void OnEnable()
	{
		if(isiOSorAndroid)
		{
			
		}
	}

	void OnDisable()
	{
		if(isiOSorAndroid)
		{
			
		}
	}

	void OnApplicationQuit()
	{
		// Progress is written to disk on quit, as it also is on pause below.
		GameData.SaveToDisk();
	}

	/// <summary>
	/// On pause, mission state is saved before the disk write so it is included in that write.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			GameData.SaveMissionsAttributes();

			GameData.SaveToDisk();
			
			// Gameplay is suspended only when both singletons exist, and only if the game is not
			// already paused or is in the middle of resuming.
			if(GameAttribute.gameAttribute != null && GUIControllerGP.instance != null)
			if(!GameAttribute.gameAttribute.pause || GUIControllerGP.instance.IsResuming())
				GUICallbacks.instance.OnClickGPSuspend();
		}
		else
		{
			// A pending social-network reward pays 200 coins once, and the flag is cleared so a
			// later resume does not pay again.
			if(GUIControllerGP.instance.socialNetworkReward)
			{
				SoundManager.instance.PlayingSound("BuyClic");
				ShopCharacter.instance.AddCoins(200);
				GUIControllerGP.instance.socialNetworkReward = false;
			}

			if(isiOSorAndroid)
			{
				// Clears pending local notifications and the icon badge whenever the app returns
				// to the foreground.
				AlleTro.Bridge.CancelAllLocalNotifications();
				AlleTro.Bridge.ApplicationIconBadgeNumber(0);
			}
			
			// Re-applies a muted sound setting after resume. The ad listeners below also leave
			// audio alone when sound is off.
			if(!GameData.LoadSound())
				AudioListenerPause(true);
			if(GameAttribute.gameAttribute != null && GameAttribute.gameAttribute.suspended)
				GUICallbacks.instance.OnClickGPResumeSuspend();
		}
	}

	void Update()
	{
		// The idle ad timer advances only while loading is done, the tutorial and more-games flags
		// are off, and no race is playing.
		if(isiOSorAndroid)
		{
			if(PatternSystem.instance.GetLoadingComplete())
			if(!GameData.LoadTutorial())
			if(!GameData.LoadShowingMoreGames())
			if(GameAttribute.gameAttribute != null)
			if(!GameAttribute.gameAttribute.isPlaying)
			{
				totalTime += Time.deltaTime;
				// The timer keeps growing past the threshold while the menu conditions fail, so
				// the ad shows on the first frame they all hold. The reset happens only after
				// showing.
				if(totalTime >= TimeBetweenAds)
				if(GUIControllerGP.instance.IsInitialScreen())
				if(!GUIControllerGP.instance.IsDailyRewardOpen())
				if(!GUIControllerGP.instance.IsMissionsOpen())
				if(!GameController.instace.noAds)
				{
					AlleTro.Bridge.showHZInterstitialAd("main-menu");
					totalTime = 0.0f;
				}
			}
		}

		// The back key opens a localized confirm dialog. Its result goes to OnQuitDialogComplete,
		// which quits only on true.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			AlleTro.Dialog dialog = AlleTro.Dialog.Create(
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_48"),
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_49"),
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"),
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51"));
			dialog.OnComplete += OnQuitDialogComplete;
		}
	}

	public void OnApplicationDidBecomeActive()
	{
	}

	private void OnQuitDialogComplete(bool result)
	{
		if(result)
			Application.Quit();
	}

	/// <summary>
	/// Lets other code restart the idle countdown, for example after showing an ad of its own.
	/// </summary>
	public static void ResetAdvertisingTimer()
	{
		totalTime = 0.0f;
	}

	public static void UpdateAddRaces()
	{
		addRaces++;
	}

	public static void RasetAddRaces()
	{
		addRaces = 0;
	}

	public static int GetAddRaces()
	{
		return addRaces;
	}

	/// <summary>
	/// Maps a rider slot to its product id. Slot 2 gives ThirdPlayerId and slot 15 gives
	/// SixteenPlayerId. Any slot outside 2 through 15 returns an empty string.
	/// </summary>
	public static string GetPlayerId(int nplayer)
	{
		switch(nplayer)
		{
		case 2 :
			return ThirdPlayerId;
		case 3 :
			return FourthPlayerId;
		case 4 :
			return FifthPlayerId;
		case 5 :
			return SixthPlayerId;
		case 6 :
			return SeventhPlayerId;
		case 7 :
			return EighthPlayerId;
		case 8 :
			return NinePlayerId;
		case 9 :
			return TenPlayerId;
		case 10 :
			return ElevenPlayerId;
		case 11 :
			return TwelvePlayerId;
		case 12 :
			return ThirteenPlayerId;
		case 13 :
			return FourteenPlayerId;
		case 14 :
			return FifteenPlayerId;
		case 15 :
			return SixteenPlayerId;
		};
		return string.Empty;
	}

	/// <summary>
	/// Inverse of GetPlayerId. Unknown ids return -1.
	/// </summary>
	public static int GetPlayerIndex(string playerId)
	{
		switch(playerId)
		{
		case ThirdPlayerId :
			return 2;
		case FourthPlayerId :
			return 3;
		case FifthPlayerId :
			return 4;
		case SixthPlayerId :
			return 5;
		case SeventhPlayerId :
			return 6;
		case EighthPlayerId :
			return 7;
		case NinePlayerId :
			return 8;
		case TenPlayerId :
			return 9;
		case ElevenPlayerId :
			return 10;
		case TwelvePlayerId :
			return 11;
		case ThirteenPlayerId :
			return 12;
		case FourteenPlayerId :
			return 13;
		case FifteenPlayerId :
			return 14;
		case SixteenPlayerId :
			return 15;
		}
		return -1;
	}

	/// <summary>
	/// Volume and pause are set together so the listener is fully silent or fully restored.
	/// </summary>
	public static void AudioListenerPause(bool pause)
	{
		if(pause)
		{
			AudioListener.volume = 0.0f;
			AudioListener.pause = true;
		}
		else
		{
			AudioListener.volume = 1.0f;
			AudioListener.pause = false;
		}
	}

	public static void ResetSaveMeVideoComplete()
	{
		saveMeVideoComplete = false;
	}

	/// <summary>
	/// True only when a stored version exists (is not empty) and differs from bundleVersion.
	/// UpdateToNewVersion stores the current one, after which this returns false.
	/// </summary>
	public static bool FirstTimeNewVersion()
	{
		return bundleVersion != GameData.LoadBundleVersion() && GameData.LoadBundleVersion() != string.Empty;
	}
	
	public static void UpdateToNewVersion()
	{
		GameData.SaveBundleVersion(bundleVersion);
	}
	
	public static bool IsPlayerGameCenterAuthenticated()
	{
		return GameData.LoadPlayerConnected();
	}

	/// <summary>
	/// Saves the connection result, shows the leaderboard if a request was waiting for sign-in,
	/// asks for the remote score, and unlocks every achievement whose threshold the local high
	/// score meets.
	/// </summary>
	public void OnGameCenterAuth(bool resultIsSucceeded) 
	{ 
		GameData.SavePlayerConnected(resultIsSucceeded);
		if(GameData.LoadShowingLeaderboard())
		{
			GameData.SaveShowingLeaderboard(false);
			AlleTro.Bridge.showLeaderboard(LeaderboardId);
		}
		AlleTro.Bridge.loadCurrentPlayerScore(LeaderboardId);

		for(int i = 0; i < AchievementPoints.Length; ++i)
		{
			if(GameData.LoadHighScore() >= AchievementPoints[i])
				AlleTro.Bridge.UnlockAchievement(Achievements[i]);
		}
	}
	
	/// <summary>
	/// Keeps local and remote scores in step, and the higher one wins. With local 5000 and remote
	/// 8000, 8000 is saved and shown, and the second check (8000 &gt; 8000) reports nothing. With
	/// local 9000 and remote 3000, 9000 is reported.
	/// </summary>
	public void OnScoreLoaded(bool resultIsSucceeded, int loadedScore) 
	{ 
		if(resultIsSucceeded)
		{
			if(loadedScore > GameData.LoadHighScore())
			{
				GameData.SaveHighScore(loadedScore);
				GUIControllerGP.instance.SetHighScore(GameData.LoadHighScore());
			}
			if(GameData.LoadHighScore() > 0 && GameData.LoadHighScore() > loadedScore)
			{
				AlleTro.Bridge.reportScore(GameData.LoadHighScore(), LeaderboardId);
			}
		}
	}

	private void ShowPromotion()
	{
		if(isiOSorAndroid)
		{

		}
	}

	public void contentRequestFailedEvent(string placement, string error)
	{
		// A failed cross-promotion falls back to a main-menu interstitial unless the tutorial or
		// no-ads flag is set. In that case the else branch runs and only clears the more-games
		// flag.
		if(placement == "cross" && !GameData.LoadTutorial() && !GameData.LoadNoAds())
		{
			AlleTro.Bridge.showHZInterstitialAd("main-menu");
			totalTime = 0.0f;
		}
		else if(placement == "more_games")
		{
			AlleTro.Bridge.showHZInterstitialAd("main-menu");
			GameData.SaveShowingMoreGames(false);
			totalTime = 0.0f;
		}
		else
		{
			GameData.SaveShowingMoreGames(false);
		}
	}

	public void contentDismissedEvent(string placement, string dismissType)
	{
		// Same routing as contentRequestFailedEvent, but the fallback ad only shows when the
		// dismissal was caused by missing content.
		if(placement == "cross" && dismissType == "NoContentTriggeredDismiss" &&  !GameData.LoadTutorial() && !GameData.LoadNoAds())
		{
			AlleTro.Bridge.showHZInterstitialAd("main-menu");
			totalTime = 0.0f;
		}
		else if(placement == "more_games" && dismissType == "NoContentTriggeredDismiss")
		{
			AlleTro.Bridge.showHZInterstitialAd("main-menu");
			GameData.SaveShowingMoreGames(false);
			totalTime = 0.0f;
		}
		else
		{
			GameData.SaveShowingMoreGames(false);
		}
	}

	public void InterstitialAdDisplayListener(string state, string tag) 
	{ 
		// After an ad hides, the same tag is fetched again so it is ready next time.
		if(state.Equals("hide"))
		{
			AlleTro.Bridge.fetchHZInterstitialAd(tag);
		}
		else if(state.Equals("audio_starting"))
		{
			// Audio is toggled only when the sound setting is on. Otherwise a finished ad would
			// unmute a player who turned sound off.
			if(GameData.LoadSound())
				AudioListenerPause(true);
		}
		else if(state.Equals("audio_finished"))
		{
			if(GameData.LoadSound())
				AudioListenerPause(false);
		}
	}

	public void VideoAdDisplayListener(string state, string tag) 
	{ 
		if(state.Equals("hide"))
		{
			AlleTro.Bridge.fetchHZVideoAd(tag);
		}
		else if(state.Equals("audio_starting"))
		{
			if(GameData.LoadSound())
				AudioListenerPause(true);
		}
		else if(state.Equals("audio_finished"))
		{
			if(GameData.LoadSound())
				AudioListenerPause(false);
		}
	}

	public void IncentivizedAdDisplayListener(string state, string tag) 
	{  
		// Rewarded ads share the refetch and audio handling, and add failure and result states.
		if(state.Equals("hide"))
		{
			AlleTro.Bridge.fetchHZIncentivizedAd(tag);
		}
		else if(state.Equals("failed"))
		{
			AlleTro.Bridge.showMessage(
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"),
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
		}
		else if(state.Equals("audio_starting"))
		{
			if(GameData.LoadSound())
				AudioListenerPause(true);
		}
		else if(state.Equals("audio_finished"))
		{
			if(GameData.LoadSound())
				AudioListenerPause(false);
		}
		else if(state.Equals("incentivized_result_complete"))
		{
			// The reward depends on the screen showing when the ad completes. The shop grants
			// freeCoins, and the save-me screen continues the run. Other screens grant nothing.
			if(GUIControllerGP.instance.IsShopScreen())
			{
				SoundManager.instance.PlayingSound("BuyClic");
				ShopCharacter.instance.AddCoins(ShopCharacter.instance.freeCoins);
			}
			else if(GUIControllerGP.instance.IsSaveMeScreen())
			{
				GUICallbacks.instance.OnGPSaveMeVideoComplete();
			}
		}
		else if(state.Equals("incentivized_result_incomplete"))
		{
			// An unfinished rewarded video on the save-me screen cancels the save-me offer.
			if(GUIControllerGP.instance.IsSaveMeScreen())
				GameController.instace.ResetSaveMe();
		}
	}

	public void OnTransactionComplete(
		string state,
		string productIdentifier, 
		string error, 
		bool isSuccess) 
	{ 
		// A successful purchase goes to OnProcessingPurchasedProduct. Consumables there are only
		// sent to Consume, and the grant waits for OnProductConsumed.
		if(isSuccess)
		{
			OnProcessingPurchasedProduct(productIdentifier);
		}
		else
		{
			// A cancelled or setup-related failure during a save-me nut purchase resets the
			// save-me offer without showing a message.
			if((error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED") && GameData.LoadBuyingNutsFromSaveMe())
			{
				GameData.SaveBuyingNutsFromSaveMe(false);
				GameController.instace.ResetSaveMe();
			}
			else if(error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
			{
				AlleTro.Message message = AlleTro.Message.Create(
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
				message.OnComplete += OnCompleteMessage;
			}
			else if(error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
			{
				AlleTro.Message message = AlleTro.Message.Create(
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
				message.OnComplete += OnCompleteMessage;
			}
			else if(error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" 
				||  error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" 
				||  error == "BILLING_RESPONSE_RESULT_ERROR" 
				||  error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
			{
				AlleTro.Message message = AlleTro.Message.Create(
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
				message.OnComplete += OnCompleteMessage;
			}

			// Any failure clears the buying flag, whether or not a message was shown.
			ShopCharacter.instance.buying = false;
		}
	}

	public void OnProductConsumed(
		bool isSuccess,
		string productIdentifier, 
		string error) 
	{ 
		// Mirrors OnTransactionComplete for the consume step: success grants the pack, and each
		// failure code shows the same messages.
		if(isSuccess)
		{
			OnProcessingConsumeProduct(productIdentifier);
		}
		else
		{
			if((error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED") && GameData.LoadBuyingNutsFromSaveMe())
			{
				GameData.SaveBuyingNutsFromSaveMe(false);
				GameController.instace.ResetSaveMe();
			}
			else if(error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
			{
				AlleTro.Message message = AlleTro.Message.Create(
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
				message.OnComplete += OnCompleteMessage;
			}
			else if(error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
			{
				AlleTro.Message message = AlleTro.Message.Create(
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
				message.OnComplete += OnCompleteMessage;
			}
			else if(error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" 
			        ||  error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" 
			        ||  error == "BILLING_RESPONSE_RESULT_ERROR" 
			        ||  error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
			{
				AlleTro.Message message = AlleTro.Message.Create(
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
					Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
				message.OnComplete += OnCompleteMessage;
			}

			ShopCharacter.instance.buying = false;
		}
	}

	/// <summary>
	/// Grants the coin or nut pack only after the store confirms consumption, then clears the
	/// buying flag. Ids not listed here are ignored.
	/// </summary>
	private static void OnProcessingConsumeProduct(string packId)
	{
		switch(packId)
		{
			case StackOfCoinsId:
			case PileOfCoinsId:
			case VaultOfCoinsId:
				ShopCharacter.instance.BuyPackCoins(packId);
				ShopCharacter.instance.buying = false;
				break;
			case BunchOfNutsId:
			case HeapOfNutsId:
			case CrateOfNutsId:
				ShopCharacter.instance.BuyPackBills(packId);
				ShopCharacter.instance.buying = false;
				break;
		};
	}

	/// <summary>
	/// Non-consumables are unlocked at once and clear the buying flag. Consumables are only passed
	/// to Consume, so the flag stays set until the consume result arrives.
	/// </summary>
	private void OnProcessingPurchasedProduct(string packId)
	{
		switch(packId)
		{
			case DoubleCoinsId:
				ShopCharacter.instance.BuyCoinsx2();
				ShopCharacter.instance.buying = false;
				break;
			case NoAdsId:
				ShopCharacter.instance.BuyNoAds();
				ShopCharacter.instance.buying = false;
				break;
			case ThirdPlayerId:
			case FourthPlayerId:
			case FifthPlayerId:
			case SixthPlayerId:
			case SeventhPlayerId:
			case EighthPlayerId:
			case NinePlayerId:
			case TenPlayerId:
			case ElevenPlayerId:
			case TwelvePlayerId:
			case ThirteenPlayerId:
			case FourteenPlayerId:
			case FifteenPlayerId:
			case SixteenPlayerId:
				// GetPlayerIndex turns the id into its rider slot, 2 through 15.
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(packId));
				ShopCharacter.instance.buying = false;
				break;
			case StackOfCoinsId:
			case PileOfCoinsId:
			case VaultOfCoinsId:
			case BunchOfNutsId:
			case HeapOfNutsId:
			case CrateOfNutsId:
				AlleTro.Bridge.Consume(packId);
				break;	
		};
	}

	/// <summary>
	/// Runs when a purchase-error message closes, and cancels a pending save-me nut purchase.
	/// </summary>
	public void OnCompleteMessage()
	{
		if(GameData.LoadBuyingNutsFromSaveMe())
		{
			GameData.SaveBuyingNutsFromSaveMe(false);
			GameController.instace.ResetSaveMe();
		}
	}

	/// <summary>
	/// Shows a localized success or failure message for a restore.
	/// </summary>
	public void OnRestoreComplete(bool resultIsSucceeded) 
	{ 
		if(resultIsSucceeded)
		{
			AlleTro.Bridge.showMessage(
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_23"),
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_24"));
		}
		else
		{
			AlleTro.Bridge.showMessage(
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_25"),
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_26"));
		}
	}

	/// <summary>
	/// Grants each product type without touching the buying flag.
	/// </summary>
	private void UnlockProducts(string productIdentifier)
	{
		switch(productIdentifier)
		{
			case DoubleCoinsId:
				ShopCharacter.instance.BuyCoinsx2();
				break;
			case NoAdsId:
				ShopCharacter.instance.BuyNoAds();
				break;
			case ThirdPlayerId:
			case FourthPlayerId:
			case FifthPlayerId:
			case SixthPlayerId:
			case SeventhPlayerId:
			case EighthPlayerId:
			case NinePlayerId:
			case TenPlayerId:
			case ElevenPlayerId:
			case TwelvePlayerId:
			case ThirteenPlayerId:
			case FourteenPlayerId:
			case FifteenPlayerId:
			case SixteenPlayerId:
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(productIdentifier));
				break;
			case StackOfCoinsId:
			case PileOfCoinsId:
			case VaultOfCoinsId:
				ShopCharacter.instance.BuyPackCoins(productIdentifier);
				break;
			case BunchOfNutsId:
			case HeapOfNutsId:
			case CrateOfNutsId:
				ShopCharacter.instance.BuyPackBills(productIdentifier);
				break;	
		};
	}

	private void OnPlayerDisconnected()
	{
		GameData.SavePlayerConnected(false);
	}

	/// <summary>
	/// The handler unsubscribes before doing anything, so it runs once. Only a successful
	/// connection goes on to request product details.
	/// </summary>
	private void OnBillingConnected(bool isSuccess)
	{
		AlleTro.Bridge.OnBillingConnected -= OnBillingConnected;
		if(isSuccess)
		{
			AlleTro.Bridge.addEventListener("ON_RETRIEVE_PRODUC_FINISHED");
			AlleTro.Bridge.OnRetrieveProductFinished += OnRetriveProductsFinised;
			AlleTro.Bridge.RetrieveProducDetails();
		}
	}

	/// <summary>
	/// Also unsubscribes itself first. Success re-syncs ownership, and failure shows a localized
	/// message.
	/// </summary>
	private void OnRetriveProductsFinised(bool isSuccess)
	{
		AlleTro.Bridge.OnRetrieveProductFinished -= OnRetriveProductsFinised;
		if(isSuccess)
		{
			UpdateStoreData();
		}
		else
		{
			AlleTro.Message.Create(
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_42"),
				Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_43"));
		}
	}

	/// <summary>
	/// Consumables the store still reports as owned are consumed, so they are granted through
	/// OnProductConsumed. Double coins and no ads follow the store both ways, granted when owned
	/// and refunded when not.
	/// </summary>
	private static void UpdateStoreData()
	{
		/*----------- nuts, bills and coins and bundles consumable products -------------*/

		if(AlleTro.Bridge.IsProductPurchased(StackOfCoinsId))
			AlleTro.Bridge.Consume(StackOfCoinsId);
		if(AlleTro.Bridge.IsProductPurchased(PileOfCoinsId))
			AlleTro.Bridge.Consume(PileOfCoinsId);
		if(AlleTro.Bridge.IsProductPurchased(VaultOfCoinsId))
			AlleTro.Bridge.Consume(VaultOfCoinsId);
		if(AlleTro.Bridge.IsProductPurchased(BunchOfNutsId))
			AlleTro.Bridge.Consume(BunchOfNutsId);
		if(AlleTro.Bridge.IsProductPurchased(HeapOfNutsId))
			AlleTro.Bridge.Consume(HeapOfNutsId);
		if(AlleTro.Bridge.IsProductPurchased(CrateOfNutsId))
			AlleTro.Bridge.Consume(CrateOfNutsId);
		
		if(AlleTro.Bridge.IsProductPurchased(DoubleCoinsId))
		{
			if(!GameData.LoadCoinsx2())
				ShopCharacter.instance.BuyCoinsx2();
		}
		else
		{
			if(GameData.LoadCoinsx2())
				ShopCharacter.instance.RefundCoinsx2();
		}
		if(AlleTro.Bridge.IsProductPurchased(NoAdsId))
		{
			if(!GameData.LoadNoAds())
				ShopCharacter.instance.BuyNoAds();
		}
		else
		{
			if(GameData.LoadNoAds())
				ShopCharacter.instance.RefundNoAds();
		}
		
		/*--------------------- Automotives ---------------------*/
		
		if(AlleTro.Bridge.IsProductPurchased(ThirdPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(ThirdPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(ThirdPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(FourthPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(FourthPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(FourthPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(FifthPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(FifthPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(FifthPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(SixthPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(SixthPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(SixthPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(SeventhPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(SeventhPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(SeventhPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(EighthPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(EighthPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(EighthPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(NinePlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(NinePlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(NinePlayerId));
		}
		else
		{
			if(GameData.LoadUnlockCar(GetPlayerIndex(NinePlayerId)))
				ShopCharacter.instance.RefundCar(GetPlayerIndex(NinePlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(TenPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(TenPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(TenPlayerId));
		}
		else
		{
			if(GameData.LoadUnlockCar(GetPlayerIndex(TenPlayerId)))
				ShopCharacter.instance.RefundCar(GetPlayerIndex(TenPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(ElevenPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(ElevenPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(ElevenPlayerId));
		}
		else
		{
			if(GameData.LoadUnlockCar(GetPlayerIndex(ElevenPlayerId)))
				ShopCharacter.instance.RefundCar(GetPlayerIndex(ElevenPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(TwelvePlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(TwelvePlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(TwelvePlayerId));
		}
		else
		{
			if(GameData.LoadUnlockCar(GetPlayerIndex(TwelvePlayerId)))
				ShopCharacter.instance.RefundCar(GetPlayerIndex(TwelvePlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(ThirteenPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(ThirteenPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(ThirteenPlayerId));
		}
		else
		{
			if(GameData.LoadUnlockCar(GetPlayerIndex(ThirteenPlayerId)))
				ShopCharacter.instance.RefundCar(GetPlayerIndex(ThirteenPlayerId));
		}

		if(AlleTro.Bridge.IsProductPurchased(FourteenPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(FourteenPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(FourteenPlayerId));
		}
		else
		{
			if(GameData.LoadUnlockCar(GetPlayerIndex(FourteenPlayerId)))
				ShopCharacter.instance.RefundCar(GetPlayerIndex(FourteenPlayerId));
		}
		
		if(AlleTro.Bridge.IsProductPurchased(FifteenPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(FifteenPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(FifteenPlayerId));
		}
		else
		{
			if(GameData.LoadUnlockCar(GetPlayerIndex(FifteenPlayerId)))
				ShopCharacter.instance.RefundCar(GetPlayerIndex(FifteenPlayerId));
		}
		
		if(AlleTro.Bridge.IsProductPurchased(SixteenPlayerId))
		{
			if(!GameData.LoadUnlockCar(GetPlayerIndex(SixteenPlayerId)))
				ShopCharacter.instance.UnlockCar(GetPlayerIndex(SixteenPlayerId));
		}
		else
		{
			if(GameData.LoadUnlockCar(GetPlayerIndex(SixteenPlayerId)))
				ShopCharacter.instance.RefundCar(GetPlayerIndex(SixteenPlayerId));
		}
	}
}
