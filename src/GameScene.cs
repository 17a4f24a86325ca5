using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The start. Builds the game's one scene in code, as the scene file would hold it: every GameObject is
/// created under an inactive root with its components and their values, then the root is activated, so
/// each Awake sees its fields set (as when a scene loads).
/// </summary>
public static partial class GameScene {

	static GameObject root;
	static GameController gameController;
	static GUICallbacks guiCallbacks;
	static PatternSystem patternSystem;
	static ShopCharacter shopCharacter;
	static GUIControllerGP guiController;

	public static void Build()
	{
		root = new GameObject("Scene");
		root.SetActive(false);
		BuildCore();
		BuildTrack();
		BuildCharacters();
		BuildGui();
		Wire();
		root.SetActive(true);
	}

	static GameObject Child(Transform parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	// The core objects (GameController, GameAttribute, sounds, missions, rewards, events, callbacks, camera).
	static void BuildCore()
	{
		Transform r = root.transform;

		// The native bridge and the rate-us prompt sit with the app's event handler (ads, billing, Game Center, back key).
		GameObject events = Child(r, "AppEventHandler", Vector3.zero);
		AlleTro.Bridge bridge = events.AddComponent<AlleTro.Bridge>();
		UniRate uniRate = events.AddComponent<UniRate>();
		AppEventHandler appEvents = events.AddComponent<AppEventHandler>();
		appEvents.bridge = bridge;
		appEvents.uniRate = uniRate;

		guiCallbacks = Child(r, "GUICallbacks", Vector3.zero).AddComponent<GUICallbacks>();
		guiCallbacks.bridge = bridge;

		// The camera follows the player from behind and above; the chaser enters at the camera's distance.
		GameObject cam = Child(r, "Main Camera", new Vector3(0f, 3f, -6f));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		CameraFollow follow = cam.AddComponent<CameraFollow>();

		Child(r, "SettingMaterial", Vector3.zero).AddComponent<SettingMaterial>();
		Child(r, "GameAttribute", Vector3.zero).AddComponent<GameAttribute>();

		GameController g = gameController = Child(r, "GameController", Vector3.zero).AddComponent<GameController>();
		g.cameraFol = follow;
		g.bridge = bridge;
		g.enemyFollowDistance = 3f;
		// One more police car may join the road after each of these race times (seconds).
		g.moreEnemiesTimeMin = new float[] { 20f, 60f, 120f };
		g.moreEnemiesTimeMax = new float[] { 40f, 90f, 180f };
		// Where crossing traffic waits: indices into the four lane borders (-2.7, -0.9, 0.9, 2.7); stop[0] for traffic
		// coming from the left, stop[1] from the right. {0,3} keeps the road clear; the others block an outer lane or both.
		g.crossStops = new GameController.CrossStop[] { Stop(0, 3), Stop(1, 3), Stop(0, 2), Stop(1, 2) };
		g.saveMeTime = 5f;
		g.enemyRandom = new List<ControllerEnemyRandom>();

		// The tutorial prompts (an arrow sprite with its text); Wire puts them in the play panel.
		g.tutorialSteps = new GameController.TutorialStep[] {
			Step(r, "left", "ArrowLeft", "Swipe left to change lane"),
			Step(r, "right", "ArrowRight", "Swipe right to change lane"),
			Step(r, "jump", "ArrowUp", "Swipe up to jump"),
			Step(r, "roll", "ArrowDown", "Swipe down to roll"),
			Step(r, "shield", "TutorialShield", "Tap the shield to use it"),
			// GameController mirrors these arrows when the police car is on the left.
			Step(r, "enemy", "ArrowRight", "A police car! Swipe into it to bump it"),
			Step(r, "nitro", "ArrowRight", "Take a nitro, then ram the police car")
		};

		GameObject sm = Child(r, "SoundManager", Vector3.zero);
		SoundManager s = sm.AddComponent<SoundManager>();
		sm.AddComponent<SoundManagerEditor>();
		// Blank clips: the loops play until stopped, the others for their length.
		s.musicSound = Source(sm, "Music", 0.8f, 120f, true);
		s.coinSound = Source(sm, "Coin", 1f, 0.3f, false);
		s.scoreSound = Source(sm, "Score", 1f, 2f, false);
		s.nitroSound = Source(sm, "Nitro", 1f, 2f, true);
		s.musicNitro = Source(sm, "MusicNitro", 1f, 30f, true);
		s.saveMeSound = Source(sm, "SaveMe", 1f, g.saveMeTime, false);
		s.countDownSound = Source(sm, "CountDown", 1f, 3f, false);
		s.obstacleFallingSound = Source(sm, "ObstacleFalling", 1f, 1f, true);
		s.coinsFallingSound = Source(sm, "CoinsFalling", 1f, 1f, true);
		// Every name the game plays (SoundManager finds each clip by name).
		foreach (string n in new string[] { "GetCoin", "GetCoinBag", "GetBill", "GetItem", "UseItem", "BuyClic", "Swap", "Go",
			"Hit", "HitThrowObj", "FallRamp", "Jump", "Roll", "InicioDerrape", "InicioDerrapeBang", "EnemyWarning",
			"ObstacleCrash", "CoinsCrash", "DeathHit", "DeathCrash", "DeathMaleCry", "DeathFemaleCry", "DeathTigerCry",
			"DeathElephantCry", "DeathHipoCry", "DeathLioneCry" })
			s.sound_List.Add(new SoundManager.SoundGroup { soundName = n, audioClip = new AudioClip(n) });

		Child(r, "Missions", Vector3.zero).AddComponent<Missions>();

		// A reward a day; after the last one it repeats.
		Child(r, "DailyReward", Vector3.zero).AddComponent<DailyReward>().rewards = new DailyReward.Reward[] {
			Day(true, 100), Day(true, 250), Day(false, 1), Day(true, 500), Day(false, 3) };

		DailyMission dm = Child(r, "DailyMission", Vector3.zero).AddComponent<DailyMission>();
		dm.bridge = bridge;
		dm.rewards = new DailyMission.Reward[] {
			Prize(DailyMission.RewardType.Impulse, "IconImpulse", 2), Prize(DailyMission.RewardType.Shield, "IconShield", 2),
			Prize(DailyMission.RewardType.FullMultiply, "IconFullMultiply", 2), Prize(DailyMission.RewardType.Coin, "IconCoin", 1000),
			Prize(DailyMission.RewardType.Bill, "IconBill", 5), Prize(DailyMission.RewardType.Box, "IconBox", 1) };
	}

	static GameController.CrossStop Stop(int fromLeft, int fromRight)
	{
		return new GameController.CrossStop { stop = new int[] { fromLeft, fromRight } };
	}

	static GameController.TutorialStep Step(Transform parent, string id, string sprite, string text)
	{
		GameObject gui = Child(parent, "Tutorial" + char.ToUpper(id[0]) + id.Substring(1), Vector3.zero);
		gui.AddComponent<UIAnchor>();
		gui.AddComponent<UISprite>().spriteName = sprite;
		Child(gui.transform, "Tutorial", Vector3.zero).AddComponent<UILabel>().text = text;
		gui.SetActive(false);
		return new GameController.TutorialStep { id_NeverChange = id, gui = gui };
	}

	static AudioSource Source(GameObject parent, string name, float volume, float length, bool loop)
	{
		AudioSource a = Child(parent.transform, name, Vector3.zero).AddComponent<AudioSource>();
		a.clip = new AudioClip(name, length);
		a.volume = volume;
		a.loop = loop;
		return a;
	}

	static DailyReward.Reward Day(bool coins, int amount)
	{
		return new DailyReward.Reward { isCoin = coins, isBill = !coins, amount = amount };
	}

	static DailyMission.Reward Prize(DailyMission.RewardType item, string sprite, int amount)
	{
		return new DailyMission.Reward { item = item, spriteName = sprite, amount = amount };
	}

	// The cross references between the parts, once every part exists.
	static void Wire()
	{
		// The tutorial prompts show in the play panel (GameController broadcasts to it when an arrow moves).
		foreach (GameController.TutorialStep step in gameController.tutorialSteps)
		{
			step.gui.transform.parent = guiController.panelPlay.transform;
			step.gui.transform.localPosition = Vector3.zero;
		}
		shopCharacter.bridge = gameController.bridge;
	}
}
