using UnityEngine;
using System.Collections;

/// <summary>
/// Everything on the track: coins and pickups, obstacles of every kind, ramps (obstacles with ramp set), and the
/// Item that a police car carries. The box is the BoxCollider's world box. Moving obstacles drive along their
/// forward once the player is near; crossing traffic (in a Building of type Cross) drives across the road and,
/// while the player is near the crossing, the nearest vehicle of each side stops at the border of the building's stop.
/// </summary>
public class Item : MonoBehaviour {

	public enum TypeItem { Coin, Obstacle, Moving_Obstacle, Cross_Moving_Obstacle, Obstacle_Roll, Obstacle_Barricade,
		Bill, CoinBag, Nitro, Magnet, Multiply, Symbol }

	public TypeItem typeItem;
	public bool ramp;
	// Coins or bills given (a coin bag gives several).
	public int amount = 1;
	// The daily mission's digit a Symbol stands for (PatternSystem sets it).
	public string symbol;
	public float moveSpeed = 6f;
	// Moving obstacles start when the player is this near; a falling obstacle tips over at fallDist.
	public float moveDist = 40f;
	public float fallDist = 25f;

	public bool itemRotate;
	public bool itemBackRotate;
	public bool itemBackScale;
	[HideInInspector] public bool itemActive;
	[HideInInspector] public float detectedTime = -100f;

	BoxCollider box;
	Building building;
	TunnelObj tunnel;
	ObstacleFall fall;
	ItemInBox inBox;
	ItemBackInBox back;
	Vector3 startPos;
	Quaternion startRot;
	bool fallen;

	void Awake()
	{
		box = GetComponent<BoxCollider>();
		building = GetComponentInParent<Building>();
		tunnel = GetComponent<TunnelObj>();
		fall = GetComponentInChildren<ObstacleFall>();
		inBox = GetComponentInChildren<ItemInBox>();
		back = GetComponentInChildren<ItemBackInBox>();
		startPos = transform.localPosition;
		startRot = transform.localRotation;
	}

	// In play at its place, its box animations waiting for CoinRotation's detector.
	public void Enable()
	{
		gameObject.SetActive(true);
		itemActive = true;
		transform.localPosition = startPos;
		transform.localRotation = startRot;
		fallen = false;
		if (fall != null) fall.transform.localRotation = Quaternion.identity;
		if (inBox != null) inBox.enabled = false;
		if (back != null) back.gameObject.SetActive(false);
		if (tunnel != null) tunnel.Enable();
	}

	public void Disable()
	{
		itemActive = false;
		if (tunnel != null) tunnel.Disable();
		gameObject.SetActive(false);
	}

	public Vector3 GetBoxMin()
	{
		return box.bounds.min;
	}

	public Vector3 GetBoxMax()
	{
		return box.bounds.max;
	}

	public bool IsObstacle()
	{
		return typeItem >= TypeItem.Obstacle && typeItem <= TypeItem.Obstacle_Barricade;
	}

	public bool IsRamp()
	{
		return ramp;
	}

	public bool HasObstacleFall()
	{
		return fall != null;
	}

	// The middle of the box's side that a crossing vehicle drives towards.
	public Vector3 GetCrossItemFront()
	{
		Vector3 min = GetBoxMin(), max = GetBoxMax();
		return new Vector3(transform.forward.x > 0 ? max.x : min.x, (min.y + max.y) / 2, (min.z + max.z) / 2);
	}

	// Whether the item faces the right (or the left) of a frame looking along forward.
	public bool LookRight(Vector3 forward, Vector3 right)
	{
		return Vector3.Dot(transform.forward, Quaternion.LookRotation(forward, Vector3.up) * right) > 0.5f;
	}

	public bool LookLeft(Vector3 forward, Vector3 right)
	{
		return Vector3.Dot(transform.forward, Quaternion.LookRotation(forward, Vector3.up) * right) < -0.5f;
	}

	// What a character touching the item gets. An obstacle it runs into (not one it is on top of, nor a ramp) is
	// thrown aside; a pickup is gone, and when the player takes it, its effect is given.
	public void ItemGet(Controller c)
	{
		if (!itemActive) return;
		if (IsObstacle())
		{
			if (!ramp && c.GetBoxMin().y < GetBoxMax().y - 0.5f)
				StartCoroutine(Throw(transform.position.x >= c.transform.position.x ? 1f : -1f));
			return;
		}
		if (c == GameController.instace.GetPlayerController()) Pickup(c);
		Disable();
	}

