using UnityEngine;
using System.Collections;

/// <summary>
/// A character on the road: the player's character, and the base of the chaser (ControllerEnemyFollow) and the
/// police cars (ControllerEnemyRandom). The base keeps the lanes, the box, forward motion, ground and ramps and the
/// dead physics; touching an item or a character (OnTriggerEnter) reaches GetItem / EnemyHit. The virtuals as
/// written here are the player's: swipes, hits, the power-ups and single-use items, and death with its save-me wait.
/// </summary>
public class Controller : MonoBehaviour {

	public enum DirectionInput { Null, Left, Right, Up, Down }
	public enum Position { Left, Middle, Right }
	public enum DeathCry { Male, Female, Tiger, Elephant, Hipo, Lion }

	[Header("Body")]
	public GameObject model;
	public GameObject magnet;
	public Transform shadow;
	public DeathCry deathCry;

	[Header("Motion")]
	public float laneSpeed = 12f;
	public float jumpSpeed = 9f;
	public float gravity = 30f;
	public float rollTime = 0.7f;
	public float swipeDistance = 40f;

	[Header("Dead physics")]
	public float forceMagDefault = 8f;
	public float forceMagAir = 3f;
	public float torqueMag = 6f;
	public float torqueMagSkid = 2f;

	[Header("Effects (seconds at level 0, each level adds levelTimeStep of it)")]
	public float nitroTime = 4f;
	public float nitroSpeed = 10f;
	public float magnetTime = 8f;
	public float multiplyTime = 10f;
	public float levelTimeStep = 0.25f;

	[Header("Chaser")]
	public float chaseTime = 4f;

	[HideInInspector]
	public bool isJump;

	protected const float nullFloat = -10000f;
	protected Position positionStand = Position.Middle;
	protected DirectionInput directInput;
	protected float speedMove;
	protected Transform obstacleHit;
	protected string enemyHit = "";
	protected Vector3 hitDir;
	protected float forceMag;
	protected ParticlesSystem particles;

	BoxCollider box;
	Rigidbody body;
	Vector3 shadowLocal;
	float torqueMagDefault;
	bool physics;

	Position prevStand = Position.Middle;
	bool changingLane;
	float groundHeight;
	Item groundItem;
	bool grounded = true;
	bool onRamp;
	float rampAngle, rampSlope;
	bool rampFlight;
	bool overBus;
	Item fallPassed;
	float yVel;
	float rollLeft;

	bool swiping;
	Vector3 swipeStart;

	float nitroLeft, impulseLeft, magnetLeft, multiplyLeft, shieldLeft;
	int shieldHitsLeft;
	bool fullMultiply;
	bool sprintOn;
	float chaseReached = -1;

	void Awake()
	{
		box = GetComponent<BoxCollider>();
		body = GetComponent<Rigidbody>();
		particles = GetComponent<ParticlesSystem>();
		shadowLocal = shadow.localPosition;
		torqueMagDefault = torqueMag;
		forceMag = forceMagDefault;
	}

	public float GetLeftLaneX()
	{
		return GameController.instace.GetLeftLaneX();
	}

	public float GetMiddleLaneX()
	{
		return GameController.instace.GetMiddleLaneX();
	}

	public float GetRightLaneX()
	{
		return GameController.instace.GetRightLaneX();
	}

	public float GetSizeLaneX()
	{
		return GameController.instace.GetSizeLaneX();
	}

	public float GetCurrentLaneX()
	{
		if (positionStand == Position.Left) return GetLeftLaneX();
		if (positionStand == Position.Right) return GetRightLaneX();
		return GetMiddleLaneX();
	}

	public Position GetPositionStand()
	{
		return positionStand;
	}

	public void SetPositionStand(Position p)
	{
		positionStand = p;
	}

	public bool IsChangingLane()
	{
		return changingLane;
	}

