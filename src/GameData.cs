/*
 * Keeps game progress, purchases, settings and daily-mission state in Unity PlayerPrefs, plus a
 * few values held only in static fields for the running session. Nearly every member is a paired
 * static Save/Load method over one fixed key. Booleans are mostly stored as the strings
 * "True"/"False" and read back with bool.Parse. Ints use SetInt/GetInt, usually with a default of
 * 0, and timestamps are tick counts kept as strings. SaveRace is the end-of-run path: it folds the
 * run's coins and bills from GameAttribute.gameAttribute into the stored totals, stores the
 * mission counters from Missions.instance and raises the high score when it is beaten. SaveToDisk
 * flushes the pending PlayerPrefs writes.
 */
using System;
using UnityEngine;

/// <summary>
/// Every field and method is static, so callers use GameData directly and never go through a
/// component instance.
/// </summary>
public class GameData : MonoBehaviour
{
    #region Flags

    /// <summary>
    /// Flag to know if we are showing or not the leaderboard screen.
    /// </summary>
    private static bool showingLeaderboard = false;

    /// <summary>
    /// Flag to know if the player has clicked or not the "Buy Nuts" button from SaveMe screen.
    /// </summary>
    private static bool buyingNutsFromSaveMe = false;

    /// <summary>
    /// Flag to know if the player is showing or not the more games screen.
    /// </summary>
    private static bool showingMoreGames = false;

    /// <summary>
    /// Package of nuts to buy.
    /// </summary>
    private static string packageToBuy = string.Empty;

    /// <summary>
    /// Badge number.
    /// </summary>
    private static int badgeNumber = 0;

    #endregion

    /// <summary>
    /// The Save methods below only set values in PlayerPrefs; this call writes them out, so call it
    /// after a batch of saves that must survive a crash.
    /// </summary>
    public static void SaveToDisk()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds this run's earnings to the stored totals rather than replacing them, so it must run
    /// exactly once per run: stored coins 120 plus a run's 30 gives 150, and a second call would
    /// make it 180.
    /// </summary>
    public static void SaveRace()
    {
        int coins = GameData.LoadCoin() + GameAttribute.gameAttribute.coin;
        GameData.SaveCoin(coins);
        int bills = GameData.LoadBill() + GameAttribute.gameAttribute.bill;
        GameData.SaveBill(bills);
        // Copies the cumulative mission counters from Missions.instance, so that singleton must
        // already exist when a race is saved.
        SaveMissionsAttributes();

        // The run distance is compared before it is cast, then truncated on save. For example,
        // distance 1234.7 against a stored 1200 saves 1234. Distance 1200.5 also passes the check
        // but stores 1200 again.
        int highscore = GameData.LoadHighScore();
        if (GameAttribute.gameAttribute.distance > highscore)
        {
            SaveHighScore((int)GameAttribute.gameAttribute.distance);

            // The score is reported only to an authenticated Game Center player, and it is read
            // back from PlayerPrefs, so it is the value written just above.
            if (AppEventHandler.IsPlayerGameCenterAuthenticated())
            {
                AlleTro.Bridge.reportScore(LoadHighScore(), "YOUR_LEADERBOARD_ID");
            }
        }
    }

    /// <summary>
    /// Coin and Bill hold the player's running balances; a missing key reads as 0.
    /// </summary>
    public static void SaveCoin(int coin)
    {
        PlayerPrefs.SetInt("Coin", coin);
    }

    public static int LoadCoin()
    {
        return PlayerPrefs.GetInt("Coin", 0);
    }

    public static void SaveBill(int bill)
    {
        PlayerPrefs.SetInt("Bill", bill);
    }

    public static int LoadBill()
    {
        return PlayerPrefs.GetInt("Bill", 0);
    }

    public static void SaveHighScore(int score)
    {
        PlayerPrefs.SetInt("Highscore", score);
    }

    public static int LoadHighScore()
    {
        return PlayerPrefs.GetInt("Highscore", 0);
    }

