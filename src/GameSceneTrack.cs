using UnityEngine;

public static partial class GameScene {

	// Track blocks, 100 m each: a row every 10 m, three lanes (left, middle, right) a row.
	// . nothing, c coins, o obstacle, O parked police car with blue lights, m oncoming car, r fence to roll under,
	// b barricade to jump (coins over it), p ramp onto a bus, B bus, f falling obstacle, i power-up spot, d bill,
	// s daily mission symbol, n nitro, t tunnel traffic overhead, h helicopter.
	const string StartRows = "... ... ... .c. ... c.. ... ..c ... .c.";
	const string TutorialRows = ".c. ... c.. ... ..c ... nnn ... .c. ...";
	const string CrossRows = ".c. .c. ... ... ... ... c.c ... .o. ...";
	static readonly string[] StandardRows = {
		"... .o. c.c c.c o.i .c. .cb d.. ..o c..",
		"... p.c ..c ..c .r. c.o c.. .s. om. ...",
		"... c.O c.. .f. i.c o.c .b. .c. B.. ..h",
		"..t ..m c.. co. ... .rr c.. c.d .o. ...",
		"... c.c o.b .i. .c. r.o ... .s. c.. cO.",
		"... ..p c.. c.. ob. ..c .i. .mc d.. ...",
	};

	// PatternSystem, its track blocks with their items, ColliderSpawnCheck, the CoinRotation detector.
	static void BuildTrack()
	{
		GameObject go = Child(root.transform, "PatternSystem", Vector3.zero);
		PatternSystem ps = patternSystem = go.AddComponent<PatternSystem>();
		go.AddComponent<BlueLightController>().numLights = 4;
		ps.spawnCheck = Child(root.transform, "SpawnCheck", Vector3.zero).AddComponent<ColliderSpawnCheck>();
		ps.spawnCheck.nextPos = ps.blockLength;
		GameObject detector = Child(root.transform, "CoinDetector", new Vector3(0, -50, 0));
		Trigger(detector, new Vector3(10, 20, 2), 0);
		detector.AddComponent<Rigidbody>().isKinematic = true;
		detector.AddComponent<CoinRotation>();
		ps.coinDetector = detector.transform;

		ps.startBlock = Block("StartBlock", Building.TypeBuilding.Standard, StartRows);
		for (int i = 0; i < 5; i++) ps.tutorialBlocks.Add(Block("TutorialBlock" + i, Building.TypeBuilding.Standard, TutorialRows));
		for (int i = 0; i < StandardRows.Length; i++) ps.standardBlocks.Add(Block("Block" + i, Building.TypeBuilding.Standard, StandardRows[i]));
		for (int i = 0; i < 2; i++)
		{
			Building b = Block("CrossBlock" + i, Building.TypeBuilding.Cross, CrossRows);
			ps.crossBlocks.Add(b);
			Child(b.transform, "Min", new Vector3(0, 0, 42));
			Child(b.transform, "Max", new Vector3(0, 0, 50));
			// Traffic to the right on the near side of the crossing, to the left on the far side.
			for (int k = 0; k < 3; k++)
			{
				Car(b.transform, "CrossCar", Item.TypeItem.Cross_Moving_Obstacle, new Vector3(-14 + 12 * k, 0, 44), new Vector3(4, 1.5f, 1.8f), 90).moveSpeed = 8;
				Car(b.transform, "CrossCar", Item.TypeItem.Cross_Moving_Obstacle, new Vector3(14 - 12 * k, 0, 48), new Vector3(4, 1.5f, 1.8f), -90).moveSpeed = 8;
			}
		}
	}

	static Building Block(string name, Building.TypeBuilding type, string rows)
	{
		// Inactive until PatternSystem lays it; Building's Awake then finds its items.
		GameObject go = Child(patternSystem.transform, name, Vector3.zero);
		go.SetActive(false);
		Building b = go.AddComponent<Building>();
		b.typeBuilding = type;
		string[] r = rows.Split(' ');
		for (int i = 0; i < r.Length; i++)
			for (int lane = 0; lane < 3; lane++)
				Put(go.transform, r[i][lane], new Vector3((lane - 1) * 1.8f, 0, 5 + 10 * i));
		return b;
	}