	void Pickup(Controller c)
	{
		GameAttribute ga = GameAttribute.gameAttribute;
		ParticlesSystem particles = c.GetComponent<ParticlesSystem>();
		Vector3 pos = transform.position;
		if (typeItem == TypeItem.Coin || typeItem == TypeItem.CoinBag)
		{
			// Double coins (a purchase) doubles what the run gets; the missions count what was picked up.
			ga.coin += amount * (GameController.instace.coinsx2 ? 2 : 1);
			Missions.instance.coin += amount;
			if (typeItem == TypeItem.Coin)
			{
				SoundManager.instance.PlayingSound("GetCoin", true, pos);
				particles.EnableCoin(pos);
			}
			else
			{
				SoundManager.instance.PlayingSound("GetCoinBag", false, pos);
				particles.EnableCoinBag(pos);
			}
		}
		else if (typeItem == TypeItem.Bill)
		{
			ga.bill += amount;
			Missions.instance.bill += amount;
			SoundManager.instance.PlayingSound("GetBill", false, pos);
			particles.EnableBill(pos);
		}
		else
		{
			if (typeItem == TypeItem.Nitro) c.Nitro();
			else if (typeItem == TypeItem.Magnet) c.Magnet();
			else if (typeItem == TypeItem.Multiply) c.Multiply();
			else DailyMission.instance.CompleteSymbol(symbol);
			SoundManager.instance.PlayingSound("GetItem", false, pos);
			particles.EnableItem(pos);
		}
		ga.distance += GameController.instace.scoreAddItem;
	}

	// Out of play at once, flying aside and up for a second.
	IEnumerator Throw(float side)
	{
		itemActive = false;
		SoundManager.instance.PlayingSound("HitThrowObj", false, transform.position);
		for (float t = 0; t < 1f; t += Time.deltaTime)
		{
			transform.position += new Vector3(side * 8f, 6f - 12f * t, 4f) * Time.deltaTime;
			transform.Rotate(new Vector3(0, 0, -side * 360f * Time.deltaTime), Space.World);
			yield return 0;
		}
		Disable();
	}

	// A coin pulled by the player's magnet flies to it and is collected on arrival.
	public IEnumerator UseAbsorb(GameObject magnet)
	{
		Controller c = magnet.transform.GetComponentInParent<Controller>();
		while (itemActive)
		{
			Vector3 d = magnet.transform.position - transform.position;
			float step = (GameAttribute.gameAttribute.speed + 15f) * Time.deltaTime;
			if (d.magnitude <= step)
			{
				ItemGet(c);
				yield break;
			}
			transform.position += d / d.magnitude * step;
			yield return 0;
		}
	}

	public void ItemInitRotate()
	{
		inBox.enabled = true;
	}

	public void ItemBackInitRotate()
	{
		back.gameObject.SetActive(true);
	}

	public void ItemBackInitScale()
	{
		back.gameObject.SetActive(true);
	}

	void Update()
	{
		GameAttribute ga = GameAttribute.gameAttribute;
		if (!itemActive || !ga.isPlaying || ga.pause || ga.life <= 0) return;
		float toPlayer = GetBoxMin().z - GameController.instace.GetPlayerController().transform.position.z;
		if (typeItem == TypeItem.Coin) transform.localEulerAngles = CoinRotation.GetCoinRotation();
		else if (typeItem == TypeItem.Moving_Obstacle && toPlayer < moveDist) transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime, Space.Self);
		else if (typeItem == TypeItem.Cross_Moving_Obstacle) UpdateCross();
		if (fall != null && !fallen && toPlayer < fallDist) StartCoroutine(Fall());
	}

	IEnumerator Fall()
	{
		fallen = true;
		SoundManager.instance.PlayObstacleFalling();
		for (float t = 0; t < 1f; t += Time.deltaTime * 2f)
		{
			fall.transform.localRotation = Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(fall.fallRot), t);
			yield return 0;
		}
		fall.transform.localRotation = Quaternion.Euler(fall.fallRot);
		SoundManager.instance.StopObstacleFalling();
	}

	// Crossing traffic: drives across and comes back in from the far side; stops as the building's stop says while
	// the player is near the crossing, and for good once the crossing has crashed.
	void UpdateCross()
	{
		GameController gc = GameController.instace;
		if (building.GetCrashed()) return;
		bool right = LookRight(building.transform.forward, Vector3.right);
		float z = gc.GetPlayerController().transform.position.z;
		float step = moveSpeed * Time.deltaTime;
		if (gc.nearCrossStop && z >= building.GetCrossMin().z - gc.nearCrossDistBefore && z <= building.GetCrossMax().z + gc.nearCrossDistAfter)
		{
			bool done = right ? building.GetStopRightDone() : building.GetStopLeftDone();
			if (!done)
			{
				if (right) building.SetRightItemToStop(this);
				else building.SetLeftItemToStop(this);
			}
			Item chosen = right ? building.GetRightItemToStop() : building.GetLeftItemToStop();
			float border = gc.GetCrossBorders()[building.GetStop().stop[right ? 0 : 1]];
			float dist = right ? border - GetCrossItemFront().x : GetCrossItemFront().x - border;
			if (chosen == this && done) step = 0;
			else if (dist > 0)
			{
				// Vehicles before the border wait; the chosen one drives up to it.
				if (chosen != this) step = 0;
				else if (dist <= step)
				{
					step = dist;
					if (right) building.SetStopRightDone(true);
					else building.SetStopLeftDone(true);
				}
			}
		}
		transform.Translate(Vector3.forward * step, Space.Self);
		float limit = gc.GetSizeLaneX() * 10;
		if (right ? transform.position.x > limit : transform.position.x < -limit)
			transform.position = new Vector3(-transform.position.x, transform.position.y, transform.position.z);
	}
}