    /// <summary>
    /// Upgrade levels are kept per player index by appending it to the key, e.g. nplayer 2 uses
    /// "Nitro_2"; an unsaved level reads as 0. Magnet and MultScore below follow the same scheme.
    /// </summary>
    public static void SaveNitroLevel(int level, int nplayer)
    {
        PlayerPrefs.SetInt("Nitro_" + nplayer, level);
    }

    public static int LoadNitroLevel(int nplayer)
    {
        return PlayerPrefs.GetInt("Nitro_" + nplayer, 0);
    }

    public static void SaveMagnetLevel(int level, int nplayer)
    {
        PlayerPrefs.SetInt("Magnet_" + nplayer, level);
    }

    public static int LoadMagnetLevel(int nplayer)
    {
        return PlayerPrefs.GetInt("Magnet_" + nplayer, 0);
    }

    public static void SaveMultScoreLevel(int level, int nplayer)
    {
        PlayerPrefs.SetInt("MultScore_" + nplayer, level);
    }

    public static int LoadMultScoreLevel(int nplayer)
    {
        return PlayerPrefs.GetInt("MultScore_" + nplayer, 0);
    }

    /// <summary>
    /// Shield, FullMultiply and Impulse hold counts of owned items, not levels, and are shared
    /// across all players.
    /// </summary>
    public static void SaveShields(int owned)
    {
        PlayerPrefs.SetInt("Shield", owned);
    }

    public static int LoadShields()
    {
        return PlayerPrefs.GetInt("Shield", 0);
    }

    public static void SaveFullMultiplys(int owned)
    {
        PlayerPrefs.SetInt("FullMultiply", owned);
    }

    public static int LoadFullMultiplys()
    {
        return PlayerPrefs.GetInt("FullMultiply", 0);
    }

    public static void SaveImpulses(int owned)
    {
        PlayerPrefs.SetInt("Impulse", owned);
    }

    public static int LoadImpulses()
    {
        return PlayerPrefs.GetInt("Impulse", 0);
    }

    /// <summary>
    /// The cross-promotion strings are loaded without a default argument, so a missing key yields
    /// PlayerPrefs' own default rather than a value chosen here.
    /// </summary>
    public static void SaveUrlIconUpCrossPromotion(string id)
    {
        PlayerPrefs.SetString("IconUpURL", id);
    }

    public static string LoadUrlIconUpCrossPromotion()
    {
        return PlayerPrefs.GetString("IconUpURL");
    }

    public static void SaveUrlIconDownCrossPromotion(string id)
    {
        PlayerPrefs.SetString("IconDownURL", id);
    }

    public static string LoadUrlIconDownCrossPromotion()
    {
        return PlayerPrefs.GetString("IconDownURL");
    }

    public static void SaveNameIconUpCrossPromotion(string name)
    {
        PlayerPrefs.SetString("IconUpName", name);
    }

    public static string LoadNameIconUpCrossPromotion()
    {
        return PlayerPrefs.GetString("IconUpName");
    }

    public static void SaveNameIconDownCrossPromotion(string name)
    {
        PlayerPrefs.SetString("IconDownName", name);
    }

    public static string LoadNameIconDownCrossPromotion()
    {
        return PlayerPrefs.GetString("IconDownName");
    }

    /// <summary>
    /// Stored as a float number of hours; GetFloat without a default gives 0 when the key is
    /// missing.
    /// </summary>
    public static void SaveCheckTimeCrossPromotion(float hours)
    {
        PlayerPrefs.SetFloat("TimeCrossPromotion", hours);
    }

    public static float LoadCheckTimeCrossPromotion()
    {
        return PlayerPrefs.GetFloat("TimeCrossPromotion");
    }

    /// <summary>
    /// Stored as text so LoadSound can use bool.Parse; the "True" default means sound is on until
    /// the player turns it off.
    /// </summary>
    public static void SaveSound(bool isEnabled)
    {
        if (isEnabled)
        {
            PlayerPrefs.SetString("Sound", "True");
        }
        else
        {
            PlayerPrefs.SetString("Sound", "False");
        }
    }

    public static bool LoadSound()
    {
        // bool.Parse accepts "True"/"False" in any letter case and throws FormatException on any
        // other stored text.
        return bool.Parse(PlayerPrefs.GetString("Sound", "True"));
    }

