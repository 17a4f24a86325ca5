/*
 * Runs the character shop on the starter platform as a singleton MonoBehaviour. It lines the
 * characters up along Z, lets a horizontal swipe browse them, and keeps a camera on the browsed
 * one while its distance slowly swings in and out. Coins and bills are kept through GameData and
 * spent on unlocking characters, per-character upgrade levels, three single-use items and a random
 * box; when the balance is short it offers the first in-app pack that covers the gap through
 * AlleTro.Bridge. Store callbacks such as BuyPackCoins, RestoreCar and the Refund methods change
 * the same stored data. Init runs after Awake, and its coroutines wait for PatternSystem loading
 * (and GUIControllerGP, for the price ones) before they touch the UI, until StartAnimation stops
 * them all for a race.
 */
using AlleTro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ShopCharacter : MonoBehaviour
{
    /// <summary>
    /// Currency of a price. Coin and Bill are spent from stored balances in this class; Euros is
    /// handled only by BuyCar, which sends a store purchase request instead.
    /// </summary>
    public enum PriceType
    {
        Coin,
        Bill,
        Euros
    }
    /// <summary>
    /// Kind of reward UseBox picked. It is returned inside a BoxItemInfo so the caller can show
    /// what was granted.
    /// </summary>
    public enum BoxItem
    {
        Impulse,
        Shield,
        FullMultiply,
        Coin,
        Bill
    }
    /// <summary>
    /// Inspector entry for one selectable character. isUnLock and the three levels are overwritten
    /// from GameData in Init, so their inspector values matter only until then.
    /// </summary>
    [System.Serializable]
    public class CharacterData
    {
        public GameObject player;
        public string name;
        public int price;
        public PriceType priceType;
        /// <summary>
        /// Shown by SetCarCost while the character is locked. BuyCar compares the balance with
        /// price, not with this text, and neither field is derived from the other.
        /// </summary>
        public string priceText;
        public bool isUnLock;
        /// <summary>
        /// Each level counts upgrades bought for this character. It also indexes the matching
        /// ItemData array for the next step's price, clamped to the last entry once the level
        /// reaches the array length.
        /// </summary>
        public int nitroLevel;
        public int magnetLevel;
        public int multScoreLevel;
    }
    /// <summary>
    /// Price of one upgrade step or of one unit of a single-use item or box.
    /// </summary>
    [System.Serializable]
    public class ItemData
    {
        public int price;
        public PriceType priceType;
    }
    /// <summary>
    /// Result of one UseBox call. amount is in units of the item, or coins or bills for the two
    /// currency rewards.
    /// </summary>
    public class BoxItemInfo
    {
        public BoxItem item;
        public int amount;
    }
    /// <summary>
    /// Label text for the no-ads and double-coins offers once bought. The Refund methods replace it
    /// with the store price on Android when the store is ready.
    /// </summary>
    public const string textPurchased = "DONE!";
    /// <summary>
    /// When set, Start wipes unlocks, upgrade levels, item counts and balances before Init. It sets
    /// coins to 100000 and bills to 200000, and leaves the no-ads and double-coins flags alone.
    /// </summary>
    public bool reset;
    public AlleTro.Bridge bridge;
    /// <summary>
    /// Chooses between two animation paths: the AnimatorController component on the character, or
    /// child Animators tagged "IdleAnimIni" (AnimatorIni, AnimatorRace).
    /// </summary>
    public bool charactersWithBones;
    public bool enemyWithBones;
    /// <summary>
    /// Gates only the fade-in in IdleSoundOn; fading out the characters not browsed runs
    /// regardless.
    /// </summary>
    public bool playIdleSoundInStarterPlatform;
    public CharacterData[] players;
    public GameObject enemyFollow;
    /// <summary>
    /// Volume change per frame during idle fades. With a target of 0.5, a fade from silence takes
    /// 25 frames.
    /// </summary>
    private float deltaIdleVolume = 0.02f;

    /// <summary>
    /// One ItemData per upgrade step, so each array's length is the maximum level for that upgrade.
    /// </summary>
    public ItemData[] nitroLevels;
    public ItemData[] magnetLevels;
    public ItemData[] multScoreLevels;
    public ItemData shield;
    /// <summary>
    /// Cached counts of single-use items, loaded from GameData in Init. Add and Use methods write
    /// them back and refresh the HUD.
    /// </summary>
    private int shieldsOwned;
    public ItemData fullMultiply;
    private int fullMultiplysOwned;
    public ItemData box;
    public ItemData impulse;
    private int impulsesOwned;

    /// <summary>
    /// Indexed by absolute mission id, that is the first mission of the current group plus the
    /// mission's place in it.
    /// </summary>
    public int[] missionPrice;
    public int freeCoins;
    /// <summary>
    /// Pack sizes, in the same order as the product id arrays in
    /// AskForCoinsPackage/AskForBillsPackage and the id checks in BuyPackCoins/BuyPackBills, which
    /// read indices 0 to 2.
    /// </summary>
    public int[] buyCoinsAmount;
    public int[] buyBillsAmount;
    /// <summary>
    /// Character p stands at z = startPosZ - p * diffPosZ; with startPosZ 0 and diffPosZ 5,
    /// character 2 stands at z = -10.
    /// </summary>
    public float startPosZ;
    public float diffPosZ;
    /// <summary>
    /// Race flags, set and cleared only through the Start/End methods and read through IsAnimation
    /// and IsEnemyAnimation.
    /// </summary>
    private bool anim;
    private bool enemyAnim;
    /// <summary>
    /// Target volume of every fade-in, taken from the first character's AudioSource in Awake and
    /// used for all characters.
    /// </summary>
    private float idleVolume;

    /// <summary>
    /// Fixed Euler angles applied to both the shop camera and the score camera before placing them
    /// with CamPos.
    /// </summary>
    public float camRotX;
    public float camRotY;
    /// <summary>
    /// While true, Update moves camDist back and forth. StartAnimation clears it and Init sets it
    /// again.
    /// </summary>
    private bool camSpring = true;
    /// <summary>
    /// camDist swings between camDistIni - camDistInc and camDistIni + camDistInc; with 10 and 1
    /// the camera distance moves between 9 and 11.
    /// </summary>
    public float camDistIni;
    public float camDistInc;
    private float camDist;
    public float camHeight;
    private float camDistMax;
    private float camDistMin;
    /// <summary>
    /// Direction of the current swing, and the last time camDist moved, used for the two-second
    /// pause at each end.
    /// </summary>
    private bool camCloser;
    private float camUpdateTime;

    public GameObject sidewalksBehind;
    public GameObject buildingsBehind;
    public RuntimeAnimatorController animacionIni;
    public RuntimeAnimatorController animacionRace;

    /// <summary>
    /// indexSelect is the character being browsed; selecCorrect is the confirmed one stored under
    /// "SelectPlayer". They differ while the player looks at another character without confirming
    /// it.
    /// </summary>
    private int indexSelect;
    private int selecCorrect;
    /// <summary>
    /// Pointer position at the press that WaitInput saw; SelectCar measures the swipe against it.
    /// </summary>
    private Vector3 getMousePos;
    private string getKey;
    private string getKeyDir;
    private bool input;

    /// <summary>
    /// Set just before each store purchase request. Nothing in this class clears it.
    /// </summary>
    [HideInInspector]
    public bool buying;
    /// <summary>
    /// Set in Awake; other classes and some methods here reach the shop through it.
    /// </summary>
    public static ShopCharacter instance;

    /// <summary>
    /// Each flag chooses a group of stored values to overwrite. Per-character values use the loop
    /// index, and global ones are written again on every pass with the same value. resetPlayers
    /// marks every character unlocked and zeroes the high score; resetItems zeroes the three levels
    /// and sets 5 impulses, 5 shields and 0 full multiplies. With an empty players array nothing is
    /// written. There is no SaveToDisk here; Init, run right after by Start, saves through
    /// InitUnlock for character 0.
    /// </summary>
    void ResetData(bool resetPlayers, bool resetItems, bool coins, bool noAds, bool coinsx2)
    {
        for (int p = 0; p < players.Length; p++)
        {
            if (resetPlayers)
            {
                GameData.SaveUnlockCar(true, p);
                GameData.SaveHighScore(0);
            }
            if (resetItems)
            {
                GameData.SaveNitroLevel(0, p);
                GameData.SaveMagnetLevel(0, p);
                GameData.SaveMultScoreLevel(0, p);
                GameData.SaveImpulses(5);
                GameData.SaveShields(5);
                GameData.SaveFullMultiplys(0);
            }
            if (coins)
            {
                GameData.SaveCoin(100000);
                GameData.SaveBill(200000);
            }
            if (noAds)
            {
                GameData.SaveNoAds(false);
            }
            if (coinsx2)
            {
                GameData.SaveCoinsx2(false);
            }
        }
    }

    /// <summary>
    /// Character 0 is always unlocked, and that state is written to disk each time. The others take
    /// their state from GameData.
    /// </summary>
    void InitUnlock(int nplayer)
    {
        if (nplayer == 0)
        {
            players[nplayer].isUnLock = true;
            GameData.SaveUnlockCar(true, nplayer);
            GameData.SaveToDisk();
        }
        else
        {
            players[nplayer].isUnLock = GameData.LoadUnlockCar(nplayer);
        }
    }
    /// <summary>
    /// The three level loaders copy the stored level of one character into its CharacterData, where
    /// the upgrade checks compare it with the array length.
    /// </summary>
    void InitNitro(int nplayer)
    {
        players[nplayer].nitroLevel = GameData.LoadNitroLevel(nplayer);
    }
    void InitMagnet(int nplayer)
    {
        players[nplayer].magnetLevel = GameData.LoadMagnetLevel(nplayer);
    }
    void InitMultScore(int nplayer)
    {
        players[nplayer].multScoreLevel = GameData.LoadMultScoreLevel(nplayer);
    }
    /// <summary>
    /// Global counts. Init calls these once per character, and every call loads the same value.
    /// </summary>
    void InitShield()
    {
        shieldsOwned = GameData.LoadShields();
    }
    void InitFullMultiply()
    {
        fullMultiplysOwned = GameData.LoadFullMultiplys();
    }
    void InitImpulse()
    {
        impulsesOwned = GameData.LoadImpulses();
    }
    /// <summary>
    /// Sets the singleton before any Start runs and disables every character's idle AudioSource, so
    /// the first IdleSoundOn fades in from silence. Every character needs an AudioSource, and
    /// players must not be empty, since the target volume comes from character 0.
    /// </summary>
    void Awake()
    {
        instance = this;
        InitEnemyFollow();
        foreach (CharacterData p in players)
        {
            p.player.GetComponent<AudioSource>().enabled = false;
        }
        idleVolume = players[0].player.GetComponent<AudioSource>().volume;
    }
    /// <summary>
    /// ResetData has to come first so that Init loads the wiped values.
    /// </summary>
    void Start()
    {
        if (reset)
        {
            ResetData(true, true, true, false, false);
        }
        Init();
    }
    /// <summary>
    /// Places the confirmed character for the score screen and aims the score camera at it. The
    /// height is the top of the controller's box minus 1.3, and z follows the shop line-up.
    /// indexSelect is set too, because CamPos reads the browsed index. camDist is reset so the
    /// camera starts at the initial distance.
    /// </summary>
    public void ShowCarOnScore()
    {
        indexSelect = selecCorrect = PlayerPrefs.GetInt("SelectPlayer");
        Controller currController = players[selecCorrect].player.GetComponent<Controller>();
        AnimatorIni(selecCorrect, 1f);
        float xPos = 0f;
        float yPos = currController.GetBoxCenter().y + currController.GetBoxSize().y / 2f - 1.3f;
        float zPos = startPosZ - selecCorrect * diffPosZ;
        currController.transform.localPosition = new Vector3(xPos, yPos, zPos);
        currController.transform.localRotation = Quaternion.Euler(0, 0, 0);
        camDist = camDistIni;
        camDistMax = camDist + camDistInc;
        camDistMin = camDist - camDistInc;
        GUIControllerGP.instance.cameraScore.transform.localRotation = Quaternion.Euler(camRotX, camRotY, 0f);
        GUIControllerGP.instance.cameraScore.transform.position = CamPos(GUIControllerGP.instance.cameraScore.transform);
        GUIControllerGP.instance.cameraScore.SetActive(true);
    }
    /// <summary>
    /// Prepares every character for the shop. Their Controllers are disabled and they are placed in
    /// line with idle animation, and their saved unlocks and levels are loaded. The selection is
    /// read before the loop, and the camera is placed only after the characters, because CamPos
    /// uses the selected character's position. WaitInput and MoveToCar are started by name so
    /// StartEnemyAnimation can stop them by name. The price and input coroutines wait for loading
    /// before they touch the GUI.
    /// </summary>
    public void Init()
    {
        ShowSidewalksBehind();
        camSpring = true;
        indexSelect = selecCorrect = PlayerPrefs.GetInt("SelectPlayer");
        for (int p = 0; p < players.Length; p++)
        {
            Controller currController = players[p].player.GetComponent<Controller>();
            currController.enabled = false;
            players[p].player.SetActive(true);
            AnimatorIni(p, 1f);
            if (instance.charactersWithBones)
            {
                players[p].player.GetComponent<AnimatorController>().Resume();
                players[p].player.GetComponent<AnimatorController>().SetPlayerId(p);
                players[p].player.GetComponent<AnimatorController>().PlayerIdle();
            }
            players[p].player.transform.localPosition = GetIniPlayerPos(p);
            players[p].player.transform.localRotation = GetIniPlayerRot();
            InitUnlock(p);
            InitNitro(p);
            InitMagnet(p);
            InitMultScore(p);
            InitShield();
            InitFullMultiply();
            InitImpulse();
        }
        camDist = camDistIni;
        camDistMax = camDist + camDistInc;
        camDistMin = camDist - camDistInc;
        CameraFollow.instace.transform.localRotation = Quaternion.Euler(camRotX, camRotY, 0f);
        CameraFollow.instace.transform.position = CamPos(CameraFollow.instace.transform);

        StartCoroutine(SetUpgradeItemsCost());
        StartCoroutine(InitSingleUseItemsCost());
        StartCoroutine("WaitInput");
        UpdateCarInfo();
        StartCoroutine("MoveToCar");
    }
    /// <summary>
    /// Shop position of a character: centred on x, 0.1 above the platform, spaced along Z.
    /// </summary>
    public Vector3 GetIniPlayerPos(int playerIndex)
    {
        return new Vector3(0f, 0.1f, startPosZ - playerIndex * diffPosZ);
    }
    public Quaternion GetIniPlayerRot()
    {
        return Quaternion.Euler(0, 0, 0);
    }
    /// <summary>
    /// Fades in the browsed character's idle sound and fades out all others. Repeated calls are
    /// cheap: IdleSoundOn returns at once when the source is already enabled, and IdleSoundOff when
    /// it is already disabled.
    /// </summary>
    void UpdateIdleSounds()
    {
        for (int p = 0; p < players.Length; p++)
        {
            if (p == indexSelect)
            {
                StartCoroutine(IdleSoundOn(p));
            }
            else
            {
                StartCoroutine(IdleSoundOff(p));
            }
        }
    }
    /// <summary>
    /// Runs only when the source is off, so a second call for the same character does nothing.
    /// Volume rises by deltaIdleVolume each frame; with idleVolume 0.5 that is 25 steps.
    /// </summary>
    IEnumerator IdleSoundOn(int nplayer)
    {
        AudioSource idle = players[nplayer].player.GetComponent<AudioSource>();
        if (!idle.enabled && playIdleSoundInStarterPlatform)
        {
            idle.volume = 0;
            idle.enabled = true;
            while (idle.volume < idleVolume)
            {
                idle.volume += deltaIdleVolume;
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
            // The last step can overshoot, for example 0.49 + 0.02 = 0.51, so the volume is set to
            // the exact target.
            idle.volume = idleVolume;
        }
    }
    /// <summary>
    /// Lowers volume each frame until it is zero, then disables the source. Disabling it is what
    /// lets a later IdleSoundOn run its fade.
    /// </summary>
    IEnumerator IdleSoundOff(int nplayer)
    {
        AudioSource idle = players[nplayer].player.GetComponent<AudioSource>();
        if (idle.enabled)
        {
            while (idle.volume > 0)
            {
                idle.volume -= deltaIdleVolume;
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
            idle.enabled = false;
            // Browsed back before the fade-out ended: IdleSoundOn found the source still on, so it starts here.
            if (nplayer == indexSelect)
            {
                StartCoroutine(IdleSoundOn(nplayer));
            }
        }
    }
    void Update()
    {
        CamSpring();
    }
    /// <summary>
    /// Moves camDist by a fixed step per frame (not scaled by deltaTime) toward the current bound.
    /// Past the bound it holds until two seconds pass without movement, then reverses. MoveToCar
    /// picks up the new distance through CamPos.
    /// </summary>
    void CamSpring()
    {
        if (camSpring)
        {
            // The step depends on the game's pixel size; a pixelSize of 0.001 gives 0.1 per frame.
            float increment = 0.0001f / GameController.instace.pixelSize;
            float updatedura = 2f;
            if (camCloser)
            {
                if (camDist > camDistMin)
                {
                    camDist = camDist - increment;
                    camUpdateTime = Time.time;
                }
                else
                {
                    // camUpdateTime was refreshed on the last moving frame, so the two seconds
                    // count from when the bound was crossed.
                    if (Time.time - camUpdateTime > updatedura)
                    {
                        camCloser = false;
                    }
                }
            }
            else
            {
                if (camDist < camDistMax)
                {
                    camDist = camDist + increment;
                    camUpdateTime = Time.time;
                }
                else
                {
                    if (Time.time - camUpdateTime > updatedura)
                    {
                        camCloser = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Camera target: at camHeight above the browsed character's x and z, pulled back along the
    /// camera's forward axis by camDist. For a character at z = -10, forward (0,0,1), camDist 10
    /// and camHeight 3, this gives (0, 3, -20).
    /// </summary>
    Vector3 CamPos(Transform cam)
    {
        return new Vector3(players[indexSelect].player.transform.position.x, camHeight, players[indexSelect].player.transform.position.z) - cam.transform.forward * camDist;
    }
    /// <summary>
    /// Confirms the browsed character when it is unlocked, writing PlayerPrefs only if the choice
    /// changed, and returns true. For a locked character it returns false and the confirmed
    /// selection stays as it was.
    /// </summary>
    public bool SelectPlayer()
    {
        if (players[indexSelect].isUnLock == true)
        {
            if (indexSelect != selecCorrect)
            {
                selecCorrect = indexSelect;
                PlayerPrefs.SetInt("SelectPlayer", selecCorrect);
            }
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Coin and Bill prices are checked against the stored balance; if it covers the price, it is
    /// spent and the character unlocked at once. Otherwise a pack offer opens. For Euros a store
    /// purchase is requested with the id AppEventHandler gives for this index, and unlocking is
    /// left to the code that handles the store result.
    /// </summary>
    public void BuyCar()
    {
        if (players[indexSelect].priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= players[indexSelect].price)
            {
                AddCoins(-players[indexSelect].price);
                UnlockCar(indexSelect);
            }
            else
            {
                AskForCoinsPackage(players[indexSelect].price);
            }
        }
        else
        if (players[indexSelect].priceType == PriceType.Bill)
        {
            if (GameData.LoadBill() >= players[indexSelect].price)
            {
                AddBills(-players[indexSelect].price);
                UnlockCar(indexSelect);
            }
            else
            {
                AskForBillsPackage(players[indexSelect].price);
            }
        }
        else
        if (players[indexSelect].priceType == PriceType.Euros)
        {
            buying = true;
            AlleTro.Bridge.buyProduct(AppEventHandler.GetPlayerId(indexSelect));
        }
    }
    /// <summary>
    /// Persists the unlock, hides the price panel and plays the purchase sound before saving to
    /// disk.
    /// </summary>
    public void UnlockCar(int index)
    {
        players[index].isUnLock = true;
        GameData.SaveUnlockCar(true, index);
        GUIControllerGP.instance.ShowCarCost(false);
        SoundManager.instance.PlayingSound("BuyClic", false);
        GameData.SaveToDisk();
    }
    /// <summary>
    /// missionID adds the group's first id; if the group starts at 6 and nMission is 2,
    /// missionPrice[8] is charged and mission 8 marked done.
    /// </summary>
    public void BuyMission(int nMission)
    {
        int missionID = Missions.instance.GetFirstMissionInGroup() + nMission;
        if (GameData.LoadCoin() >= missionPrice[missionID])
        {
            AddCoins(-missionPrice[missionID]);
            GameData.SaveMissionDone(missionID, true);
            GUIControllerGP.instance.UpdateMissions();
            SoundManager.instance.PlayingSound("BuyClic", false);
            GameData.SaveToDisk();
        }
        else
        {
            AskForCoinsPackage(missionPrice[missionID]);
        }
    }
    /// <summary>
    /// rest is the shortfall shown to the player. Packs are tried in array order, and the first one
    /// that brings the current balance up to the price is chosen. Example: balance 300, price 1000,
    /// amounts [500, 2000, 5000]: 800 falls short, 2300 covers it, so the second pack is offered
    /// and rest is 700. If no pack covers the price, nothing is shown.
    /// </summary>
    void AskForCoinsPackage(int price)
    {
        int rest = price - GameData.LoadCoin();
        // Product ids line up by index with buyCoinsAmount; BuyPackCoins maps the same ids back to
        // those amounts.
        string[] buyCoinsPackages = { "com.calvonia.championsridingtrails.stackofcoins", "com.calvonia.championsridingtrails.pileofcoins", "com.calvonia.championsridingtrails.vaultofcoins" };
        for (int c = 0; c < buyCoinsAmount.Length; c++)
        {
            if (GameData.LoadCoin() + buyCoinsAmount[c] >= price)
            {
                // With the store ready, a confirm dialog shows the shortfall, the pack size and
                // the localized price. Otherwise a store load is requested and a message with the
                // shortfall is shown instead; either way the loop stops at the first fitting pack.
                if (Bridge.IsStoreLoaded && Bridge.IsConnected)
                {
                    AlleTro.Dialog dialog = AlleTro.Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_03"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_04") + rest.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_05") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_06") + buyCoinsAmount[c].ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_07") + AlleTro.Bridge.getProductLocalizedPrice(buyCoinsPackages[c]) + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_08"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02"));
                    // The pack id is stored because the dialog callback receives only a bool;
                    // OnBuyMoreCoinsDialogComplete reads it back.
                    GameData.SavePackageToBuy(buyCoinsPackages[c]);
                    dialog.OnComplete += OnBuyMoreCoinsDialogComplete;
                    break;
                }
                else
                {
                    AlleTro.Bridge.loadStore();
                    AlleTro.Bridge.showMessage(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_15"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_16") + rest.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_17") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_18"));
                }
                break;
            }
        }
    }
    /// <summary>
    /// Same pack choice as AskForCoinsPackage, against the bill balance and the bill packs.
    /// </summary>
    void AskForBillsPackage(int price)
    {
        int rest = price - GameData.LoadBill();
        string[] buyBillsPackages = { "com.calvonia.championsridingtrails.bunchofbucks", "com.calvonia.championsridingtrails.heapofbucks", "com.calvonia.championsridingtrails.crateofbucks" };
        for (int b = 0; b < buyBillsAmount.Length; b++)
        {
            if (GameData.LoadBill() + buyBillsAmount[b] >= price)
            {
                if (Bridge.IsStoreLoaded && Bridge.IsConnected)
                {
                    AlleTro.Dialog dialog = AlleTro.Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_09"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_10") + rest.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_11") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_12") + buyBillsAmount[b].ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_13") + AlleTro.Bridge.getProductLocalizedPrice(buyBillsPackages[b]) + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_14"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02"));
                    GameData.SavePackageToBuy(buyBillsPackages[b]);
                    // Shares the coins completion handler, which only buys whatever package id was
                    // stored.
                    dialog.OnComplete += OnBuyMoreCoinsDialogComplete;
                    break;
                }
                else
                {
                    AlleTro.Bridge.loadStore();
                    AlleTro.Bridge.showMessage(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_19"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_20") + rest.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_21") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_22"));
                    break;
                }
            }
        }
    }
    /// <summary>
    /// On a true result, flags the purchase and requests the stored package from the store; a false
    /// result does nothing.
    /// </summary>
    void OnBuyMoreCoinsDialogComplete(bool result)
    {
        if (result)
        {
            instance.buying = true;
            AlleTro.Bridge.buyProduct(GameData.LoadPackageToBuy());
        }
    }
    /**
    * @return true if the nitro upgrade is complete
    */
    public bool UpgradeNitro()
    {
        // The stored level picks the price of the next step, clamped so a maxed upgrade still
        // reads the last entry. With three levels and level 3, ind becomes 2; the level check
        // below then refuses the purchase, and since money is enough, no pack is offered either.
        int ind = GameData.LoadNitroLevel(indexSelect);
        if (ind >= nitroLevels.Length)
        {
            ind = nitroLevels.Length - 1;
        }
        if (nitroLevels[ind].priceType == PriceType.Coin)
        {
            // Both the balance and the cap are checked. The cap uses the in-memory level, which is
            // kept equal to the stored one by the save that follows each increment.
            if (GameData.LoadCoin() >= nitroLevels[ind].price && players[indexSelect].nitroLevel < nitroLevels.Length)
            {
                AddCoins(-nitroLevels[ind].price);
                players[indexSelect].nitroLevel++;
                GameData.SaveNitroLevel(players[indexSelect].nitroLevel, indexSelect);
                // Refreshes the displayed prices so the GUI shows the cost of the following level.
                StartCoroutine(SetUpgradeItemsCost());
                GameData.SaveToDisk();
                return true;
            }
            else
                if (GameData.LoadCoin() < nitroLevels[ind].price)
            {
                AskForCoinsPackage(nitroLevels[ind].price);
            }
        }
        else
            if (nitroLevels[ind].priceType == PriceType.Bill)
        {
            if (GameData.LoadBill() >= nitroLevels[ind].price && players[indexSelect].nitroLevel < nitroLevels.Length)
            {
                AddBills(-nitroLevels[ind].price);
                players[indexSelect].nitroLevel++;
                GameData.SaveNitroLevel(players[indexSelect].nitroLevel, indexSelect);
                StartCoroutine(SetUpgradeItemsCost());
                GameData.SaveToDisk();
                return true;
            }
            else
                if (GameData.LoadBill() < nitroLevels[ind].price)
            {
                AskForBillsPackage(nitroLevels[ind].price);
            }
        }
        return false;
    }
    /**
    * @return true if the magnet upgrade is complete
    */
    public bool UpgradeMagnet()
    {
        // Same flow as UpgradeNitro, using magnetLevels and the magnet level of the browsed
        // character.
        int ind = GameData.LoadMagnetLevel(indexSelect);
        if (ind >= magnetLevels.Length)
        {
            ind = magnetLevels.Length - 1;
        }
        if (magnetLevels[ind].priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= magnetLevels[ind].price && players[indexSelect].magnetLevel < magnetLevels.Length)
            {
                AddCoins(-magnetLevels[ind].price);
                players[indexSelect].magnetLevel++;
                GameData.SaveMagnetLevel(players[indexSelect].magnetLevel, indexSelect);
                StartCoroutine(SetUpgradeItemsCost());
                GameData.SaveToDisk();
                return true;
            }
            else
                if (GameData.LoadCoin() < magnetLevels[ind].price)
            {
                AskForCoinsPackage(magnetLevels[ind].price);
            }
        }
        else
            if (magnetLevels[ind].priceType == PriceType.Bill)
        {
            if (GameData.LoadBill() >= magnetLevels[ind].price && players[indexSelect].magnetLevel < magnetLevels.Length)
            {
                AddBills(-magnetLevels[ind].price);
                players[indexSelect].magnetLevel++;
                GameData.SaveMagnetLevel(players[indexSelect].magnetLevel, indexSelect);
                StartCoroutine(SetUpgradeItemsCost());
                GameData.SaveToDisk();
                return true;
            }
            else
                if (GameData.LoadBill() < magnetLevels[ind].price)
            {
                AskForBillsPackage(magnetLevels[ind].price);
            }
        }
        return false;
    }
    /**
    * @return true if the mult up upgrade is complete
    */
    public bool UpgradeMultScore()
    {
        // Same flow as UpgradeNitro, using multScoreLevels and the score-multiplier level of the
        // browsed character.
        int ind = GameData.LoadMultScoreLevel(indexSelect);
        if (ind >= multScoreLevels.Length)
        {
            ind = multScoreLevels.Length - 1;
        }
        if (multScoreLevels[ind].priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= multScoreLevels[ind].price && players[indexSelect].multScoreLevel < multScoreLevels.Length)
            {
                AddCoins(-multScoreLevels[ind].price);
                players[indexSelect].multScoreLevel++;
                GameData.SaveMultScoreLevel(players[indexSelect].multScoreLevel, indexSelect);
                StartCoroutine(SetUpgradeItemsCost());
                GameData.SaveToDisk();
                return true;
            }
            else
                if (GameData.LoadCoin() < multScoreLevels[ind].price)
            {
                AskForCoinsPackage(multScoreLevels[ind].price);
            }
        }
        else
            if (multScoreLevels[ind].priceType == PriceType.Bill)
        {
            if (GameData.LoadBill() >= multScoreLevels[ind].price && players[indexSelect].multScoreLevel < multScoreLevels.Length)
            {
                AddBills(-multScoreLevels[ind].price);
                players[indexSelect].multScoreLevel++;
                GameData.SaveMultScoreLevel(players[indexSelect].multScoreLevel, indexSelect);
                StartCoroutine(SetUpgradeItemsCost());
                GameData.SaveToDisk();
                return true;
            }
            else
                if (GameData.LoadBill() < multScoreLevels[ind].price)
            {
                AskForBillsPackage(multScoreLevels[ind].price);
            }
        }
        return false;
    }
    /// <summary>
    /// Only charges for a box and returns whether it was paid for; the contents are rolled and
    /// granted by UseBox.
    /// </summary>
    public bool BuyBox()
    {
        if (box.priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= box.price)
            {
                AddCoins(-box.price);
                return true;
            }
            else
                if (GameData.LoadCoin() < box.price)
            {
                AskForCoinsPackage(box.price);
            }
        }
        else
            if (box.priceType == PriceType.Bill)
        {
            if (GameData.LoadBill() >= box.price)
            {
                AddBills(-box.price);
                return true;
            }
            else
                if (GameData.LoadBill() < box.price)
            {
                AskForBillsPackage(box.price);
            }
        }
        return false;
    }
    /// <summary>
    /// Counts the opened box toward the active mission and saves that count, then rolls the reward.
    /// </summary>
    public BoxItemInfo UseBox()
    {
        if (Missions.instance.IsMissionKeyActive("USE_MAGIC_BOX"))
        {
            Missions.instance.totalMagicBoxes++;
            GameData.SaveTotalMagicBoxes(Missions.instance.totalMagicBoxes);
            GameData.SaveToDisk();
        }

        BoxItemInfo boxItemInfo = new BoxItemInfo();

        // Random.Range with ints excludes the upper bound, so both rolls are 0 to 99. The first
        // picks the item, the second the amount.
        int randomBoxItem = Random.Range(0, 100);
        int randomAmount = Random.Range(0, 100);
        // Item bands: 0-24 shield, 25-39 impulse, 40-54 full multiply, 55-89 coins, 90-99 bills.
        // An item already at consumibleItemsMax fails its test and the roll falls through; with
        // shields full, a roll of 10 passes the impulse test and gives impulses, and with all
        // three full, any roll under 90 gives coins.
        if (randomBoxItem < 25 && shieldsOwned < GameController.instace.consumibleItemsMax)
        {
            boxItemInfo.item = BoxItem.Shield;
            // amount
            if (randomAmount < 35)
            {
                boxItemInfo.amount = 1;
            }
            else if (randomAmount < 70)
            {
                boxItemInfo.amount = 2;
            }
            else if (randomAmount < 85)
            {
                boxItemInfo.amount = 3;
            }
            else if (randomAmount < 95)
            {
                boxItemInfo.amount = 4;
            }
            else
            {
                boxItemInfo.amount = 5;
            }
            // Adds the rolled amount through AddShields, which saves it and updates the HUD count.
            AddShields(boxItemInfo.amount);
        }
        else
            if (randomBoxItem < 40 && impulsesOwned < GameController.instace.consumibleItemsMax)
        {
            boxItemInfo.item = BoxItem.Impulse;
            // amount
            if (randomAmount < 35)
            {
                boxItemInfo.amount = 1;
            }
            else if (randomAmount < 70)
            {
                boxItemInfo.amount = 2;
            }
            else if (randomAmount < 85)
            {
                boxItemInfo.amount = 3;
            }
            else if (randomAmount < 95)
            {
                boxItemInfo.amount = 4;
            }
            else
            {
                boxItemInfo.amount = 5;
            }
            AddImpulses(boxItemInfo.amount);
        }
        else
            if (randomBoxItem < 55 && fullMultiplysOwned < GameController.instace.consumibleItemsMax)
        {
            boxItemInfo.item = BoxItem.FullMultiply;
            // amount
            if (randomAmount < 35)
            {
                boxItemInfo.amount = 1;
            }
            else if (randomAmount < 70)
            {
                boxItemInfo.amount = 2;
            }
            else if (randomAmount < 85)
            {
                boxItemInfo.amount = 3;
            }
            else if (randomAmount < 95)
            {
                boxItemInfo.amount = 4;
            }
            else
            {
                boxItemInfo.amount = 5;
            }
            AddFullMultiplys(boxItemInfo.amount);
        }
        else
            if (randomBoxItem < 90)
        {
            // Coin tiers go from 50 up to 3000, in the same amount bands.
            boxItemInfo.item = BoxItem.Coin;
            // amount
            if (randomAmount < 35)
            {
                boxItemInfo.amount = 50;
            }
            else if (randomAmount < 70)
            {
                boxItemInfo.amount = 200;
            }
            else if (randomAmount < 85)
            {
                boxItemInfo.amount = 600;
            }
            else if (randomAmount < 95)
            {
                boxItemInfo.amount = 1500;
            }
            else
            {
                boxItemInfo.amount = 3000;
            }
            AddCoins(boxItemInfo.amount);
        }
        else
        {
            // Reached for rolls 90-99 and for any lower roll whose earlier bands were all skipped;
            // it grants 1 to 10 bills.
            boxItemInfo.item = BoxItem.Bill;
            // amount
            if (randomAmount < 35)
            {
                boxItemInfo.amount = 1;
            }
            else if (randomAmount < 70)
            {
                boxItemInfo.amount = 3;
            }
            else if (randomAmount < 85)
            {
                boxItemInfo.amount = 5;
            }
            else if (randomAmount < 95)
            {
                boxItemInfo.amount = 7;
            }
            else
            {
                boxItemInfo.amount = 10;
            }
            AddBills(boxItemInfo.amount);
        }
        return boxItemInfo;
    }
    /// <summary>
    /// Updates the cache, persists it and refreshes the HUD in one place; BuyImpulse and UseBox go
    /// through here.
    /// </summary>
    public void AddImpulses(int amount)
    {
        impulsesOwned += amount;
        GameData.SaveImpulses(impulsesOwned);
        GameData.SaveToDisk();
        GUIControllerGP.instance.SetImpulseAmount(impulsesOwned);
    }
    /// <summary>
    /// Refuses without any pack offer when already at the cap; otherwise this is the usual
    /// pay-or-offer-pack pattern, buying one unit.
    /// </summary>
    public bool BuyImpulse()
    {
        if (impulsesOwned >= GameController.instace.consumibleItemsMax)
        {
            return false;
        }

        if (impulse.priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= impulse.price)
            {
                AddCoins(-impulse.price);
                AddImpulses(1);
                return true;
            }
            else
                if (GameData.LoadCoin() < impulse.price)
            {
                AskForCoinsPackage(impulse.price);
            }
        }
        else
            if (impulse.priceType == PriceType.Bill)
        {
            if (GameData.LoadBill() >= impulse.price)
            {
                AddBills(-impulse.price);
                AddImpulses(1);
                return true;
            }
            else
                if (GameData.LoadBill() < impulse.price)
            {
                AskForBillsPackage(impulse.price);
            }
        }
        return false;
    }
    /// <summary>
    /// Spends one impulse only when one is owned, and saves at once. The mission counter rises in
    /// memory only; nothing here saves it.
    /// </summary>
    public bool UseImpulse()
    {
        if (ShopCharacter.instance.GetImpulsesOwned() > 0)
        {
            impulsesOwned--;
            GameData.SaveImpulses(impulsesOwned);
            GUIControllerGP.instance.SetImpulseAmount(impulsesOwned);
            GameData.SaveToDisk();
            if (Missions.instance.IsMissionKeyActive("USE_IMPULSE"))
            {
                Missions.instance.totalImpulses++;
            }
            return true;
        }
        return false;
    }
    public void SetImpulsesOwned(int num)
    {
        impulsesOwned = num;
    }
    public int GetImpulsesOwned()
    {
        return impulsesOwned;
    }
    public void AddShields(int amount)
    {
        shieldsOwned += amount;
        GameData.SaveShields(shieldsOwned);
        GameData.SaveToDisk();
        GUIControllerGP.instance.SetShieldAmount(shieldsOwned);
    }
    public bool BuyShield()
    {
        if (shieldsOwned >= GameController.instace.consumibleItemsMax)
        {
            return false;
        }

        if (shield.priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= shield.price)
            {
                AddCoins(-shield.price);
                AddShields(1);
                return true;
            }
            else
                if (GameData.LoadCoin() < shield.price)
            {
                AskForCoinsPackage(shield.price);
            }
        }
        else
            if (shield.priceType == PriceType.Bill)
        {
            if (GameData.LoadBill() >= shield.price)
            {
                AddBills(-shield.price);
                AddShields(1);
                return true;
            }
            else
                if (GameData.LoadBill() < shield.price)
            {
                AskForBillsPackage(shield.price);
            }
        }
        return false;
    }
    /// <summary>
    /// During the tutorial it reports success and refreshes the HUD without spending a shield.
    /// </summary>
    public bool UseShield()
    {
        if (GameController.instace.IsDoingTutorial())
        {
            GUIControllerGP.instance.SetShieldAmount(shieldsOwned);
            return true;
        }

        if (ShopCharacter.instance.GetShieldsOwned() > 0)
        {
            shieldsOwned--;
            GameData.SaveShields(shieldsOwned);
            GUIControllerGP.instance.SetShieldAmount(shieldsOwned);
            GameData.SaveToDisk();
            if (Missions.instance.IsMissionKeyActive("USE_SHIELD"))
            {
                Missions.instance.totalShields++;
            }
            return true;
        }
        return false;
    }
    public void SetShieldsOwned(int num)
    {
        shieldsOwned = num;
    }
    public int GetShieldsOwned()
    {
        return shieldsOwned;
    }
    public void AddFullMultiplys(int amount)
    {
        fullMultiplysOwned += amount;
        GameData.SaveFullMultiplys(fullMultiplysOwned);
        GameData.SaveToDisk();
        GUIControllerGP.instance.SetFullMultiplyAmount(fullMultiplysOwned);
    }
    public bool BuyFullMultiply()
    {
        if (fullMultiplysOwned >= GameController.instace.consumibleItemsMax)
        {
            return false;
        }

        if (fullMultiply.priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= fullMultiply.price)
            {
                AddCoins(-fullMultiply.price);
                AddFullMultiplys(1);
                return true;
            }
            else
                if (GameData.LoadCoin() < fullMultiply.price)
            {
                AskForCoinsPackage(fullMultiply.price);
            }
        }
        else
            if (fullMultiply.priceType == PriceType.Bill)
        {
            if (GameData.LoadBill() >= fullMultiply.price)
            {
                AddBills(-fullMultiply.price);
                AddFullMultiplys(1);
                return true;
            }
            else
                if (GameData.LoadBill() < fullMultiply.price)
            {
                AskForBillsPackage(fullMultiply.price);
            }
        }
        return false;
    }
    /// <summary>
    /// Spends one full multiply only when one is owned, saving and refreshing the HUD; the mission
    /// counter rises in memory only.
    /// </summary>
    public bool UseFullMultiply()
    {
        if (ShopCharacter.instance.GetFullMultiplysOwned() > 0)
        {
            fullMultiplysOwned--;
            GameData.SaveFullMultiplys(fullMultiplysOwned);
            GUIControllerGP.instance.SetFullMultiplyAmount(fullMultiplysOwned);
            GameData.SaveToDisk();

            if (Missions.instance.IsMissionKeyActive("USE_FULLMULTIPLY"))
            {
                Missions.instance.totalFullMultiplys++;
            }

            return true;
        }
        return false;
    }
    public void SetFullMultiplysOwned(int num)
    {
        fullMultiplysOwned = num;
    }
    public int GetFullMultiplysOwned()
    {
        return fullMultiplysOwned;
    }

    /// <summary>
    /// Waits until the GUI exists and pattern loading has finished, then shows the next-step price
    /// of each upgrade for the browsed character. The index is clamped as in the upgrade methods,
    /// so a maxed upgrade shows its last price.
    /// </summary>
    public IEnumerator SetUpgradeItemsCost()
    {
        while (GUIControllerGP.instance == null || PatternSystem.instance == null || !PatternSystem.instance.GetLoadingComplete())
        {
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return 0;
            }
        }
        int ind = GameData.LoadNitroLevel(indexSelect);
        if (ind >= nitroLevels.Length)
        {
            ind = nitroLevels.Length - 1;
        }
        GUIControllerGP.instance.SetNitroCost(nitroLevels[ind].price, nitroLevels[ind].priceType);
        ind = GameData.LoadMagnetLevel(indexSelect);
        if (ind >= magnetLevels.Length)
        {
            ind = magnetLevels.Length - 1;
        }
        GUIControllerGP.instance.SetMagnetCost(magnetLevels[ind].price, magnetLevels[ind].priceType);
        ind = GameData.LoadMultScoreLevel(indexSelect);
        if (ind >= multScoreLevels.Length)
        {
            ind = multScoreLevels.Length - 1;
        }
        GUIControllerGP.instance.SetMultScoreCost(multScoreLevels[ind].price, multScoreLevels[ind].priceType);
    }
    /// <summary>
    /// Waits the same way, then shows the fixed prices of box and single-use items. The counts are
    /// read from GameData, which matches the cache right after Init.
    /// </summary>
    public IEnumerator InitSingleUseItemsCost()
    {
        while (GUIControllerGP.instance == null || PatternSystem.instance == null || !PatternSystem.instance.GetLoadingComplete())
        {
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return 0;
            }
        }
        GUIControllerGP.instance.SetBoxCost(box.price, box.priceType);
        GUIControllerGP.instance.SetImpulseCost(impulse.price, impulse.priceType);
        GUIControllerGP.instance.SetShieldCost(shield.price, shield.priceType);
        GUIControllerGP.instance.SetFullMultiplyCost(fullMultiply.price, fullMultiply.priceType);
        GUIControllerGP.instance.SetImpulseAmount(GameData.LoadImpulses());
        GUIControllerGP.instance.SetShieldAmount(GameData.LoadShields());
        GUIControllerGP.instance.SetFullMultiplyAmount(GameData.LoadFullMultiplys());
    }
    /// <summary>
    /// After loading, it turns on the browsed character's idle sound and refreshes the shop info,
    /// then polls once per frame. A press on the initial screen, with the missions, daily mission
    /// and daily reward panels closed, records the pointer and starts a SelectCar swipe. The loop
    /// never ends by itself; StartEnemyAnimation or StartAnimation stops it.
    /// </summary>
    IEnumerator WaitInput()
    {
        while (PatternSystem.instance == null || !PatternSystem.instance.GetLoadingComplete())
        {
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return 0;
            }
        }
        UpdateIdleSounds();
        UpdateCarInfo();
        while (true)
        {
            if (GUIControllerGP.instance.IsInitialScreen())
            {
                if (!GUIControllerGP.instance.IsMissionsOpen() && !GUIControllerGP.instance.IsDailyMissionOpen() && !GUIControllerGP.instance.IsDailyRewardOpen())
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        getMousePos = Input.mousePosition;
                        StartCoroutine(SelectCar());
                    }
                }
            }
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return 0;
            }
        }

    }
    /// <summary>
    /// Follows one press until the pointer has moved more than 40 pixels horizontally or the button
    /// is released. A swipe steps the browsed index by one and wraps: with 5 characters, a negative
    /// drag at index 0 gives 4, and a positive one at 4 gives 0. Only one step is taken per press,
    /// and the info is refreshed even when nothing changed.
    /// </summary>
    IEnumerator SelectCar()
    {
        bool done = false;
        while (!done)
        {
            // right
            if (Input.mousePosition.x - getMousePos.x < -40)
            {
                indexSelect--;
                if (indexSelect < 0)
                {
                    indexSelect = players.Length - 1;
                }
                SoundManager.instance.PlayingSound("Swap", false, Camera.main.transform.position);
                done = true;
            }
            // left
            else
            if (Input.mousePosition.x - getMousePos.x > 40)
            {
                indexSelect++;
                if (indexSelect > players.Length - 1)
                {
                    indexSelect = 0;
                }
                SoundManager.instance.PlayingSound("Swap", false, Camera.main.transform.position);
                done = true;
            }
            if (Input.GetMouseButtonUp(0))
            {
                done = true;
            }
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return 0;
            }
        }
        UpdateCarInfo();
    }
    /// <summary>
    /// Syncs sound and GUI with the browsed character: idle fades, price panel for a locked
    /// character, and upgrade bars.
    /// </summary>
    void UpdateCarInfo()
    {
        UpdateIdleSounds();
        if (players[indexSelect].isUnLock)
        {
            GUIControllerGP.instance.ShowCarCost(false);
        }
        else
        {
            GUIControllerGP.instance.ShowCarCost(true);
            GUIControllerGP.instance.SetCarCost(players[indexSelect].priceText, players[indexSelect].priceType);
        }
        GUIControllerGP.instance.UpdateUpgradeBars();
    }
    /// <summary>
    /// After loading, moves the camera 15% of the way to CamPos each frame, recomputing the target
    /// because camDist and the browsed index keep changing. It snaps to the target once within
    /// 0.01. For a still target 10 units away, the gap shrinks by 0.85 each frame and closes in
    /// about 43 frames.
    /// </summary>
    IEnumerator MoveToCar()
    {
        while (PatternSystem.instance == null || !PatternSystem.instance.GetLoadingComplete())
        {
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return 0;
            }
        }
        while (true)
        {
            Vector3 newPos = CamPos(CameraFollow.instace.transform);
            while (!CamAtCar())
            {
                CameraFollow.instace.transform.position = Vector3.Lerp(CameraFollow.instace.transform.position, newPos, 0.15f);
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
                newPos = CamPos(CameraFollow.instace.transform);
            }
            CameraFollow.instace.transform.position = newPos;
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
    /// <summary>
    /// 0.01 is the snap tolerance used by MoveToCar.
    /// </summary>
    bool CamAtCar()
    {
        return Vector3.Distance(CameraFollow.instace.transform.position, CamPos(CameraFollow.instace.transform)) <= 0.01f;
    }
    /// <summary>
    /// The confirmed character, not the one being browsed.
    /// </summary>
    public int GetSelectedPlayer()
    {
        return selecCorrect;
    }
    /// <summary>
    /// Only for characters without bones: tagged Animators get the intro controller at the given
    /// speed, and every other child Animator is frozen at speed 0.
    /// </summary>
    public void AnimatorIni(int playerIndex, float speed)
    {
        if (!charactersWithBones)
        {
            Animator[] animators = players[playerIndex].player.GetComponentsInChildren<Animator>();
            foreach (Animator anim in animators)
            {
                if (anim.gameObject.tag == "IdleAnimIni")
                {
                    anim.runtimeAnimatorController = animacionIni;
                    anim.speed = speed;
                }
                else
                {
                    anim.speed = 0;
                }
            }
        }
    }
    /// <summary>
    /// Without bones, tagged Animators switch to the race controller and all child Animators run at
    /// the given speed. With bones, the run is started on the confirmed character and playerIndex
    /// is not used.
    /// </summary>
    public void AnimatorRace(int playerIndex, float speed)
    {
        if (!charactersWithBones)
        {
            Animator[] animators = players[playerIndex].player.GetComponentsInChildren<Animator>();
            foreach (Animator anim in animators)
            {
                if (anim.gameObject.tag == "IdleAnimIni")
                {
                    anim.runtimeAnimatorController = animacionRace;
                    anim.speed = speed;
                }
                else
                {
                    anim.speed = speed;
                }
            }
        }
        else
        {
            players[GetSelectedPlayer()].player.GetComponent<AnimatorController>().CharacterRun();
        }
    }
    /// <summary>
    /// Renames the enemy object and disables its follow controller so it stays still until a race
    /// begins.
    /// </summary>
    void InitEnemyFollow()
    {
        enemyFollow.name = "EnemyFollow";
        enemyFollow.GetComponent<ControllerEnemyFollow>().enabled = false;
    }
    /// <summary>
    /// Stops only the two coroutines started by name, so the price coroutines can still finish. The
    /// enemy is lined up with the confirmed character using -(index * diffPosZ), without startPosZ.
    /// </summary>
    public void StartEnemyAnimation()
    {
        enemyAnim = true;
        enemyFollow.SetActive(true);
        StopCoroutine("WaitInput");
        StopCoroutine("MoveToCar");
        enemyFollow.transform.localPosition = new Vector3(enemyFollow.transform.localPosition.x, enemyFollow.transform.localPosition.y, -(selecCorrect * diffPosZ));
        enemyFollow.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
    }
    /// <summary>
    /// Stops every coroutine on this component, including input, camera follow, price refreshes and
    /// idle fades in progress, and freezes the distance swing.
    /// </summary>
    public void StartAnimation()
    {
        anim = true;
        camSpring = false;
        StopAllCoroutines();
    }
    public void EndEnemyAnimation()
    {
        enemyAnim = false;
    }
    public void EndAnimation()
    {
        anim = false;
    }
    public bool IsEnemyAnimation()
    {
        return enemyAnim;
    }
    public bool IsAnimation()
    {
        return anim;
    }
    /// <summary>
    /// Sets the runtime flag, persists it, disables both offer buttons and greys their labels with
    /// the purchased text.
    /// </summary>
    public void BuyNoAds()
    {
        print("Comprado");
        GameController.instace.noAds = true;
        GameData.SaveNoAds(true);
        GUIControllerGP.instance.noAdsBttShop.isEnabled = false;
        GUIControllerGP.instance.noAdsBttBuyCoins.isEnabled = false;
        GUIControllerGP.instance.noAdsShop.text = ShopCharacter.textPurchased;
        GUIControllerGP.instance.noAdsBuyCoins.text = ShopCharacter.textPurchased;
        GUIControllerGP.instance.noAdsShop.color = Color.gray;
        GUIControllerGP.instance.noAdsBuyCoins.color = Color.gray;
        GameData.SaveToDisk();
    }
    /// <summary>
    /// Reverses BuyNoAds. On Android the labels show the store price when the store is ready;
    /// otherwise a store load is requested and the text is left as it was. On other platforms only
    /// the colour returns to white.
    /// </summary>
    public void RefundNoAds()
    {
        GameController.instace.noAds = false;
        GameData.SaveNoAds(false);
        GUIControllerGP.instance.noAdsBttShop.isEnabled = true;
        GUIControllerGP.instance.noAdsBttBuyCoins.isEnabled = true;
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Bridge.IsConnected && Bridge.IsStoreLoaded)
            {
                GUIControllerGP.instance.noAdsShop.text = AlleTro.Bridge.getProductLocalizedPrice("com.calvonia.championsridingtrails.noads");
                GUIControllerGP.instance.noAdsBuyCoins.text = AlleTro.Bridge.getProductLocalizedPrice("com.calvonia.championsridingtrails.noads");
            }
            else
            {
                AlleTro.Bridge.loadStore();
            }
        }
        GUIControllerGP.instance.noAdsShop.color = Color.white;
        GUIControllerGP.instance.noAdsBuyCoins.color = Color.white;
        GameData.SaveToDisk();
    }
    /// <summary>
    /// Same as BuyNoAds for the double-coins offer, plus the purchase sound.
    /// </summary>
    public void BuyCoinsx2()
    {
        SoundManager.instance.PlayingSound("BuyClic", false);
        GameController.instace.coinsx2 = true;
        GameData.SaveCoinsx2(true);
        GUIControllerGP.instance.coinsx2BttShop.isEnabled = false;
        GUIControllerGP.instance.coinsx2BttBuyCoins.isEnabled = false;
        GUIControllerGP.instance.coinsx2Shop.text = ShopCharacter.textPurchased;
        GUIControllerGP.instance.coinsx2BuyCoins.text = ShopCharacter.textPurchased;
        GUIControllerGP.instance.coinsx2Shop.color = Color.gray;
        GUIControllerGP.instance.coinsx2BuyCoins.color = Color.gray;
        GameData.SaveToDisk();
    }
    /// <summary>
    /// Reverses BuyCoinsx2 with the same Android store handling as RefundNoAds.
    /// </summary>
    public void RefundCoinsx2()
    {
        GameController.instace.coinsx2 = false;
        GameData.SaveCoinsx2(false);
        GUIControllerGP.instance.coinsx2BttShop.isEnabled = true;
        GUIControllerGP.instance.coinsx2BttBuyCoins.isEnabled = true;
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Bridge.IsConnected && Bridge.IsStoreLoaded)
            {
                GUIControllerGP.instance.coinsx2Shop.text = AlleTro.Bridge.getProductLocalizedPrice("com.calvonia.championsridingtrails.doublecoins");
                GUIControllerGP.instance.coinsx2BuyCoins.text = AlleTro.Bridge.getProductLocalizedPrice("com.calvonia.championsridingtrails.doublecoins");
            }
            else
            {
                AlleTro.Bridge.loadStore();
            }
        }
        GUIControllerGP.instance.coinsx2Shop.color = Color.white;
        GUIControllerGP.instance.coinsx2BuyCoins.color = Color.white;
        GameData.SaveToDisk();
    }
    /// <summary>
    /// Maps a pack product id to its buyCoinsAmount entry; an unknown id adds 0 but still plays the
    /// sound.
    /// </summary>
    public void BuyPackCoins(string packId)
    {
        SoundManager.instance.PlayingSound("BuyClic", false);
        int amount = 0;
        if (packId == "com.calvonia.championsridingtrails.stackofcoins")
        {
            amount = buyCoinsAmount[0];
        }
        else if (packId == "com.calvonia.championsridingtrails.pileofcoins")
        {
            amount = buyCoinsAmount[1];
        }
        else if (packId == "com.calvonia.championsridingtrails.vaultofcoins")
        {
            amount = buyCoinsAmount[2];
        }
        AddCoins(amount);
    }
    /// <summary>
    /// Credits the bill pack. If the purchase was started from the save-me flow, as recorded in
    /// GameData, the flag is cleared. When the player is still in a run with no life left, DoSaveMe
    /// is invoked by name 0.1 s later.
    /// </summary>
    public void BuyPackBills(string packId)
    {
        SoundManager.instance.PlayingSound("BuyClic", false);
        int amount = 0;
        if (packId == "com.calvonia.championsridingtrails.bunchofbucks")
        {
            amount = buyBillsAmount[0];
        }
        else if (packId == "com.calvonia.championsridingtrails.heapofbucks")
        {
            amount = buyBillsAmount[1];
        }
        else if (packId == "com.calvonia.championsridingtrails.crateofbucks")
        {
            amount = buyBillsAmount[2];
        }
        AddBills(amount);
        if (GameData.LoadBuyingNutsFromSaveMe())
        {
            GameData.SaveBuyingNutsFromSaveMe(false);
            if (GameController.instace.IsPlaying() && GameAttribute.gameAttribute.life <= 0f)
            {
                Invoke("DoSaveMe", 0.1f);
            }
        }
    }
    /// <summary>
    /// Maps each character product id to a fixed index from 2 to 15 and unlocks it. An unknown id
    /// only plays the sound, hides the price panel and saves. Characters 0 and 1 have no id here.
    /// </summary>
    public void RestoreCar(string packId)
    {
        SoundManager.instance.PlayingSound("BuyClic", false);
        GUIControllerGP.instance.ShowCarCost(false);
        if (packId == "com.calvonia.championsridingtrails.thirdplayer")
        {
            players[2].isUnLock = true;
            GameData.SaveUnlockCar(true, 2);
        }
        else if (packId == "com.calvonia.championsridingtrails.fourthplayer")
        {
            players[3].isUnLock = true;
            GameData.SaveUnlockCar(true, 3);
        }
        else if (packId == "com.calvonia.championsridingtrails.fifthplayer")
        {
            players[4].isUnLock = true;
            GameData.SaveUnlockCar(true, 4);
        }
        else if (packId == "com.calvonia.championsridingtrails.sixthplayer")
        {
            players[5].isUnLock = true;
            GameData.SaveUnlockCar(true, 5);
        }
        else if (packId == "com.calvonia.championsridingtrails.seventhplayer")
        {
            players[6].isUnLock = true;
            GameData.SaveUnlockCar(true, 6);
        }
        else if (packId == "com.calvonia.championsridingtrails.eighthplayer")
        {
            players[7].isUnLock = true;
            GameData.SaveUnlockCar(true, 7);
        }
        else if (packId == "com.calvonia.championsridingtrails.nineplayer")
        {
            players[8].isUnLock = true;
            GameData.SaveUnlockCar(true, 8);
        }
        else if (packId == "com.calvonia.championsridingtrails.tenplayer")
        {
            players[9].isUnLock = true;
            GameData.SaveUnlockCar(true, 9);
        }
        else if (packId == "com.calvonia.championsridingtrails.elevenplayer")
        {
            players[10].isUnLock = true;
            GameData.SaveUnlockCar(true, 10);
        }
        else if (packId == "com.calvonia.championsridingtrails.twelveplayer")
        {
            players[11].isUnLock = true;
            GameData.SaveUnlockCar(true, 11);
        }
        else if (packId == "com.calvonia.championsridingtrails.thirteenplayer")
        {
            players[12].isUnLock = true;
            GameData.SaveUnlockCar(true, 12);
        }
        else if (packId == "com.calvonia.championsridingtrails.fourteenplayer")
        {
            players[13].isUnLock = true;
            GameData.SaveUnlockCar(true, 13);
        }
        else if (packId == "com.calvonia.championsridingtrails.fifteenplayer")
        {
            players[14].isUnLock = true;
            GameData.SaveUnlockCar(true, 14);
        }
        else if (packId == "com.calvonia.championsridingtrails.sixteenplayer")
        {
            players[15].isUnLock = true;
            GameData.SaveUnlockCar(true, 15);
        }
        GameData.SaveToDisk();
    }
    /// <summary>
    /// Locks the character again and persists it; the price panel is not updated here.
    /// </summary>
    public void RefundCar(int index)
    {
        players[index].isUnLock = false;
        GameData.SaveUnlockCar(false, index);
        GameData.SaveToDisk();
    }
    /// <summary>
    /// Resumes the save-me countdown and then runs the same handler as tapping the save-me button.
    /// </summary>
    private void DoSaveMe()
    {
        GameController.instace.ResumeSaveMeCountDown();
        GUICallbacks.instance.OnClickGPSaveMe();
    }
    /// <summary>
    /// On iOS and Android, shows the "free-coins" rewarded ad if one is ready; otherwise it asks
    /// for one and shows a message. On other platforms freeCoins are added at once.
    /// </summary>
    public void FreeCoins()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if (AlleTro.Bridge.isAvailableHZIncentivizedAd("free-coins"))
            {
                AlleTro.Bridge.showHZIncentivizedAd("free-coins");
            }
            else
            {
                AlleTro.Bridge.fetchHZIncentivizedAd("free-coins");
                AlleTro.Bridge.showMessage(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
            }
        }
        else
        {
            SoundManager.instance.PlayingSound("BuyClic", false);
            AddCoins(freeCoins);
        }
    }
    /// <summary>
    /// Clears the video-complete flag before any ad shows and pauses the countdown only when an ad
    /// is actually shown. Off mobile, it calls the video-complete handler directly.
    /// </summary>
    public void FreeSaveMe()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            AppEventHandler.ResetSaveMeVideoComplete();
            if (AlleTro.Bridge.isAvailableHZIncentivizedAd("save-me"))
            {
                GameController.instace.PauseSaveMeCountDown();
                AlleTro.Bridge.showHZIncentivizedAd("save-me");
            }
            else
            {
                AlleTro.Bridge.fetchHZIncentivizedAd("save-me");
                AlleTro.Bridge.showMessage(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
            }
        }
        else
        {
            GUICallbacks.instance.OnGPSaveMeVideoComplete();
        }
    }
    /// <summary>
    /// Read-modify-write of the stored balance; negative amounts spend, and callers check the
    /// balance first. Each call saves to disk and updates the HUD total.
    /// </summary>
    public void AddCoins(int amount)
    {
        GameData.SaveCoin(GameData.LoadCoin() + amount);
        GameData.SaveToDisk();
        GUIControllerGP.instance.SetTotalCoins(GameData.LoadCoin());
    }
    /// <summary>
    /// Same as AddCoins for the bill balance and HUD total.
    /// </summary>
    public void AddBills(int amount)
    {
        GameData.SaveBill(GameData.LoadBill() + amount);
        GameData.SaveToDisk();
        GUIControllerGP.instance.SetTotalBills(GameData.LoadBill());
    }
    /// <summary>
    /// Returns the confirmed character's object; GetIndexSelect below returns the browsed index.
    /// </summary>
    public GameObject GetPlayer()
    {
        return players[selecCorrect].player;
    }
    public int GetIndexSelect()
    {
        return indexSelect;
    }
    public GameObject GetEnemy()
    {
        return enemyFollow;
    }
    /// <summary>
    /// The two backdrops are mutually exclusive: this shows buildings, and ShowSidewalksBehind,
    /// called from Init, shows sidewalks.
    /// </summary>
    public void ShowBuildingsBehind()
    {
        sidewalksBehind.SetActive(false);
        buildingsBehind.SetActive(true);
    }
    public void ShowSidewalksBehind()
    {
        sidewalksBehind.SetActive(true);
        buildingsBehind.SetActive(false);
    }
}
