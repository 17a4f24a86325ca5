using UnityEngine;
using System.Collections.Generic;

public static partial class GameScene {

	// ShopCharacter with its players, the chaser and the police cars.
	static void BuildCharacters()
	{
		// Behind the start: a run's chaser starts at the chosen character's slot here (ShopCharacter.StartEnemyAnimation).
		GameObject go = Child(root.transform, "Characters", new Vector3(0, 0, -6));
		ShopCharacter shop = shopCharacter = go.AddComponent<ShopCharacter>();
		shop.charactersWithBones = true;
		shop.enemyWithBones = true;
		shop.playIdleSoundInStarterPlatform = true;
		shop.animacionIni = new RuntimeAnimatorController("Idle");
		shop.animacionRace = new RuntimeAnimatorController("Race");
		shop.sidewalksBehind = Child(go.transform, "SidewalksBehind", new Vector3(0, 0, -30));
		shop.buildingsBehind = Child(go.transform, "BuildingsBehind", new Vector3(0, 0, -30));

		// One free, one for coins, one for bills, one priced in money (the store's fourth-player product).
		shop.players = new ShopCharacter.CharacterData[] {
			CharacterParts.Player(go.transform, "Max", 0, ShopCharacter.PriceType.Coin, "", Controller.DeathCry.Male),
			CharacterParts.Player(go.transform, "Lucy", 2000, ShopCharacter.PriceType.Coin, "2000", Controller.DeathCry.Female),
			CharacterParts.Player(go.transform, "Tiger", 30, ShopCharacter.PriceType.Bill, "30", Controller.DeathCry.Tiger),
			CharacterParts.Player(go.transform, "Elephant", 0, ShopCharacter.PriceType.Euros, "1,99 EUR", Controller.DeathCry.Elephant),
		};
		shop.players[0].isUnLock = true;

		shop.nitroLevels = CharacterParts.Prices(250, 750, 1500, 3000);
		shop.magnetLevels = CharacterParts.Prices(250, 750, 1500, 3000);
		shop.multScoreLevels = CharacterParts.Prices(300, 900, 1800, 3600);
		// The top level of each upgrade is paid in bills.
		shop.nitroLevels[3].priceType = shop.magnetLevels[3].priceType = shop.multScoreLevels[3].priceType = ShopCharacter.PriceType.Bill;
		shop.nitroLevels[3].price = shop.magnetLevels[3].price = shop.multScoreLevels[3].price = 10;
		shop.impulse = CharacterParts.Price(300, ShopCharacter.PriceType.Coin);
		shop.shield = CharacterParts.Price(400, ShopCharacter.PriceType.Coin);
		shop.fullMultiply = CharacterParts.Price(5, ShopCharacter.PriceType.Bill);
		shop.box = CharacterParts.Price(500, ShopCharacter.PriceType.Coin);
		// One price a mission (the localization file holds 18), dearer group by group.
		shop.missionPrice = new int[18];
		for (int i = 0; i < shop.missionPrice.Length; i++) shop.missionPrice[i] = 500 + 250 * (i / 3);
		shop.freeCoins = 100;
		shop.buyCoinsAmount = new int[] { 1000, 5000, 15000 };
		shop.buyBillsAmount = new int[] { 10, 30, 100 };
		// The shop row: the characters stand 5 m apart behind the start; the camera looks back at the browsed one.
		shop.diffPosZ = 5;
		shop.camRotX = 12;
		shop.camRotY = 200;
		shop.camDistIni = 6;
		shop.camDistInc = 0.5f;
		shop.camHeight = 1.8f;

		// The chaser waits hidden (ShopCharacter.StartEnemyAnimation and ControllerEnemyFollow.Enable show it).
		ControllerEnemyFollow chaser = CharacterParts.Body<ControllerEnemyFollow>(go.transform, "EnemyFollow", new Vector3(1.3f, 1.5f, 3f));
		GameObject siren = Child(chaser.transform, "Siren", new Vector3(0, 1.6f, 0));
		CharacterParts.Sound(siren, "Siren");
		siren.AddComponent<PoliceSiren>().sirenLight = Child(siren.transform, "SirenLight", Vector3.zero);
		chaser.gameObject.SetActive(false);
		shop.enemyFollow = patternSystem.enemyFollow = chaser.gameObject;

		// The police cars, parked out of play until GameController enables them; each also is an obstacle (Item).
		GameObject police = Child(root.transform, "PoliceCars", Vector3.zero);
		// One at the start and one more after each of GameController.moreEnemiesTimeMin's race times.
		patternSystem.amountEnemyRandom = 4;
		for (int i = 1; i <= patternSystem.amountEnemyRandom; i++) {
			ControllerEnemyRandom car = CharacterParts.Body<ControllerEnemyRandom>(police.transform, "PoliceCar" + i, new Vector3(1.4f, 1.4f, 3.4f));
			car.randomMoves = true;
			car.gameObject.AddComponent<Item>().typeItem = Item.TypeItem.Obstacle;
			car.gameObject.SetActive(false);
			patternSystem.enemyRandom.Add(car.gameObject);
		}
	}