    /// <summary>
    /// Reads the selected player index; with no default argument a missing key gives 0.
    /// </summary>
    public static int LoadSelectPlayer()
    {
        return PlayerPrefs.GetInt("SelectPlayer");
    }

    /// <summary>
    /// The social button flags (Facebook, Twitter, Google Plus) all default to "False", so each
    /// button stays off until saved as enabled.
    /// </summary>
    public static void SaveFacebookButton(bool isEnabled)
    {
        if (isEnabled)
        {
            PlayerPrefs.SetString("FacebookButton", "True");
        }
        else
        {
            PlayerPrefs.SetString("FacebookButton", "False");
        }
    }

    public static bool LoadFacebookButton()
    {
        return bool.Parse(PlayerPrefs.GetString("FacebookButton", "False"));
    }

    public static void SaveTwitterButton(bool isEnabled)
    {
        if (isEnabled)
        {
            PlayerPrefs.SetString("TwitterButton", "True");
        }
        else
        {
            PlayerPrefs.SetString("TwitterButton", "False");
        }
    }

    public static bool LoadTwitterButton()
    {
        return bool.Parse(PlayerPrefs.GetString("TwitterButton", "False"));
    }

    public static void SaveGooglePlusButton(bool isEnabled)
    {
        if (isEnabled)
        {
            PlayerPrefs.SetString("GooglePlusButton", "True");
        }
        else
        {
            PlayerPrefs.SetString("GooglePlusButton", "False");
        }
    }

    public static bool LoadGooglePlusButton()
    {
        return bool.Parse(PlayerPrefs.GetString("GooglePlusButton", "False"));
    }

    /// <summary>
    /// NoAds and Coinsx2 are unlock flags that read as locked until saved as true.
    /// </summary>
    public static void SaveNoAds(bool isUnlocked)
    {
        if (isUnlocked)
        {
            PlayerPrefs.SetString("NoAds", "True");
        }
        else
        {
            PlayerPrefs.SetString("NoAds", "False");
        }
    }

    public static bool LoadNoAds()
    {
        return bool.Parse(PlayerPrefs.GetString("NoAds", "False"));
    }

    public static void SaveCoinsx2(bool isUnlocked)
    {
        if (isUnlocked)
        {
            PlayerPrefs.SetString("Coinsx2", "True");
        }
        else
        {
            PlayerPrefs.SetString("Coinsx2", "False");
        }
    }

    public static bool LoadCoinsx2()
    {
        return bool.Parse(PlayerPrefs.GetString("Coinsx2", "False"));
    }

    /// <summary>
    /// Defaults to "True", so the tutorial runs on a fresh install until it is saved as false.
    /// </summary>
    public static void SaveTutorial(bool isEnabled)
    {
        if (isEnabled)
        {
            PlayerPrefs.SetString("Tutorial", "True");
        }
        else
        {
            PlayerPrefs.SetString("Tutorial", "False");
        }
    }

    public static bool LoadTutorial()
    {
        return bool.Parse(PlayerPrefs.GetString("Tutorial", "True"));
    }

    /// <summary>
    /// The flag comes first and the car index second; the key is "Player_" plus the index, e.g. i =
    /// 3 uses "Player_3". Unsaved cars read as locked.
    /// </summary>
    public static void SaveUnlockCar(bool isEnabled, int i)
    {
        if (isEnabled)
        {
            PlayerPrefs.SetString("Player_" + i, "True");
        }
        else
        {
            PlayerPrefs.SetString("Player_" + i, "False");
        }
    }

    public static bool LoadUnlockCar(int i)
    {
        return bool.Parse(PlayerPrefs.GetString("Player_" + i, "False"));
    }

    /// <summary>
    /// Defaults to "True", so the first launch counts as the first play until this is saved as
    /// false.
    /// </summary>
    public static void SaveFirstPlay(bool isFirstTime)
    {
        if (isFirstTime)
        {
            PlayerPrefs.SetString("FirstPlay", "True");
        }
        else
        {
            PlayerPrefs.SetString("FirstPlay", "False");
        }
    }

