/*
 * Runs one endless three-lane run as a scene-wide singleton. StartPlaying resets the tutorial and
 * timers, places the player and the chasing enemy, and starts the UpdateGame coroutine. While the
 * run is loaded, unpaused and alive, that coroutine adds multiplied distance as score, raises
 * speed per distance travelled and spawns random enemies. raceTime, advanced in Update, is the
 * shared clock for enemy start, tutorial timing and the save-me countdown. SaveMe revives a run in
 * place, ResetGame closes it and may show an ad, and EndPlaying clears the state. Tutorial steps
 * must be reported through TutorialStepDone in array order before EndTutorial stores completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using AlleTro;
using Parse;

/// <summary>
/// Awake, Start and Update also run in the editor, which is why StartPlaying checks
/// Application.isPlaying before starting anything.
/// </summary>
[ExecuteInEditMode]
public class GameController : MonoBehaviour {

    [Header("Character")]
	public CameraFollow cameraFol;
	public int selectPlayer;

    [Header("Position for start")]
	public Vector3 posStart;
	public Vector3 posStartSaveMe;

    [Header("Follow Enemy")]
	public float enemyFollowDistance;

    [Header("Time to more Random Enemies")]
	public float[] moreEnemiesTimeMin;
	public float[] moreEnemiesTimeMax;
	/// <summary>
	/// raceTime threshold that, once passed in UpdateEnemies, lets one more random enemy become a
	/// spawn candidate.
	/// </summary>
	private float moreEnemiesTime;
	/// <summary>
	/// How many leading entries of enemyRandom UpdateEnemies may try to run. It starts at 1 (or 0
	/// with no random enemies) and can reach moreEnemiesTimeMin.Length + 1.
	/// </summary>
	private int numEnemies;

    [Header("Tutorial")]
    [HideInInspector]
    public float tutorialGUIoffset = 0.1f;

    [Header("Game Speed")]
	public float speedAddEveryDistance = 300;	
	public float speedAdd = 0.5f;				
	public float speedMax = 20f;				
	public float speedLessSideHit = 2.7f;

    [Header("Effects Multipliers")]
    public float nitroTimeFactor = 1f;
    public float magnetTimeFactor = 1f;
    public float multScoreTimeFactor = 1f;

    [Header("Impulse")]
    public int impulseSpeed = 7;
    public int impulseTime = 10;

    [Header("Shield")]
    public int shieldHits = 1;
    public int shieldTime = 30;

    [Header("FullMultiply")]
    public int fullMultiplyValue = 5;

    [Header("Cross settings")]
	public bool nearCrossStop = true; 
	public float nearCrossDistBefore = 30f;
	public float nearCrossDistAfter = 0.5f;

    [Header("Cross stops between events")]
	public CrossStop[] crossStops;

    [Header("SaveMe rules")]
    public float saveMeTime = 3f;

    [Header("GameOver rules")]
    public float scoreMax = 1000000000;

    [Header("ConsumibleItems max")]
    public int consumibleItemsMax = 9999;

    [Header("Score values")]
	public float scoreAddObs = 50f;
	public float scoreAddEnemy = 500f;
	public float scoreAddItem = 100f;
	public float scoreAddRamp = 50f;
	public float scoreAddRampBus = 100f;
    public float scoreAddFall = 100f;

	private bool gameplay;
	private bool initialized;
	/// <summary>
	/// Spawn spot for random enemies whenever they are (re)collected, 20 units behind the origin on
	/// z.
	/// </summary>
	private Vector3 posStartEnemies = new Vector3(0,1.1f,-20);
	/// <summary>
	/// Time.time of the last successful spawn; UpdateEnemies requires more than one second since
	/// then.
	/// </summary>
	private float newEnemyTime;	
	/// <summary>
	/// Percent chance per eligible frame: Random.Range(0, 100) on ints yields 0..99, so a value of
	/// 4 passes on 4 of 100 outcomes.
	/// </summary>
	public float newEnemyOdds = 4f;		
	public float enemyStayDuration = 1f;
	public float enemyStayTime = 60f;
	private float percentCount;
	/// <summary>
	/// Raw distance (speed times time, without score multipliers) since the last speed step;
	/// UpdateSpeed resets it to 0 at each step.
	/// </summary>
	private float distanceCheck;
	/// <summary>
	/// Seconds of raceTime before random enemies are collected and enabled, and (plus 0.1) before
	/// UpdateEnemies may spawn them.
	/// </summary>
	private float initEnemyRandomTime = 2f;
	private bool enemyRandInitialized;

	[HideInInspector]
	public float raceTime;
	[HideInInspector]
	public int countAddSpeed;

    [HideInInspector]
    public Controller player;
    [HideInInspector]
    public ControllerEnemyFollow enemyFollow;	
	[HideInInspector]
	public List<ControllerEnemyRandom> enemyRandom;

	[HideInInspector]
	public float pixelSize = 1;

    [Header("Symbol time rules")]
	public float missionSymbolMinTime = 15;
	[HideInInspector]
	public float missionSymbolTime;

    [Header("Bill time rules")]
    public float billMinTime = 60;
    public float billOdds = 5;
    [HideInInspector]
    public float billTime;

    [Header("Powerup time rules")]
	public float powerupMinTime  = 10;
	[HideInInspector]
	public float powerupTime;
    public float nitroMinTime = 60;
    [HideInInspector]
    public float nitroTime;
    public float magnetMinTime = 45;
    [HideInInspector]
   	public float magnetTime;
    public float multMinTime = 45;
    [HideInInspector]
   	public float multTime;
    [HideInInspector]
    public float jumpMinTime = 60;
    [HideInInspector]
    public float jumpTime;
    public float verticalObstacleMinTime = 15;
    public float verticalObstacleIniTime = 60;
    public float verticalObstacleMoreTime = 180;
    [HideInInspector]
    public float verticalObstacleTime;
    public float verticalCoinsMinTime = 60;
    public float verticalCoinsIniTime = 60; 
    [HideInInspector]
    public float verticalCoinsTime;

    [HideInInspector]
    public bool firstPlay;
    [HideInInspector]
    public bool saveMeUsed;
    /// <summary>
    /// Absolute deadline in Time.time. While pauseSaveMe is set, Update adds each frame's deltaTime
    /// to it, which pushes the deadline forward so the time left stays the same during the pause.
    /// </summary>
    private float waitTimeSM;
    private bool pauseSaveMe;

    [HideInInspector]
    public bool coinsx2;
    [HideInInspector]
    public bool noAds;

	/// <summary>
	/// Singleton reference set in Awake, so components can use it from their own Start.
	/// </summary>
	public static GameController instace;

	private bool tutorial;
	private float tutorialStepDoneTime;
	[HideInInspector]
	public int tutorialStep;
	public TutorialStep[] tutorialSteps;
	private float tutorialBlinkCont;
	private bool tutorialBlink = true;

	private bool wasUpdatedLastFrame;
    private bool isVideoAd;

    /// <summary>
    /// Four x positions bounding the three lanes, filled by InitCrossBorders.
    /// </summary>
    private float[] crossBorders;

    public AnimationClip itemBwClip;
	public AnimationClip itemFwClip;

    public Bridge bridge;

    void Awake()
	{
		instace = this;
	}

	void Start()
	{
        // The first-play grant below writes 3 impulses, 3 shields and 3 full multiplies straight
        // to GameData, overwriting any stored count.
        firstPlay = GameData.LoadFirstPlay();
        saveMeUsed = GameData.LoadUsedSaveMe();
        tutorial = GameData.LoadTutorial();
        if (firstPlay)
        {
            GameData.SaveImpulses(3);
            GameData.SaveShields(3);
            GameData.SaveFullMultiplys(3);
        }

        retinaProRuntimeDevice rpRuntimeDev = null;
		if (retinaProAtlasController.sharedInstance != null)
		{
            retinaProAtlasController.sharedInstance.getActiveDevice(out rpRuntimeDev);

            pixelSize = rpRuntimeDev.pixelSize;
        }

        coinsx2 = GameData.LoadCoinsx2();
        noAds = GameData.LoadNoAds();

        // Lane borders are fixed values, so computing them once here is enough for the whole
        // session.
        InitCrossBorders();
	}

	public void StartPlaying()
	{
		if(Application.isPlaying)
		{
			gameplay = true;

			// TutorialInit must run before InitGame, because the UpdateGame loop started there
			// reads tutorialStep on its first frame.
			TutorialInit();

			InitGame();
		}
	}

	public void EndPlaying()
	{
		// Clearing gameplay makes UpdateGame leave its loop at its next iteration and stops
		// raceTime from advancing.
		gameplay = false;
		initialized = false;

		InitTimes();

		GameAttribute.gameAttribute.Reset();

		// DisableEnemies checks the follower for null, so EndPlaying also works when no run has
		// initialized it.
		DisableEnemies();

		GUIControllerGP.instance.StopPlaying();

		countAddSpeed = 0;

		distanceCheck = 0;
	}

	/// <summary>
	/// Yields once per frame until tutorial is cleared by EndTutorial. When Time.timeScale is 0 it
	/// waits for a fixed update instead of a plain frame, the same yield pattern every loop here
	/// uses.
	/// </summary>
	public IEnumerator StartRecording()
	{
		while(tutorial == true)
		{
            if (Time.timeScale == 0) { yield return new WaitForFixedUpdate(); }
            else { yield return 0; }
        }
    }
	
	void Update ()
	{
		if(gameplay == true)
		{
			// Uses scaled deltaTime, so raceTime freezes while Time.timeScale is 0.
			raceTime += Time.deltaTime;
		}

        if (pauseSaveMe == true)
        {
            waitTimeSM += Time.deltaTime;
        }

    }

	public bool IsInitialized()
	{
		return initialized;
	}

	private void InitGame()
	{
		InitTimes();

		// Draws the first threshold from entry 0; later thresholds are drawn in UpdateEnemies as
		// numEnemies grows.
		moreEnemiesTime = UnityEngine.Random.Range (moreEnemiesTimeMin[0], moreEnemiesTimeMax[0]);
		if (PatternSystem.instance.amountEnemyRandom > 0) numEnemies = 1;
		else numEnemies = 0;

		InitPlayer ();
		InitEnemyFollow ();

		GameAttribute.gameAttribute.Init ();

		initialized = true;
		enemyRandInitialized = false;

		// Each StartPlaying starts a new UpdateGame loop; EndPlaying must clear gameplay first or
		// two loops would update the same run.
		StartCoroutine (UpdateGame ());
	}

	private void InitTimes()
	{
		raceTime = 0f;
		// Each timer starts at minus two thirds of its minimum. Example: billMinTime 60 gives
		// billTime -40. The vertical obstacle and vertical coin timers are not reset here.
		billTime = -billMinTime / 1.5f;
		magnetTime = -magnetMinTime / 1.5f;
		multTime = -multMinTime / 1.5f;
        jumpTime = -jumpMinTime / 1.5f;
        powerupTime = -powerupMinTime / 1.5f;
		nitroTime = -nitroMinTime / 1.5f;
		missionSymbolTime = -missionSymbolMinTime / 1.5f; 
	}

	private void InitPlayer()
	{
		// PlayerPrefs.GetInt returns 0 when "SelectPlayer" was never stored.
		selectPlayer = PlayerPrefs.GetInt ("SelectPlayer");
		player = ShopCharacter.instance.GetPlayer ().GetComponent<Controller> ();
		ColliderSpawnCheck.instance.SetPlayer(player.gameObject);
		GetPlayerController().InitPlayer ();
		cameraFol.Init (player.transform);
	}

	private void InitEnemyFollow()
	{
		enemyFollow = PatternSystem.instance.GetEnemyFollow().GetComponent<ControllerEnemyFollow>();
        enemyFollow.Enable();
		// Run is started on this component rather than on the enemy, so the coroutine belongs to
		// GameController.
		StartCoroutine (enemyFollow.Run ());
	}

	private void InitEnemyRandom()
	{
        // Rebuilds the list on each call, so controllers from an earlier run are not duplicated.
        enemyRandom.Clear();
		foreach(GameObject enemy in PatternSystem.instance.GetEnemyRandom())
		{
			ControllerEnemyRandom controller = enemy.GetComponent<ControllerEnemyRandom>();

			enemyRandom.Add(controller);

            controller.transform.position = posStartEnemies;

            controller.Enable();
        }
    }

    /// <summary>
    /// Same rebuild as InitEnemyRandom without calling Enable. It also moves the chasing enemy far
    /// off the track to (100, 1000, 100).
    /// </summary>
    private void ResetEnemies()
    {
        enemyFollow.transform.position = new Vector3(100, 1000, 100);

        enemyRandom.Clear();
        foreach (GameObject enemy in PatternSystem.instance.GetEnemyRandom())
        {
            ControllerEnemyRandom controller = enemy.GetComponent<ControllerEnemyRandom>();

            enemyRandom.Add(controller);

            controller.transform.position = posStartEnemies;
        }
    }

	/// <summary>
	/// The shop count is the source of truth. GotShield and GotFullMultiply follow the same steps:
	/// add num, store the new total and write GameData to disk.
	/// </summary>
	public void GotImpulse(int num) {
		ShopCharacter.instance.SetImpulsesOwned(ShopCharacter.instance.GetImpulsesOwned() + num);
		GameData.SaveImpulses(ShopCharacter.instance.GetImpulsesOwned());
		GameData.SaveToDisk();
	}
	public void GotShield(int num) {
		ShopCharacter.instance.SetShieldsOwned(ShopCharacter.instance.GetShieldsOwned() + num);
		GameData.SaveShields(ShopCharacter.instance.GetShieldsOwned());
		GameData.SaveToDisk();
	}
	public void GotFullMultiply(int num) {
		ShopCharacter.instance.SetFullMultiplysOwned(ShopCharacter.instance.GetFullMultiplysOwned () + num);
		GameData.SaveFullMultiplys(ShopCharacter.instance.GetFullMultiplysOwned());
		GameData.SaveToDisk();
	}

    IEnumerator UpdateGame()
    {
        while (gameplay == true)
        {
            if (PatternSystem.instance.GetLoadingComplete())
            {                
                if ((GameAttribute.gameAttribute.pause == false) && (GameAttribute.gameAttribute.isPlaying == true) && (GameAttribute.gameAttribute.life > 0))
                {
                    if(instace.GetPlayerController().transform.position.z > 0f)
                    {
                        // Random enemies are collected once per run. During the tutorial they wait
                        // until the "enemy" step is reached and 3 seconds have passed since the
                        // last step was completed.
                        if ((enemyRandInitialized == false) && (PatternSystem.instance.amountEnemyRandom > 0) && (instace.raceTime > initEnemyRandomTime))
                        {
                            // GetTutorialStepInd returns -1 when no "enemy" step exists, and
                            // tutorialStep is never below 0, so that case passes as soon as the
                            // tutorial check is reached.
                            if ((IsDoingTutorial() == false) ||
                                ((tutorialStep >= GetTutorialStepInd("enemy")) && (raceTime - tutorialStepDoneTime > 3.0f)))
                            {
                                InitEnemyRandom();
                                enemyRandInitialized = true;
                            }
                        }

                        // Per-frame order is tutorial hints, then distance, then speed, then
                        // enemies, so speed changes apply from the next frame's distance.
                        TutorialUpdateGUI();

                        UpdateDistance();
                        UpdateSpeed();
                        UpdateEnemies();
                    }
                }

                if (Time.timeScale == 0) { yield return new WaitForFixedUpdate(); }
                else { yield return 0; }
            }
            else
            {
                // Keeps yielding without updating while PatternSystem is still loading, so the
                // loop survives until loading completes.
                if (Time.timeScale == 0) { yield return new WaitForFixedUpdate(); }
                else { yield return 0; }
            }
        }
	}

	private void UpdateDistance()
	{
		// Multipliers stack by product. Example: mission reward 1, multiply active with
		// multiplyValue 2 and full multiply 5 give 10; at speed 10 and deltaTime 0.02 that adds 2.
		float multiplier = Missions.instance.GetScoreMultiplyReward();
		if(instace.GetPlayerController().IsMultiplyActive()) multiplier *= GameAttribute.gameAttribute.multiplyValue;

		if (instace.GetPlayerController ().IsFullMultiplyActive ()) {
			multiplier *= instace.fullMultiplyValue;
		}

		float distanceToAdd = GameAttribute.gameAttribute.speed * Time.deltaTime * multiplier;

		// Distance doubles as score. A step that would reach scoreMax is skipped entirely, so
		// distance stays below it.
		if((GameAttribute.gameAttribute.distance + distanceToAdd) < scoreMax)
		{
			GameAttribute.gameAttribute.distance += distanceToAdd;
			Missions.instance.distance += distanceToAdd;
			Missions.instance.totalDistance += distanceToAdd;
		}

		// Starts from the stored achievement index, so entries already passed are not checked
		// again. Each passed threshold stores i + 1 even when Game Center is not authenticated, so
		// that achievement is not unlocked on a later pass.
		for(int i = GameData.LoadPlayerAchievements(); i < AppEventHandler.AchievementPoints.Length; i++)
		{
			if(GameAttribute.gameAttribute.distance >= AppEventHandler.AchievementPoints[i])
			{
				if(AppEventHandler.IsPlayerGameCenterAuthenticated())
				{
					Bridge.UnlockAchievement(AppEventHandler.Achievements[i]);
				}
				GameData.SavePlayerAchievements(i+1);
			}
		}

		wasUpdatedLastFrame = !wasUpdatedLastFrame;
	}

    private void UpdateSpeed()
	{
		// Uses speed without score multipliers, so speed steps follow ground covered, not score.
		distanceCheck += GameAttribute.gameAttribute.speed * Time.deltaTime;
		if(distanceCheck >= speedAddEveryDistance)
		{
			// A step is skipped, but the counter still resets, when it would pass speedMax or the
			// side-hit penalty is not yet restored.
			if((GameAttribute.gameAttribute.speed + speedAdd) <= speedMax && GameAttribute.gameAttribute.SideHitRestored())
			{
				GameAttribute.gameAttribute.speed += speedAdd;
				countAddSpeed++;
			}

			// Clamps back to speedMax only when no sprint or impulse is active, which lets those
			// effects run above the cap.
			if(GameAttribute.gameAttribute.speed >= speedMax && !instace.GetPlayerController().IsSprintActive() && !instace.GetPlayerController().IsImpulseActive())
			{
				GameAttribute.gameAttribute.speed = speedMax;
			}

            // Any overshoot past speedAddEveryDistance is dropped rather than carried into the
            // next step.
            distanceCheck = 0;

        }
	}

	private void UpdateEnemies()
	{
		if ((enemyRandInitialized == true) && 
            (instace.raceTime > initEnemyRandomTime + 0.1f)) 
        {
			if ((Time.time - newEnemyTime > 1.0f) &&
				(UnityEngine.Random.Range (0, 100) < newEnemyOdds)) {

				int index = 0;
				bool newEnemy = false;

				// Example with threshold arrays of length 2: numEnemies goes 1 to 2 after the
				// first threshold, drawing entry 1, then 2 to 3 without a new draw. After that,
				// numEnemies exceeds the length and stops growing.
				if (numEnemies <= moreEnemiesTimeMin.Length) {
					if (raceTime > moreEnemiesTime) {
						if (numEnemies < moreEnemiesTimeMin.Length) {
							moreEnemiesTime = UnityEngine.Random.Range (moreEnemiesTimeMin [numEnemies], moreEnemiesTimeMax [numEnemies]);
						}
						numEnemies++;
					}
				}

				// Tries the first numEnemies controllers in order and stops at the first available
				// one whose Run succeeds, so at most one enemy starts per frame.
				while ((index < numEnemies) && (newEnemy == false)) 
				{
					ControllerEnemyRandom controller = enemyRandom [index];

					if (controller.isAvailable()) 
					{
						if (controller.Run ()) 
						{
							newEnemy = true;
							newEnemyTime = Time.time;
						}
					}

					index++;
				}
			}
		}
	}

    public void SetWaitTimeSaveMe()
    {
        // The countdown is an absolute time, so callers compare it against Time.time.
        waitTimeSM = Time.time + saveMeTime;
    }

    public float GetWaitTimeSaveMe()
    {
        return waitTimeSM;
    }

    /// <summary>
    /// Clears the deadline and the pause flag so the next countdown starts fresh.
    /// </summary>
    public void ResetSaveMe()
    {
        waitTimeSM = 0f;
        pauseSaveMe = false;

        SoundManager.instance.StopSaveMe();
    }

    public void PauseSaveMeCountDown()
    {
        pauseSaveMe = true;

        SoundManager.instance.PauseSaveMe();
    }

    public void ResumeSaveMeCountDown()
    {
        pauseSaveMe = false;

        SoundManager.instance.PlaySaveMe();
    }

    public void SaveMe()
	{
		GUIControllerGP.instance.EnablePauseBtt ();

        // StopCoroutine with a string stops only coroutines started by that same name.
        GetPlayerController().StopCoroutine("Dead");        

        // A death during the tutorial restarts the tutorial steps and is neither charged nor
        // counted toward missions.
        if (IsDoingTutorial() == true)
        {
            TutorialInit();
        }
        else
        {
            // The first save-me is only recorded as used. From the second on, saveMeCount grows,
            // which raises GetSaveMeCost.
            if (saveMeUsed == false)
            {
                saveMeUsed = true;
                GameData.SaveUsedSaveMe(true);
                GameData.SaveToDisk();
            }
            else
            {
                GameAttribute.gameAttribute.saveMeCount++;
            }

            Missions.instance.saveMeCount++;

            SoundManager.instance.PlayingSound("BuyClic");
        }        

        GameAttribute.gameAttribute.ResetAttributesSaveMe();
        GameAttribute.gameAttribute.ResetSceneElements();
        CameraFollow.instace.Reset();

        // Stop and set them all to start postition
        StopRandomEnemies();
        ResetEnemies();

        GameAttribute.gameAttribute.ResetController ();

		// Drops any speed added by active effects but keeps the base speed built up during the
		// run.
		GameAttribute.gameAttribute.speed = GameAttribute.gameAttribute.GetSpeedWithoutEffects();

		player.EnableAudioSourceComponent();

        if ((ShopCharacter.instance.charactersWithBones) && (ShopCharacter.instance.enemyWithBones))
        {
            GetPlayerController().GetAnimatorController().CharacterRun();
        }
        instace.GetPlayerController().UpdateAnimatorSpeed(1.0f);

        // The player's and the chasing enemy's UpdateAction coroutines are started again here
        // after the revive.
        instace.GetPlayerController().StartCoroutine(instace.GetPlayerController().UpdateAction());

        GetEnemyFollowController().DisableSiren();
        GetEnemyFollowController().StartCoroutine(GetEnemyFollowController().UpdateAction());

    }

	/// <summary>
	/// Example: after a first free use and two paid ones, saveMeCount is 2, so the next save-me
	/// costs 3.
	/// </summary>
	public int GetSaveMeCost()
	{
		if(saveMeUsed == true)
		{
			return GameAttribute.gameAttribute.saveMeCount + 1;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Ends the run: stops and disables the player, saves the race and starts the end GUI. On iOS
	/// and Android without noAds, every RacesBetweenAds races it shows an ad after half a second,
	/// alternating interstitial and video through isVideoAd.
	/// </summary>
	public IEnumerator ResetGame()
	{
		GameAttribute.gameAttribute.isPlaying = false;

		SettingMaterial.instance.ResetCurve();

		// StopAllCoroutines on the player does not touch coroutines started on GameController,
		// such as UpdateGame or the chasing enemy's Run.
		GetPlayerController().StopAllCoroutines();
        GetPlayerController().enabled = false;
        GetPlayerController().EnableShadow();

        if (ShopCharacter.instance.charactersWithBones == true)
        {
            GetPlayerController().GetAnimatorController().PlayerIdle();
        }

        GameData.SaveRace();
		GameData.SaveToDisk();

        StartCoroutine(GUIControllerGP.instance.End());

        distanceCheck = 0f;
        countAddSpeed = 0;

        // Clearing pauseSaveMe stops Update from shifting the save-me deadline after the run ends.
        pauseSaveMe = false;

        AppEventHandler.UpdateAddRaces();
		if(AppEventHandler.GetAddRaces() >= AppEventHandler.RacesBetweenAds)
		{
            if ((Application.platform == RuntimePlatform.IPhonePlayer) ||
               (Application.platform == RuntimePlatform.Android))
            {
                if (noAds == false)
                {

                    if (Time.timeScale == 0) { yield return new WaitForFixedUpdate(); }
                    yield return new WaitForSeconds(0.5f);
                    if (Time.timeScale == 0) { yield return new WaitForFixedUpdate(); }

                    if (isVideoAd == false) { Bridge.showHZInterstitialAd("score-menu"); }
                    else { Bridge.showHZVideoAd("score-menu"); }
                    AppEventHandler.ResetAdvertisingTimer();
                    AppEventHandler.RasetAddRaces();

                    isVideoAd = !isVideoAd;
                }
            }
		}
	}

	public void DisableEnemies()
	{
        if (GetEnemyFollowController() != null)
        {
            GetEnemyFollowController().Disable();
        }

        DisableRandomEnemies();        
    }

    /// <summary>
    /// Acts only on controllers collected in enemyRandom, which is empty until the first
    /// InitEnemyRandom or ResetEnemies.
    /// </summary>
    public void DisableRandomEnemies()
    {
        for (int index = 0; index < enemyRandom.Count; index++)
        {
            enemyRandom[index].Disable();
        }
    }

    public void StopRandomEnemies()
    {
        for (int index = 0; index < enemyRandom.Count; index++)
        {
            enemyRandom[index].Stop(new Vector3(0, 0, 0));
        }
    }

    public List<ControllerEnemyRandom> GetEnemyRandomController()
	{
		return enemyRandom;
	}

	public ControllerEnemyFollow GetEnemyFollowController()
	{
		return enemyFollow;
	}

	public Controller GetPlayerController()
	{
		return player;
	}

	/// <summary>
	/// Without a tutorial, tutorialStep is set far above any step count, so every "tutorialStep
	/// &lt; length" check fails and the "enemy" step gate in UpdateGame passes.
	/// </summary>
	public void TutorialInit()
	{
		if(tutorial == true)
		{
			tutorialStep = 0;
			tutorialStepDoneTime = 0;

			foreach(TutorialStep step in tutorialSteps)
			{
				step.SetDone (false);
				if(step.gui != null)
				{
					step.gui.SetActive (false);
				}
			}
		}
		else
		{
			tutorialStep = 9999999;
		}
	}

	public void TutorialHide()
	{
		foreach(TutorialStep step in tutorialSteps)
		{
			if(step.gui != null)
			{
				step.gui.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Shows only the first step not yet done and hides every other step's GUI, so hints appear one
	/// at a time in array order.
	/// </summary>
	private void TutorialUpdateGUI()
	{
		if(tutorialStep < tutorialSteps.Length)
		{
			bool first = false;

			foreach(TutorialStep step in tutorialSteps)
			{
				if(step.IsDone() == false)
				{
					if(first == false)
					{
						first = true;
						TutorialGUIStep(step);
					}
					else
					{
						if(step.gui != null)
						{
							step.gui.SetActive (false);
						}
					}
				}
				else
				{
					if(step.gui != null)
					{
						step.gui.SetActive (false);
					}
				}
			}
		}
	}

	/// <summary>
	/// "enemy" and "nitro" hints point toward the first random enemy and show only while it runs
	/// and has not reached the player. Other hints appear 0.5 seconds after the previous step was
	/// done. Directional hints then slide 0.003 per frame and wrap.
	/// </summary>
	private void TutorialGUIStep(TutorialStep step)
	{
		bool arrange = false;
		bool blink = false;
		TutorialGuiMovementDirection movementDirection = TutorialGuiMovementDirection.Up;

		if ((step.GetId() == "enemy") || (step.GetId() == "nitro"))
		{
            if ((enemyRandInitialized == true) &&
                (enemyRandom[0].IsRunning() == true) &&
                (enemyRandom[0].IsReachingPlayer() == false) &&
                (step.gui != null))
            {
                if (enemyRandom[0].transform.position.x > GetPlayerController().transform.position.x)
                {
                    // The start offset is set only while the hint is hidden, so a visible hint
                    // keeps sliding instead of snapping back each frame.
                    if (step.gui.activeSelf == false) { step.gui.GetComponent<UIAnchor>().relativeOffset.x = -tutorialGUIoffset; }
                    step.gui.GetComponent<UISprite>().flip = UIBasicSprite.Flip.Nothing;
                    movementDirection = TutorialGuiMovementDirection.Right;
                }
                else
                {
                    if (step.gui.activeSelf == false) { step.gui.GetComponent<UIAnchor>().relativeOffset.x = tutorialGUIoffset; }
                    step.gui.GetComponent<UISprite>().flip = UIBasicSprite.Flip.Horizontally;
                    movementDirection = TutorialGuiMovementDirection.Left;
                }
                step.gui.SetActive(true);
                arrange = true;
            }
            else if (step.gui != null)
            {
                step.gui.SetActive(false);
            }
		}
		else if(instace.raceTime - tutorialStepDoneTime > 0.5f)
		{
			if(step.gui != null)
			{
				if(step.GetId() == "left")
				{
					if(step.gui.activeSelf == false){ step.gui.GetComponent<UIAnchor> ().relativeOffset.x = tutorialGUIoffset; }
					movementDirection = TutorialGuiMovementDirection.Left;
					arrange = true;
				}
				else if(step.GetId() == "right")
				{
					if(step.gui.activeSelf == false){ step.gui.GetComponent<UIAnchor> ().relativeOffset.x = -tutorialGUIoffset; }
					movementDirection = TutorialGuiMovementDirection.Right;
					arrange = true;
				}
				else if(step.GetId() == "jump")
				{
					if(step.gui.activeSelf == false){ step.gui.GetComponent<UIAnchor> ().relativeOffset.y = -tutorialGUIoffset; }
					movementDirection = TutorialGuiMovementDirection.Up;
					arrange = true;
				}
				else if (step.GetId() == "shield")
				{
					blink = true;
				}
				else if(step.GetId() == "roll")
				{
					if(step.gui.activeSelf == false){ step.gui.GetComponent<UIAnchor> ().relativeOffset.y = tutorialGUIoffset; }
					movementDirection = TutorialGuiMovementDirection.Down;
					arrange = true;
				}
				
				step.gui.SetActive (true);
			}
		}

		if((arrange == true) && (step.gui != null))
		{
            UIAnchor anchor = step.gui.GetComponent<UIAnchor>();

            if (movementDirection == TutorialGuiMovementDirection.Left)
            {
                // Example with tutorialGUIoffset 0.1 moving Left: x falls from 0.1 by 0.003 per
                // frame and jumps back to 0.1 once below -0.1, about 67 frames per cycle.
                if (anchor.relativeOffset.x < -tutorialGUIoffset)
                { anchor.relativeOffset.x = tutorialGUIoffset; }
                else { anchor.relativeOffset.x -= 0.003f; }
            }
            else if (movementDirection == TutorialGuiMovementDirection.Right)
            {
                if (anchor.relativeOffset.x > tutorialGUIoffset)
                { anchor.relativeOffset.x = -tutorialGUIoffset; }
                else { anchor.relativeOffset.x += 0.003f; }
            }
            else if (movementDirection == TutorialGuiMovementDirection.Up)
            {
                if (anchor.relativeOffset.y > tutorialGUIoffset)
                { anchor.relativeOffset.y = -tutorialGUIoffset; }
                else { anchor.relativeOffset.y += 0.003f; }
            }
            else if (movementDirection == TutorialGuiMovementDirection.Down)
            {
                if (anchor.relativeOffset.y < -tutorialGUIoffset)
                { anchor.relativeOffset.y = tutorialGUIoffset; }
                else { anchor.relativeOffset.y -= 0.003f; }
            }

			// Invokes an Update method, where one exists, on every component under panelPlay,
			// without requiring any receiver.
			GUIControllerGP.instance.panelPlay.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);
		}
		
		// Blinks unevenly: shown while the counter rises by 0.08 to 1.0 (about 14 frames), hidden
		// while it falls by 0.2 to 0 (about 7 frames).
		if((blink == true) && (step.gui != null))
		{
			if(tutorialBlink == true)
			{
				step.gui.SetActive (true);
				if(tutorialBlinkCont < 1.0f)
				{
					tutorialBlinkCont += 0.08f;
				}
				else
				{
					tutorialBlink = false;
				}
			}
			else
			{
				step.gui.SetActive (false);
				if(tutorialBlinkCont > 0.0f)
				{
					tutorialBlinkCont -= 0.2f;
				}
				else
				{
					tutorialBlink = true;
				}
			}
		}
	}

	/// <summary>
	/// Steps must be done in order. The scan skips done steps, accepts the reported id only if it
	/// is the first undone step, and returns at once if another undone step comes first. Reaching
	/// the end starts EndTutorial by name.
	/// </summary>
	public void TutorialStepDone(string idStepDone)
	{
		if(tutorialStep < tutorialSteps.Length)
		{
			int index = 0;
			bool finded = false;

			while((index < tutorialSteps.Length) && (finded == false))
			{
				if((tutorialSteps[index].GetId() == idStepDone) && (tutorialSteps[index].IsDone() == false))
				{
					finded = true;
					tutorialSteps[index].SetDone (true);
					tutorialStep = index + 1;
					tutorialStepDoneTime = instace.raceTime;
				}
				else if((tutorialSteps[index].GetId() != idStepDone) && (tutorialSteps[index].IsDone() == false))
				{
					return;
				}

				index ++;
			}

			if(tutorialStep >= tutorialSteps.Length)
			{
                StartCoroutine("EndTutorial");
			}
		}
	}

	/// <summary>
	/// Hides all hints and waits 3 seconds and until the game is unpaused. It then stores that the
	/// tutorial and first play are over, tells PatternSystem and enables the Go GUI.
	/// </summary>
	public IEnumerator EndTutorial()
	{
		foreach(TutorialStep step in tutorialSteps)
		{
			if(step.gui != null)
			{
				step.gui.SetActive (false);
			}
		}

        if (Time.timeScale == 0) { yield return new WaitForFixedUpdate(); }
        yield return new WaitForSeconds(3.0f);
        if (Time.timeScale == 0) { yield return new WaitForFixedUpdate(); }
        while (GameAttribute.gameAttribute.pause == true)
        {
            if (Time.timeScale == 0) { yield return new WaitForFixedUpdate(); }
            else { yield return 0; }
        }

        tutorial = false;
		GameData.SaveTutorial (false);

        firstPlay = false;
        GameData.SaveFirstPlay(false);
        GameData.SaveToDisk ();
        
        PatternSystem.instance.TutorialDone();

        GUIControllerGP.instance.EnableGo ();
	}

	/// <summary>
	/// Returns -1 when no step has that id.
	/// </summary>
	public int GetTutorialStepInd(string id)
	{
		for(int i=0; i < tutorialSteps.Length; i++)
		{
			if(tutorialSteps[i].id_NeverChange == id) return i;
		}

		return -1;
	}

	/// <summary>
	/// Steps are not cleared here; TutorialInit does that on the next StartPlaying.
	/// </summary>
	public void TutorialReset()
	{
		tutorial = true;
		GameData.SaveTutorial (true);
	}

	public bool IsDoingTutorial()
	{
		return tutorial;
	}

	public bool IsPlaying()
	{
		return gameplay;
	}

	/// <summary>
	/// Example: speedAdd 0.5 after 4 applied steps gives 2.
	/// </summary>
	public float GetSpeedTotalInc()
	{
		return speedAdd * countAddSpeed;
	}

	/// <summary>
	/// Lanes sit at -1.8, 0 and 1.8, each 1.8 wide.
	/// </summary>
	public float GetLeftLaneX()
	{
		return -1.8f;
	}

	public float GetMiddleLaneX()
	{
		return 0f;
	}

	public float GetRightLaneX()
	{
		return 1.8f;
	}

	public float GetSizeLaneX()
	{
		return 1.8f;
	}

	/// <summary>
	/// Yields borders -2.7, -0.9, 0.9 and 2.7, each halfway between lane centres or at the outer
	/// lane edge.
	/// </summary>
	private void InitCrossBorders()
	{
		crossBorders = new float[4];
		
		crossBorders [0] = GetLeftLaneX() - (GetSizeLaneX()/2);
		crossBorders [1] = crossBorders [0] + GetSizeLaneX ();
		crossBorders [2] = crossBorders [1] + GetSizeLaneX ();
		crossBorders [3] = crossBorders [2] + GetSizeLaneX ();
	}

	public float[] GetCrossBorders()
	{
		return crossBorders;
	}

	public Bridge GetBridge()
	{
		return bridge;
	}

	/// <summary>
	/// id_NeverChange is compared with fixed strings such as "left", "jump" and "enemy". done is
	/// private and not serialized, so it always starts false and is set through SetDone.
	/// </summary>
	[System.Serializable]
	public class TutorialStep
	{
		public string id_NeverChange;
		public GameObject gui;
		private bool done;

		public string GetId() {
			return id_NeverChange;
		}
		public void SetDone(bool d) {
			done = d;
		}
		public bool IsDone() {
			return done;
		}
    }

    public enum TutorialGuiMovementDirection {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3
    }


    [System.Serializable]
	public class CrossStop 
	{
		public int[] stop = new int[2];
	}
}