	// The parts of the characters, apart from the other parts' helpers.
	static class CharacterParts {

		// A character's body: a trigger box resting on its feet, a kinematic Rigidbody (dead physics frees it), the
		// model with its Animator, a shadow, its engine sound and the AnimatorController.
		public static T Body<T>(Transform parent, string name, Vector3 size) where T : Controller
		{
			GameObject go = Child(parent, name, Vector3.zero);
			Trigger(go, size, size.y / 2);
			go.AddComponent<Rigidbody>().isKinematic = true;
			Sound(go, name + "Engine").volume = 0.6f;
			T c = go.AddComponent<T>();
			c.model = Child(go.transform, "Model", Vector3.zero);
			c.model.AddComponent<Animator>().layerCount = 2;
			c.shadow = Child(go.transform, "Shadow", new Vector3(0, 0.02f, 0)).transform;
			go.AddComponent<AnimatorController>();
			return c;
		}

		public static AudioSource Sound(GameObject go, string clip)
		{
			AudioSource a = go.AddComponent<AudioSource>();
			a.clip = new AudioClip(clip);
			a.loop = true;
			return a;
		}

		public static ShopCharacter.CharacterData Player(Transform parent, string name, int price, ShopCharacter.PriceType type, string priceText, Controller.DeathCry cry)
		{
			Controller c = Body<Controller>(parent, name, new Vector3(1f, 1.6f, 2f));
			c.tag = "Player";
			c.deathCry = cry;
			// The magnet pulls the coins within reach; its own Rigidbody keeps its contacts its own.
			c.magnet = Child(c.transform, "Magnet", Vector3.zero);
			BoxCollider reach = c.magnet.AddComponent<BoxCollider>();
			reach.isTrigger = true;
			reach.size = new Vector3(6, 4, 14);
			reach.center = new Vector3(0, 1, 5);
			c.magnet.AddComponent<Rigidbody>().isKinematic = true;
			c.magnet.AddComponent<Magnet>();
			c.magnet.SetActive(false);

			ParticlesSystem p = c.gameObject.AddComponent<ParticlesSystem>();
			Transform t = c.transform;
			p.startNitro = Fx(t, "StartNitro", 0.5f);
			p.nitro = Fx(t, "Nitro", 1f);
			Fx(p.nitro.transform, "NitroFlames", 1f);
			p.crash = Fx(t, "Crash", 1f);
			p.crashText = Child(p.crash.transform, "CrashText", Vector3.zero);
			p.crashSideCar = Fx(t, "CrashSideCar", 1f);
			p.crashSideCarText = Child(p.crashSideCar.transform, "CrashSideCarText", Vector3.zero);
			p.crashNitro = Fx(t, "CrashNitro", 1f);
			p.crashNitroText = Child(p.crashNitro.transform, "CrashNitroText", Vector3.zero);
			p.coin = Fx(t, "CoinFx", 0.4f);
			p.bill = Fx(t, "BillFx", 0.6f);
			p.item = Fx(t, "ItemFx", 0.8f);
			p.fallRamp = Fx(t, "FallRamp", 0.6f);
			p.derrapeInicial = Fx(t, "DerrapeInicial", 1f);
			p.shield = Child(t, "ShieldFx", new Vector3(0, 0.8f, 0));
			p.coinBag = Fx(t, "CoinBagFx", 0.8f);
			p.visualEffectIdle = Child(t, "IdleFx", Vector3.zero);
			p.getBill = Child(t, "GetBill", Vector3.zero);
			p.crashSidePos = new Vector3(0.6f, 0.8f, 0);
			p.crashPosText = new Vector3(0.6f, 1.8f, 0);
			p.crashSideCarPos = new Vector3(0.7f, 0.7f, 0.4f);
			p.crashSideCarPosText = new Vector3(0.7f, 1.7f, 0.4f);
			p.crashNitroPos = new Vector3(0, 0.8f, 1.2f);
			p.crashFrontPos = new Vector3(0, 0.8f, 1.1f);

			ShopCharacter.CharacterData d = new ShopCharacter.CharacterData();
			d.player = c.gameObject;
			d.name = name;
			d.price = price;
			d.priceType = type;
			d.priceText = priceText;
			return d;
		}

		// An effect object whose ParticleSystem lasts duration seconds.
		static GameObject Fx(Transform parent, string name, float duration)
		{
			GameObject go = Child(parent, name, new Vector3(0, 0.5f, 0));
			go.AddComponent<ParticleSystem>().duration = duration;
			return go;
		}

		public static ShopCharacter.ItemData Price(int price, ShopCharacter.PriceType type)
		{
			ShopCharacter.ItemData d = new ShopCharacter.ItemData();
			d.price = price;
			d.priceType = type;
			return d;
		}

		public static ShopCharacter.ItemData[] Prices(params int[] coins)
		{
			ShopCharacter.ItemData[] d = new ShopCharacter.ItemData[coins.Length];
			for (int i = 0; i < d.Length; i++) d[i] = Price(coins[i], ShopCharacter.PriceType.Coin);
			return d;
		}
	}
}