	static void Put(Transform block, char c, Vector3 at)
	{
		switch (c)
		{
			case 'c':
				for (int k = 0; k < 4; k++) Coin(block, at + new Vector3(0, 0.3f, 2.5f * k));
				break;
			case 'o':
				NewItem(block, "Obstacle", Item.TypeItem.Obstacle, at, new Vector3(1.4f, 1.2f, 1.5f));
				break;
			case 'O':
				Item police = Car(block, "PoliceCar", Item.TypeItem.Obstacle, at, new Vector3(1.6f, 1.5f, 4), 180);
				for (int k = 1; k <= 4; k++)
				{
					GameObject blue = Child(police.transform, "BlueLight" + k, new Vector3(k % 2 == 0 ? 0.4f : -0.4f, 1.6f, k > 2 ? 0.3f : -0.3f));
					blue.AddComponent<MeshRenderer>();
					blue.AddComponent<BlueLight>().index = k;
				}
				break;
			case 'm':
				Car(block, "OncomingCar", Item.TypeItem.Moving_Obstacle, at, new Vector3(1.6f, 1.5f, 4), 180);
				break;
			case 'r':
				NewItem(block, "RollFence", Item.TypeItem.Obstacle_Roll, at + new Vector3(0, 1, 0), new Vector3(1.6f, 1.4f, 0.4f));
				break;
			case 'b':
				Item fence = NewItem(block, "Barricade", Item.TypeItem.Obstacle_Barricade, at, new Vector3(1.6f, 0.8f, 0.4f));
				Trigger(Child(fence.transform, "Jump", new Vector3(0, 0.8f, 0)), new Vector3(1.6f, 2, 1), 1).gameObject.AddComponent<JumpableObstacle>();
				for (int k = -1; k <= 1; k++) Coin(block, at + new Vector3(0, 2, 2.5f * k));
				break;
			case 'p':
				// Higher than the bus, so a character at the top is above the bus when its front reaches it.
				NewItem(block, "Ramp", Item.TypeItem.Obstacle, at + new Vector3(0, 0, 3), new Vector3(1.6f, 3.5f, 6)).ramp = true;
				Bus(block, at + new Vector3(0, 0, 12));
				break;
			case 'B':
				Bus(block, at + new Vector3(0, 0, 6));
				break;
			case 'f':
				Item pole = NewItem(block, "FallingPole", Item.TypeItem.Obstacle, at, new Vector3(1.4f, 2.5f, 0.6f));
				Child(pole.transform, "Pole", Vector3.zero).AddComponent<ObstacleFall>();
				break;
			case 'i':
				Pickup(block, Item.TypeItem.CoinBag, at).amount = 10;
				Pickup(block, Item.TypeItem.Nitro, at);
				Pickup(block, Item.TypeItem.Magnet, at);
				Pickup(block, Item.TypeItem.Multiply, at);
				break;
			case 'd':
				Pickup(block, Item.TypeItem.Bill, at);
				break;
			case 's':
				Pickup(block, Item.TypeItem.Symbol, at);
				break;
			case 'n':
				Pickup(block, Item.TypeItem.Nitro, at);
				break;
			case 't':
				Item tunnel = NewItem(block, "TunnelCar", Item.TypeItem.Obstacle, new Vector3(0, 6, at.z), new Vector3(4, 1.5f, 1.8f));
				tunnel.transform.localRotation = Quaternion.Euler(0, -90, 0);
				tunnel.gameObject.AddComponent<TunnelObj>();
				break;
			case 'h':
				GameObject heli = Child(block, "Helicopter", new Vector3(at.x, 15, at.z));
				AudioSource rotor = heli.AddComponent<AudioSource>();
				rotor.clip = new AudioClip("Helicopter");
				rotor.loop = true;
				heli.AddComponent<SoundHelicopter>();
				break;
		}
	}

	static BoxCollider Trigger(GameObject go, Vector3 size, float centerY)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = size;
		box.center = new Vector3(0, centerY, 0);
		return box;
	}

	// An item standing on its place (its box rises from there).
	static Item NewItem(Transform block, string name, Item.TypeItem type, Vector3 at, Vector3 size)
	{
		GameObject go = Child(block, name, at);
		go.tag = "Item";
		Trigger(go, size, size.y / 2);
		Item it = go.AddComponent<Item>();
		it.typeItem = type;
		return it;
	}

	static void Coin(Transform block, Vector3 at)
	{
		NewItem(block, "Coin", Item.TypeItem.Coin, at, new Vector3(0.8f, 0.8f, 0.8f));
	}

	// A pickup with its model popping out of a box and a glow behind it when the detector reaches it.
	static Item Pickup(Transform block, Item.TypeItem type, Vector3 at)
	{
		Item it = NewItem(block, type.ToString(), type, at + new Vector3(0, 0.3f, 0), new Vector3(1, 1, 1));
		it.itemRotate = true;
		it.itemBackRotate = true;
		Child(it.transform, "Model", Vector3.zero).AddComponent<ItemInBox>();
		GameObject back = Child(it.transform, "Back", Vector3.zero);
		back.transform.localScale = new Vector3(2, 2, 1);
		back.AddComponent<ItemBackInBox>();
		return it;
	}

	// A vehicle turned by yaw degrees (its box is given in world axes), with a turning wheel at each end.
	static Item Car(Transform block, string name, Item.TypeItem type, Vector3 at, Vector3 size, float yaw)
	{
		Item car = NewItem(block, name, type, at, size);
		car.transform.localRotation = Quaternion.Euler(0, yaw, 0);
		float end = (size.x > size.z ? size.x : size.z) / 2 - 0.7f;
		Child(car.transform, "WheelFront", new Vector3(0, 0.4f, end)).AddComponent<WheelRotation>();
		Child(car.transform, "WheelRear", new Vector3(0, 0.4f, -end)).AddComponent<WheelRotation>();
		return car;
	}

	// A bus facing the player; it honks and flashes its two front lights at a character coming up its lane.
	static void Bus(Transform block, Vector3 at)
	{
		Item bus = Car(block, "Bus", Item.TypeItem.Obstacle, at, new Vector3(1.6f, 2.5f, 12), 180);
		bus.gameObject.AddComponent<AudioSource>().clip = new AudioClip("Claxon");
		BusHorn horn = bus.gameObject.AddComponent<BusHorn>();
		horn.leftLight = Child(bus.transform, "LeftLight", new Vector3(0.6f, 1, 6));
		horn.rightLight = Child(bus.transform, "RightLight", new Vector3(-0.6f, 1, 6));
		horn.leftLight.AddComponent<LensFlare>();
		horn.rightLight.AddComponent<LensFlare>();
	}
}