    public static bool LoadFirstPlay()
    {
        return bool.Parse(PlayerPrefs.GetString("FirstPlay", "True"));
    }

    /// <summary>
    /// UsedSaveMe defaults to false when never written.
    /// </summary>
    public static void SaveUsedSaveMe(bool used)
    {
        if (used)
        {
            PlayerPrefs.SetString("UsedSaveMe", "True");
        }
        else
        {
            PlayerPrefs.SetString("UsedSaveMe", "False");
        }
    }

    public static bool LoadUsedSaveMe()
    {
        return bool.Parse(PlayerPrefs.GetString("UsedSaveMe", "False"));
    }

    /// <summary>
    /// Same "True"/"False" text format as the other flags, written with a conditional expression
    /// instead of if/else.
    /// </summary>
    public static void SavePlayerConnected(bool isPlayerConnected)
    {
        PlayerPrefs.SetString("PlayerConnected", isPlayerConnected ? "True" : "False");
    }

    public static bool LoadPlayerConnected()
    {
        return bool.Parse(PlayerPrefs.GetString("PlayerConnected", "False"));
    }

    /// <summary>
    /// PlayerConnectionAttemps, PlayerAchievements and NumReward are plain counters read back as 0
    /// when missing.
    /// </summary>
    public static void SavePlayerConnectionAttemps(int playerConnectionAttemps)
    {
        PlayerPrefs.SetInt("PlayerConnectionAttemps", playerConnectionAttemps);
    }

    public static int LoadPlayerConnectionAttemps()
    {
        return PlayerPrefs.GetInt("PlayerConnectionAttemps", 0);
    }

    public static void SavePlayerAchievements(int achievements)
    {
        PlayerPrefs.SetInt("PlayerAchievements", achievements);
    }

    public static int LoadPlayerAchievements()
    {
        return PlayerPrefs.GetInt("PlayerAchievements", 0);
    }

    public static void SaveNumReward(int nreward)
    {
        PlayerPrefs.SetInt("NumReward", nreward);
    }

    public static int LoadNumReward()
    {
        return PlayerPrefs.GetInt("NumReward", 0);
    }

    /// <summary>
    /// PlayerPrefs has no long setter, so the current UTC time in ticks (100-nanosecond units) is
    /// kept as a decimal string.
    /// </summary>
    public static void SaveTimeDailyReward()
    {
        long now = DateTime.UtcNow.Ticks;

        PlayerPrefs.SetString("DailyRewardTime", string.Empty + now);
    }

    /// <summary>
    /// Returns -1 when no time was ever saved, so callers can tell that apart from a real tick
    /// count. Any non-numeric text makes long.Parse throw.
    /// </summary>
    public static long LoadTimeDailyReward()
    {
        string temp = PlayerPrefs.GetString("DailyRewardTime", string.Empty);

        if (temp == string.Empty)
        {
            return -1;
        }
        else
        {
            return long.Parse(temp);
        }
    }

    /// <summary>
    /// Same tick-string format and -1 sentinel as the daily reward time, under its own key.
    /// </summary>
    public static void SaveTimeCrossPromotion()
    {
        long now = DateTime.UtcNow.Ticks;

        PlayerPrefs.SetString("LastCrossPromotionTime", string.Empty + now);
    }

    public static long LoadTimeCrossPromotion()
    {
        string temp = PlayerPrefs.GetString("LastCrossPromotionTime", string.Empty);

        if (temp == string.Empty)
        {
            return -1;
        }
        else
        {
            return long.Parse(temp);
        }
    }

    /// <summary>
    /// These session values live only in static fields, not PlayerPrefs, so SaveToDisk has no
    /// effect on them and they start from their initial values on each run.
    /// </summary>
    public static void SaveBuyingNutsFromSaveMe(bool isBuyingNuts)
    {
        buyingNutsFromSaveMe = isBuyingNuts;
    }

    public static bool LoadBuyingNutsFromSaveMe()
    {
        return buyingNutsFromSaveMe;
    }

    public static void SaveShowingMoreGames(bool isShowingMoreGames)
    {
        showingMoreGames = isShowingMoreGames;
    }

    public static bool LoadShowingMoreGames()
    {
        return showingMoreGames;
    }