	// Applies directInput (Left/Right move one lane, within the road) and moves sideways towards the lane.
	// True when a new lane change started this frame.
	public bool CheckLane()
	{
		bool started = false;
		if (directInput == DirectionInput.Left && positionStand != Position.Left) {
			prevStand = positionStand;
			positionStand = positionStand == Position.Right ? Position.Middle : Position.Left;
			started = changingLane = true;
		} else if (directInput == DirectionInput.Right && positionStand != Position.Right) {
			prevStand = positionStand;
			positionStand = positionStand == Position.Left ? Position.Middle : Position.Right;
			started = changingLane = true;
		}
		Vector3 p = transform.position;
		float x = Mathf.MoveTowards(p.x, GetCurrentLaneX(), laneSpeed * Time.deltaTime);
		transform.position = new Vector3(x, p.y, p.z);
		if (changingLane && x == GetCurrentLaneX()) {
			changingLane = false;
			if (IsPlayer() && grounded && rollLeft <= 0 && Bones()) GetAnimatorController().CharacterRun();
		}
		return started;
	}

	public Vector3 GetBoxCenter()
	{
		return box.center;
	}

	public Vector3 GetBoxSize()
	{
		return box.size;
	}

	public Vector3 GetBoxMin()
	{
		return box.bounds.min;
	}

	public Vector3 GetBoxMax()
	{
		return box.bounds.max;
	}

	public GameObject GetModel()
	{
		return model;
	}

	public AnimatorController GetAnimatorController()
	{
		return GetComponent<AnimatorController>();
	}

	public void UpdateAnimatorSpeed(float s)
	{
		foreach (Animator a in GetComponentsInChildren<Animator>()) a.speed = s;
	}

	bool IsPlayer()
	{
		return GameController.instace.GetPlayerController() == this;
	}

	static bool Bones()
	{
		return ShopCharacter.instance.charactersWithBones;
	}

	public void MoveForward()
	{
		UpdateSpeed();
		transform.position += Vector3.forward * speedMove * Time.deltaTime;
		UpdateGroundInfo();
		UpdateHeight();
	}

	protected virtual void UpdateSpeed()
	{
		speedMove = GameAttribute.gameAttribute.speed;
	}

	// The highest surface under the character's box that its feet can reach: the road (y 0), a ramp's slope (at
	// the box's front), or the top of an obstacle it is above. nullFloat when it is below all of them.
	public void UpdateGroundInfo()
	{
		Vector3 min = GetBoxMin(), max = GetBoxMax();
		float x = transform.position.x;
		groundHeight = min.y >= -0.1f ? 0 : nullFloat;
		groundItem = null;
		foreach (GameObject go in PatternSystem.instance.GetActiveObstacles()) {
			Item it = go.GetComponent<Item>();
			Vector3 a = it.GetBoxMin(), b = it.GetBoxMax();
			if (x <= a.x || x >= b.x || max.z <= a.z || min.z >= b.z) continue;
			float h;
			if (it.IsRamp()) h = a.y + (b.y - a.y) * Mathf.Clamp01((max.z - a.z) / (b.z - a.z));
			else if (min.y >= b.y - 0.3f) h = b.y;
			else continue;
			if (h <= min.y + 0.6f && h > groundHeight) {
				groundHeight = h;
				groundItem = it;
			}
		}
	}

	public float GetGroundHeight()
	{
		return groundHeight;
	}

	public bool IsGrounded()
	{
		return grounded;
	}

	public bool IsRamp()
	{
		return onRamp;
	}

	// Follows the ground, flies off a ramp's top with the slope's climb and falls back with gravity. A ramp
	// counts when the character lands after it (or drives off it onto a roof).
	void UpdateHeight()
	{
		float dt = Time.deltaTime;
		bool wasRamp = onRamp;
		float feet = GetBoxMin().y;
		if (groundHeight != nullFloat && yVel <= 0 && feet <= groundHeight + 0.05f && (grounded || feet <= groundHeight)) {
			SetFeet(groundHeight);
			if (wasRamp && !onRamp) {
				rampFlight = true;
				Land();
			}
		} else {
			if (grounded) {
				grounded = false;
				onRamp = false;
				if (wasRamp) {
					rampFlight = true;
					yVel = speedMove * rampSlope;
				}
			}
			yVel -= gravity * dt;
			transform.position += Vector3.up * yVel * dt;
			if (groundHeight != nullFloat && yVel <= 0 && GetBoxMin().y <= groundHeight) SetFeet(groundHeight);
		}
	}