    /// <summary>
    /// Holds the package chosen for purchase until the purchase flow reads it; it starts as an
    /// empty string.
    /// </summary>
    public static void SavePackageToBuy(string package)
    {
        packageToBuy = package;
    }

    public static string LoadPackageToBuy()
    {
        return packageToBuy;
    }

    /// <summary>
    /// Badge number is session-only as well and starts at 0.
    /// </summary>
    public static void SaveBadgeNumber(int badge)
    {
        badgeNumber = badge;
    }

    public static int LoadBadgeNumber()
    {
        return badgeNumber;
    }

    /// <summary>
    /// Unlike the other flags, mission completion is stored as int 1/0.
    /// </summary>
    public static void SaveMissionDone(int numMission, bool done)
    {
        PlayerPrefs.SetInt("Mission" + numMission, done ? 1 : 0);
    }

    public static bool LoadMissionDone(int numMission)
    {
        // Only a stored 1 counts as done; a missing key or any other number reads as false.
        return PlayerPrefs.GetInt("Mission" + numMission, 0) == 1 ? true : false;
    }

    /////DAILY MISSIONS

    public static void SaveMissionsAttributes()
    {
        // totalDistance is truncated to an int on save. The magic-box total is not part of this
        // batch and is saved separately.
        SaveTotalDistance((int)Missions.instance.totalDistance);
        SaveTotalPoliceHits(Missions.instance.totalPoliceHits);
        SaveTotalFullMultiplys(Missions.instance.totalFullMultiplys);
        SaveTotalImpulses(Missions.instance.totalImpulses);
        SaveTotalShields(Missions.instance.totalShields);
    }

    public static void SaveTotalDistance(int dist)
    {
        // Distance and police-hit keys are read from Missions.instance, so Missions must be
        // initialized before these are called. The other totals use literal keys.
        PlayerPrefs.SetInt(Missions.instance.totalDistKey, dist);
    }

    public static int LoadTotalDistance()
    {
        return PlayerPrefs.GetInt(Missions.instance.totalDistKey, 0);
    }

    public static void SaveTotalPoliceHits(int hits)
    {
        PlayerPrefs.SetInt(Missions.instance.totalPoliceHitsKey, hits);
    }

    public static int LoadTotalPoliceHits()
    {
        return PlayerPrefs.GetInt(Missions.instance.totalPoliceHitsKey, 0);
    }

    /// <summary>
    /// The USE_* keys hold lifetime usage counts of each item, separate from the owned counts
    /// above.
    /// </summary>
    public static void SaveTotalFullMultiplys(int amount)
    {
        PlayerPrefs.SetInt("USE_FULLMULTIPLY", amount);
    }

    public static int LoadTotalFullMultiplys()
    {
        return PlayerPrefs.GetInt("USE_FULLMULTIPLY", 0);
    }

    /// <summary>
    /// Magic-box usage defaults to 0 and is only written through SaveTotalMagicBoxes.
    /// </summary>
    public static int LoadTotalMagicBoxes()
    {
        return PlayerPrefs.GetInt("USE_MAGIC_BOX", 0);
    }
    public static void SaveTotalMagicBoxes(int amount)
    {
        PlayerPrefs.SetInt("USE_MAGIC_BOX", amount);
    }

    public static void SaveTotalImpulses(int amount)
    {
        PlayerPrefs.SetInt("USE_IMPULSE", amount);
    }

    public static int LoadTotalImpulses()
    {
        return PlayerPrefs.GetInt("USE_IMPULSE", 0);
    }

    public static void SaveTotalShields(int amount)
    {
        PlayerPrefs.SetInt("USE_SHIELD", amount);
    }

    public static int LoadTotalShields()
    {
        return PlayerPrefs.GetInt("USE_SHIELD", 0);
    }

    /// <summary>
    /// Stores a version string; a missing key reads as an empty string.
    /// </summary>
    public static void SaveBundleVersion(string version)
    {
        PlayerPrefs.SetString("BundleVersion", version);
    }

    public static string LoadBundleVersion()
    {
        return PlayerPrefs.GetString("BundleVersion", string.Empty);
    }

    /// <summary>
    /// Save showingLeaderboard flag.
    /// </summary>
    /// <param name="isShowingLeaderboard">Showing leaderboard flag.</param>
    public static void SaveShowingLeaderboard(bool isShowingLeaderboard)
    {
        // Session-only, like the other static flags.
        showingLeaderboard = isShowingLeaderboard;
    }

    /// <summary>
    /// Load showingLeaderboard flag.
    /// </summary>
    /// <returns>Showing leaderboard flag.</returns>
    public static bool LoadShowingLeaderboard()
    {
        return showingLeaderboard;
    }

    /// <summary>
    /// Save daily mission reward.
    /// </summary>
    /// <param name="isDone">Is daily mission reward done</param>
    public static void SaveDailyMissionRewardDone(bool isDone)
    {
        // Stored in the same "True"/"False" text format; the load defaults to false.
        if (isDone)
        {
            PlayerPrefs.SetString("DailyMissionRewardDone", "True");
        }
        else
        {
            PlayerPrefs.SetString("DailyMissionRewardDone", "False");
        }
    }

    /// <summary>
    /// Load daily mission reward.
    /// </summary>
    /// <returns>isDailyMissionRewardDone</returns>
    public static bool LoadDailyMissionRewardDone()
    {
        return bool.Parse(PlayerPrefs.GetString("DailyMissionRewardDone", "False"));
    }

    /// <summary>
    /// Save time daily mission reward.
    /// </summary>
    public static void SaveTimeDailyMission(long time)
    {
        // Unlike SaveTimeDailyReward, the caller supplies the tick value, so this can store a time
        // other than now.
        PlayerPrefs.SetString("DailyMissionTime", string.Empty + time);
    }

    /// <summary>
    /// Load time daily mission reward.
    /// </summary>
    /// <returns>Time daily mission reward.</returns>
    public static long LoadTimeDailyMission()
    {
        // Returns -1 when no daily-mission time was stored; otherwise the text must parse as a
        // long.
        string temp = PlayerPrefs.GetString("DailyMissionTime", string.Empty);

        if (temp == string.Empty)
        {
            return -1;
        }
        else
        {
            return long.Parse(temp);
        }
    }

    /// <summary>
    /// Save daily mission reward.
    /// </summary>
    /// <param name="i">Reward.</param>
    public static void SaveDailyMissionReward(int i)
    {
        // The reward is stored as an int that reads as 0 until saved.
        PlayerPrefs.SetInt("DailyMissionReward", i);
    }

    /// <summary>
    /// Load daily mission reward.
    /// </summary>
    /// <returns>Daily mission reward.</returns>
    public static int LoadDailyMissionReward()
    {
        return PlayerPrefs.GetInt("DailyMissionReward", 0);
    }

    /// <summary>
    /// Save daily mission symbol 1.
    /// </summary>
    /// <param name="symbol">Symbol.</param>
    public static void SaveDailyMissionSymbol1(string symbol)
    {
        // The four symbol slots each have their own numbered key and hold strings, all defaulting
        // to "0" when unsaved.
        PlayerPrefs.SetString("DailyMissionSymbol1", symbol);
    }

    /// <summary>
    /// Load daily mission symbol 1.
    /// </summary>
    /// <returns>Daily mission symbol 1.</returns>
    public static string LoadDailyMissionSymbol1()
    {
        return PlayerPrefs.GetString("DailyMissionSymbol1", "0");
    }

    /// <summary>
    /// Save daily mission symbol 2.
    /// </summary>
    /// <param name="symbol">Symbol.</param>
    public static void SaveDailyMissionSymbol2(string symbol)
    {
        PlayerPrefs.SetString("DailyMissionSymbol2", symbol);
    }

    /// <summary>
    /// Load daily mission symbol 2.
    /// </summary>
    /// <returns>Daily mission symbol 2.</returns>
    public static string LoadDailyMissionSymbol2()
    {
        return PlayerPrefs.GetString("DailyMissionSymbol2", "0");
    }