	void SetFeet(float h)
	{
		transform.position += Vector3.up * (h - GetBoxMin().y);
		yVel = 0;
		onRamp = groundItem != null && groundItem.IsRamp();
		if (onRamp) {
			Vector3 a = groundItem.GetBoxMin(), b = groundItem.GetBoxMax();
			rampSlope = (b.y - a.y) / (b.z - a.z);
			rampAngle = CalculateAngle.GetAngle(new Vector3(a.z, a.y, 0), new Vector3(b.z, b.y, 0));
		}
		if (!grounded) {
			grounded = true;
			Land();
		}
	}

	void Land()
	{
		isJump = false;
		if (!IsPlayer()) {
			rampFlight = false;
			return;
		}
		if (rampFlight) {
			rampFlight = false;
			if (groundItem != null && groundItem.GetComponentInChildren<BusHorn>() != null) overBus = true;
			Missions.instance.playerRamps++;
			GameAttribute.gameAttribute.distance += overBus ? GameController.instace.scoreAddRampBus : GameController.instace.scoreAddRamp;
			overBus = false;
			SoundManager.instance.PlayingSound("FallRamp", false, transform.position);
			particles.EnableFallRamp();
		}
		if (rollLeft <= 0 && Bones()) GetAnimatorController().CharacterRun();
	}

	// Pitches the character up a ramp's slope, level elsewhere.
	public void UpdateRamp()
	{
		float pitch = onRamp ? -rampAngle : 0;
		Quaternion target = Quaternion.Euler(pitch, transform.localRotation.eulerAngles.y, 0);
		transform.localRotation = Quaternion.Slerp(transform.localRotation, target, 10 * Time.deltaTime);
	}

	public void RampReset()
	{
		onRamp = rampFlight = overBus = isJump = false;
		grounded = true;
		groundItem = null;
		yVel = 0;
		transform.localRotation = Quaternion.Euler(0, transform.localRotation.eulerAngles.y, 0);
	}

	// What the character flies over: a falling obstacle gives the player scoreAddFall once, a bus after a ramp
	// makes that ramp's landing worth scoreAddRampBus.
	public void UpdateObstacleFall()
	{
		if (grounded) return;
		float feet = GetBoxMin().y, x = transform.position.x, z = transform.position.z;
		foreach (GameObject go in PatternSystem.instance.GetActiveObstacles()) {
			Item it = go.GetComponent<Item>();
			Vector3 a = it.GetBoxMin(), b = it.GetBoxMax();
			if (it.IsRamp() || x <= a.x || x >= b.x || z < a.z || z > b.z || feet < b.y - 0.1f) continue;
			if (it.HasObstacleFall() && it != fallPassed) {
				fallPassed = it;
				if (IsPlayer()) GameAttribute.gameAttribute.distance += GameController.instace.scoreAddFall;
			}
			if (rampFlight && it.GetComponentInChildren<BusHorn>() != null) overBus = true;
		}
	}

	// Starts UpdateAction once play allows.
	public IEnumerator WaitStart()
	{
		while (!GameAttribute.gameAttribute.isPlaying || GameAttribute.gameAttribute.life <= 0 || !PatternSystem.instance.GetLoadingComplete()) {
			yield return Wait();
		}
		StartCoroutine(UpdateAction());
	}

	static object Wait()
	{
		if (Time.timeScale == 0) return new WaitForFixedUpdate();
		return 0;
	}

	// The body is thrown along hitDir with forceMag and spun with torqueMag (which then goes back to its default).
	public void EnablePhysics()
	{
		physics = true;
		body.isKinematic = false;
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		body.AddForce(hitDir * forceMag, ForceMode.Impulse);
		body.AddTorque(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * torqueMag, ForceMode.Impulse);
		torqueMag = torqueMagDefault;
	}