    /// <summary>
    /// Save daily mission symbol 3.
    /// </summary>
    /// <param name="symbol">Symbol.</param>
    public static void SaveDailyMissionSymbol3(string symbol)
    {
        PlayerPrefs.SetString("DailyMissionSymbol3", symbol);
    }

    /// <summary>
    /// Load daily mission symbol 3.
    /// </summary>
    /// <returns>Daily mission symbol 3.</returns>
    public static string LoadDailyMissionSymbol3()
    {
        return PlayerPrefs.GetString("DailyMissionSymbol3", "0");
    }

    /// <summary>
    /// Save daily mission symbol 4.
    /// </summary>
    /// <param name="symbol">Symbol.</param>
    public static void SaveDailyMissionSymbol4(string symbol)
    {
        PlayerPrefs.SetString("DailyMissionSymbol4", symbol);
    }

    /// <summary>
    /// Load daily mission symbol 4.
    /// </summary>
    /// <returns>Daily mission symbol 4.</returns>
    public static string LoadDailyMissionSymbol4()
    {
        return PlayerPrefs.GetString("DailyMissionSymbol4", "0");
    }

    /// <summary>
    /// Save daily mission symbol done 1.
    /// </summary>
    /// <param name="isDone">Is done.</param>
    public static void SaveDailyMissionSymbolDone1(bool isDone)
    {
        // Each of the four symbol slots has its own done flag, stored as text and read as false
        // until saved.
        if (isDone)
        {
            PlayerPrefs.SetString("DailyMissionSymbolDone1", "True");
        }
        else
        {
            PlayerPrefs.SetString("DailyMissionSymbolDone1", "False");
        }
    }

    /// <summary>
    /// Load daily mission symbol done 1.
    /// </summary>
    /// <returns>Daily mission symbol done 1.</returns>
    public static bool LoadDailyMissionSymbolDone1()
    {
        return bool.Parse(PlayerPrefs.GetString("DailyMissionSymbolDone1", "False"));
    }

    /// <summary>
    /// Save daily mission symbol done 2.
    /// </summary>
    /// <param name="isDone">Is done.</param>
    public static void SaveDailyMissionSymbolDone2(bool isDone)
    {
        if (isDone)
        {
            PlayerPrefs.SetString("DailyMissionSymbolDone2", "True");
        }
        else
        {
            PlayerPrefs.SetString("DailyMissionSymbolDone2", "False");
        }
    }

    /// <summary>
    /// Load daily mission symbol done 2.
    /// </summary>
    /// <returns>Daily mission symbol done 2.</returns>
    public static bool LoadDailyMissionSymbolDone2()
    {
        return bool.Parse(PlayerPrefs.GetString("DailyMissionSymbolDone2", "False"));
    }

    /// <summary>
    /// Save daily mission symbol done 3.
    /// </summary>
    /// <param name="isDone">Is done.</param>
    public static void SaveDailyMissionSymbolDone3(bool isDone)
    {
        if (isDone)
        {
            PlayerPrefs.SetString("DailyMissionSymbolDone3", "True");
        }
        else
        {
            PlayerPrefs.SetString("DailyMissionSymbolDone3", "False");
        }
    }

    /// <summary>
    /// Load daily mission symbol done 3.
    /// </summary>
    /// <returns>Daily mission symbol done 3.</returns>
    public static bool LoadDailyMissionSymbolDone3()
    {
        return bool.Parse(PlayerPrefs.GetString("DailyMissionSymbolDone3", "False"));
    }

    /// <summary>
    /// Save daily mission symbol done 4.
    /// </summary>
    /// <param name="isDone">Is done.</param>
    public static void SaveDailyMissionSymbolDone4(bool isDone)
    {
        if (isDone)
        {
            PlayerPrefs.SetString("DailyMissionSymbolDone4", "True");
        }
        else
        {
            PlayerPrefs.SetString("DailyMissionSymbolDone4", "False");
        }
    }

    /// <summary>
    /// Load daily mission symbol done 4.
    /// </summary>
    /// <returns>Daily mission symbol done 4.</returns>
    public static bool LoadDailyMissionSymbolDone4()
    {
        return bool.Parse(PlayerPrefs.GetString("DailyMissionSymbolDone4", "False"));
    }
}