	public void DisablePhysics()
	{
		physics = false;
		body.isKinematic = true;
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
	}

	public bool PhysicsEnabled()
	{
		return physics;
	}

	public void SetTorqueMag(float t)
	{
		torqueMag = t;
	}

	public float GetTorqueMagSkid()
	{
		return torqueMagSkid;
	}

	public void ResetShadow()
	{
		shadow.gameObject.SetActive(true);
		shadow.localPosition = shadowLocal;
		shadow.localRotation = Quaternion.identity;
	}

	// While the body flies, its shadow stays flat on the ground under it (hidden when there is none).
	public void UpdateDeadShadow()
	{
		UpdateGroundInfo();
		shadow.gameObject.SetActive(groundHeight != nullFloat);
		shadow.position = new Vector3(transform.position.x, groundHeight + 0.02f, transform.position.z);
		shadow.rotation = Quaternion.identity;
	}

	public void EnableShadow()
	{
		shadow.gameObject.SetActive(true);
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<Controller>() != null) {
			enemyHit = other.name;
			Vector3 d = transform.position - other.transform.position;
			d.y = 0;
			hitDir = (d.normalized + Vector3.up * 0.5f).normalized;
			EnemyHit(other.transform);
		} else if (other.GetComponent<Item>() != null) {
			GetItem(other.GetComponent<Item>());
		}
	}

	bool InPlay()
	{
		return enabled && GameAttribute.gameAttribute.isPlaying && GameAttribute.gameAttribute.life > 0;
	}

	// A hit from behind (the box entered the other's back this frame) is a front hit, anything else a side hit.
	bool IsFrontHit(Vector3 otherMin)
	{
		return GetBoxMax().z - otherMin.z <= speedMove * Time.deltaTime * 3 + 0.1f;
	}

	protected virtual void GetItem(Item it)
	{
		if (!InPlay()) return;
		if (!it.IsObstacle()) {
			it.ItemGet(this);
			return;
		}
		// Ramps are driven on, obstacles stood on are ground.
		if (it.IsRamp() || GetBoxMin().y >= it.GetBoxMax().y - 0.1f || it.transform == obstacleHit) return;
		if (it.typeItem == Item.TypeItem.Obstacle_Roll && rollLeft > 0) {
			Missions.instance.playerRollFences++;
			return;
		}
		if (it.typeItem == Item.TypeItem.Obstacle_Barricade && !grounded) return;
		obstacleHit = it.transform;
		if (it.typeItem == Item.TypeItem.Cross_Moving_Obstacle) it.GetComponentInParent<Building>().SetCrashed(true);
		bool front = IsFrontHit(it.GetBoxMin());
		if (IsSprintActive() || (front && IsShieldActive())) {
			Crash(it.transform.position, front);
			it.ItemGet(this);
			GameAttribute.gameAttribute.distance += GameController.instace.scoreAddObs;
		} else if (front) {
			Die(it.transform.position, true);
		} else {
			SideHit(it.transform.position, it.typeItem != Item.TypeItem.Obstacle_Roll && it.typeItem != Item.TypeItem.Obstacle_Barricade);
		}
	}

	// A police car (not one already thrown): run into from behind it ends the run (unless a sprint or the shield
	// takes it); from the side, or by a sprint or the shield, it is knocked out (it stops itself, see
	// ControllerEnemyRandom.EnemyHit) and counts as a police hit.
	protected virtual void EnemyHit(Transform other)
	{
		ControllerEnemyRandom police = other.GetComponent<ControllerEnemyRandom>();
		if (!InPlay() || police == null || police.PhysicsEnabled()) return;
		bool front = IsFrontHit(police.GetBoxMin());
		if (front && !IsSprintActive()) {
			if (!IsShieldActive()) {
				Die(other.position, true);
				return;
			}
			Crash(other.position, true);
		} else if (IsSprintActive()) {
			Crash(other.position, front);
		} else {
			particles.EnableCrash(other.position, false, true, false);
			SoundManager.instance.PlayingSound("ObstacleCrash", false, transform.position);
		}
		Missions.instance.policeHits++;
		Missions.instance.totalPoliceHits++;
		GameAttribute.gameAttribute.distance += GameController.instace.scoreAddEnemy;
		// A bump takes one tutorial step: the nitro's needs a sprinting bump after the "enemy" one.
		int tutorialStep = GameController.instace.tutorialStep;
		GameController.instace.TutorialStepDone("enemy");
		if (IsSprintActive() && GameController.instace.tutorialStep == tutorialStep) GameController.instace.TutorialStepDone("nitro");
	}

	// A sprint crashes through, the shield takes the hit (one of its shieldHits).
	void Crash(Vector3 pos, bool front)
	{
		if (IsSprintActive()) {
			particles.EnableCrash(pos, front, false, true);
		} else {
			particles.EnableCrash(pos, front, false, false);
			shieldHitsLeft--;
			if (shieldHitsLeft <= 0) EndShield();
		}
		SoundManager.instance.PlayingSound("ObstacleCrash", false, transform.position);
	}

	// Slows the run and brings the chaser; a lane change that ran into it is undone. With the chaser close behind,
	// the run ends.
	void SideHit(Vector3 pos, bool withCar)
	{
		ControllerEnemyFollow chaser = GameController.instace.GetEnemyFollowController();
		if (ChaserClose(chaser, 2f)) {
			Die(pos, false);
			return;
		}
		GameAttribute.gameAttribute.SideHit();
		SoundManager.instance.PlayingSound("Hit", false, transform.position);
		if (Bones()) GetAnimatorController().CharacterHit();
		particles.EnableCrash(pos, false, withCar, false);
		if (changingLane) {
			positionStand = prevStand;
			chaser.PopInput();
		}
		chaseReached = -1;
		chaser.StartCoroutine(chaser.Run());
		SoundManager.instance.PlayingSound("EnemyWarning", false, transform.position);
	}

	void Die(Vector3 pos, bool front)
	{
		GameAttribute.gameAttribute.life = 0;
		particles.EnableCrash(pos, front, false, false);
		Vector3 p = transform.position;
		if (deathCry == DeathCry.Male) SoundManager.instance.PlayMaleDeath(p);
		else if (deathCry == DeathCry.Female) SoundManager.instance.PlayFemaleDeath(p);
		else if (deathCry == DeathCry.Tiger) SoundManager.instance.PlayTigerDeath(p);
		else if (deathCry == DeathCry.Elephant) SoundManager.instance.PlayElephantDeath(p);
		else if (deathCry == DeathCry.Hipo) SoundManager.instance.PlayHipoDeath(p);
		else SoundManager.instance.PlayLionDeath(p);
		if (Bones()) GetAnimatorController().CharacterDead();
		audio.enabled = false;
		nitroLeft = impulseLeft = magnetLeft = multiplyLeft = 0;
		UpdateSprint();
		magnet.SetActive(false);
		EndShield();
	}

	// At GameController.posStart in the middle lane, every effect off; its loop starts once play allows.
	public void InitPlayer()
	{
		StopAllCoroutines();
		enabled = true;
		DisablePhysics();
		RampReset();
		ResetShadow();
		transform.position = GameController.instace.posStart;
		transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
		positionStand = prevStand = Position.Middle;
		directInput = DirectionInput.Null;
		changingLane = false;
		rollLeft = 0;
		nitroLeft = impulseLeft = magnetLeft = multiplyLeft = 0;
		fullMultiply = false;
		UpdateSprint();
		particles.DisableAll();
		magnet.SetActive(false);
		EndShield();
		EnableAudioSourceComponent();
		StartCoroutine(WaitStart());
	}

	public virtual IEnumerator UpdateAction()
	{
		directInput = DirectionInput.Null;
		swiping = false;
		obstacleHit = null;
		chaseReached = -1;
		while (GameAttribute.gameAttribute.life > 0) {
			if (!GameAttribute.gameAttribute.pause && GameAttribute.gameAttribute.isPlaying && PatternSystem.instance.GetLoadingComplete()) {
				ReadSwipe();
				Steer();
				UpdateRamp();
				UpdateObstacleFall();
				MoveForward();
				UpdateEffects(Time.deltaTime);
				UpdateChaser(Time.deltaTime);
				if (Bones()) GetAnimatorController().UpdateSpeed();
			}
			yield return Wait();
		}
		StartCoroutine("Dead");
	}

	// A drag past swipeDistance pixels from the press point, as ShopCharacter reads it; released earlier it is none.
	void ReadSwipe()
	{
		directInput = DirectionInput.Null;
		if (Input.GetMouseButtonDown(0)) {
			swipeStart = Input.mousePosition;
			swiping = true;
		}
		if (!swiping) return;
		Vector3 d = Input.mousePosition - swipeStart;
		if (Mathf.Abs(d.x) > swipeDistance || Mathf.Abs(d.y) > swipeDistance) {
			swiping = false;
			if (Mathf.Abs(d.x) > Mathf.Abs(d.y)) directInput = d.x < 0 ? DirectionInput.Left : DirectionInput.Right;
			else directInput = d.y > 0 ? DirectionInput.Up : DirectionInput.Down;
		} else if (Input.GetMouseButtonUp(0)) {
			swiping = false;
		}
	}

	void Steer()
	{
		DirectionInput dir = directInput;
		if (CheckLane()) {
			SoundManager.instance.PlayingSound("Swap", false, transform.position);
			if (Bones()) {
				if (dir == DirectionInput.Left) GetAnimatorController().CharacterSwapLeft();
				else GetAnimatorController().CharacterSwapRight();
			}
			GameController.instace.GetEnemyFollowController().PushInput(dir);
			GameController.instace.TutorialStepDone(dir == DirectionInput.Left ? "left" : "right");
		} else if (dir == DirectionInput.Up && grounded) {
			isJump = true;
			grounded = onRamp = false;
			rollLeft = 0;
			yVel = jumpSpeed;
			SoundManager.instance.PlayingSound("Jump", false, transform.position);
			if (Bones()) GetAnimatorController().CharacterJump();
			GameController.instace.TutorialStepDone("jump");
		} else if (dir == DirectionInput.Down) {
			// In the air it drops fast and rolls on landing.
			if (!grounded) yVel = -jumpSpeed * 1.5f;
			isJump = false;
			rollLeft = rollTime;
			SoundManager.instance.PlayingSound("Roll", false, transform.position);
			if (Bones()) GetAnimatorController().CharacterRoll();
			GameController.instace.TutorialStepDone("roll");
		}
	}

	void UpdateEffects(float dt)
	{
		if (rollLeft > 0) {
			rollLeft -= dt;
			if (rollLeft <= 0 && grounded && Bones()) GetAnimatorController().CharacterRun();
		}
		// The boost follows whichever of nitro and impulse still runs, from the moment either ends.
		bool nitro = nitroLeft > 0;
		bool impulse = impulseLeft > 0;
		nitroLeft -= dt;
		impulseLeft -= dt;
		if ((nitro && nitroLeft <= 0) || (impulse && impulseLeft <= 0)) UpdateSprint();
		if (magnetLeft > 0) {
			magnetLeft -= dt;
			if (magnetLeft <= 0) magnet.SetActive(false);
		}
		multiplyLeft -= dt;
		if (shieldLeft > 0) {
			shieldLeft -= dt;
			if (shieldLeft <= 0) EndShield();
		}
	}

	// The chaser stops chaseTime after it has come up behind the player.
	void UpdateChaser(float dt)
	{
		ControllerEnemyFollow chaser = GameController.instace.GetEnemyFollowController();
		if (!chaser.IsRunning()) {
			chaseReached = -1;
		} else if (chaseReached >= 0 || ChaserClose(chaser, 0.5f)) {
			if (chaseReached < 0) chaseReached = 0;
			chaseReached += dt;
			if (chaseReached > chaseTime) chaser.Stop();
		}
	}

	// Running and within enemyFollowDistance + margin behind the player.
	bool ChaserClose(ControllerEnemyFollow chaser, float margin)
	{
		return chaser.IsRunning() && chaser.transform.position.z >= transform.position.z - GameController.instace.enemyFollowDistance - margin;
	}

	// The sprint's boost, its flames and sound follow nitro and impulse.
	void UpdateSprint()
	{
		float boost = nitroLeft > 0 ? nitroSpeed : 0;
		if (impulseLeft > 0) boost = Mathf.Max(boost, GameController.instace.impulseSpeed);
		if (boost > 0 && !sprintOn) {
			particles.EnableStartNitro();
			particles.EnableNitro();
			SoundManager.instance.PlayNitro();
		} else if (boost == 0 && sprintOn) {
			particles.DisableNitro();
			SoundManager.instance.StartCoroutine(SoundManager.instance.StopNitro());
		}
		sprintOn = boost > 0;
		GameAttribute.gameAttribute.SetSpeedEffect(boost);
	}

	void EndShield()
	{
		shieldLeft = 0;
		shieldHitsLeft = 0;
		particles.DisableShield();
	}

	// base × (1 + level × levelTimeStep) × GameController's factor, for the selected character.
	float EffectTime(float baseTime, int level, float factor)
	{
		return baseTime * (1 + level * levelTimeStep) * factor;
	}

	ShopCharacter.CharacterData Selected()
	{
		return ShopCharacter.instance.players[ShopCharacter.instance.GetSelectedPlayer()];
	}

	public void Nitro()
	{
		nitroLeft = EffectTime(nitroTime, Selected().nitroLevel, GameController.instace.nitroTimeFactor);
		UpdateSprint();
	}

	public void Magnet()
	{
		magnetLeft = EffectTime(magnetTime, Selected().magnetLevel, GameController.instace.magnetTimeFactor);
		magnet.SetActive(true);
	}

	public void Multiply()
	{
		multiplyLeft = EffectTime(multiplyTime, Selected().multScoreLevel, GameController.instace.multScoreTimeFactor);
	}

	public void Impulse()
	{
		impulseLeft = GameController.instace.impulseTime;
		UpdateSprint();
	}

	public void Shield()
	{
		shieldLeft = GameController.instace.shieldTime;
		shieldHitsLeft = GameController.instace.shieldHits;
		particles.EnableShield();
		GameController.instace.TutorialStepDone("shield");
	}

	// For the rest of the run.
	public void FullMultiply()
	{
		fullMultiply = true;
	}

	public bool IsImpulseActive()
	{
		return impulseLeft > 0;
	}

	public bool IsShieldActive()
	{
		return shieldLeft > 0;
	}

	public bool IsFullMultiplyActive()
	{
		return fullMultiply;
	}

	public bool IsMultiplyActive()
	{
		return multiplyLeft > 0;
	}

	public bool IsSprintActive()
	{
		return nitroLeft > 0 || impulseLeft > 0;
	}

	public void EnableAudioSourceComponent()
	{
		audio.enabled = true;
	}

	// Started by name when life reaches 0 (GameController.SaveMe stops it). The tutorial revives at once; otherwise
	// the save-me screen opens and, once GameController's save-me deadline has passed, the run ends.
	IEnumerator Dead()
	{
		for (float t = 0; t < 0.5f; t += Time.deltaTime) yield return Wait();
		if (GameController.instace.IsDoingTutorial()) {
			GameController.instace.SaveMe();
			yield break;
		}
		GameController.instace.SetWaitTimeSaveMe();
		GUIControllerGP.instance.SaveMeOn();
		while (Time.time < GameController.instace.GetWaitTimeSaveMe()) yield return Wait();
		GameController.instace.StartCoroutine(GameController.instace.ResetGame());
	}
}
