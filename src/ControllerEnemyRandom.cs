/*
 * Runs a computer-controlled rival that appears ahead of the player, slows until the player
 * catches up, then keeps pace while steering around obstacles. Run picks a free lane about 55
 * units ahead of the player, resets per-run state, sets running and starts the UpdateAction
 * coroutine. Each frame that coroutine updates the blocked flag, chooses a lane input, moves the
 * body and clamps its height. Stop clears running, so the loop ends and Dead hands the body to
 * physics. The running flag and the directInput, directInputPrev and directInputNext fields carry
 * decisions between frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControllerEnemyRandom : Controller {

	public bool randomMoves;

	/// <summary>
	/// Look-ahead in z for obstacles in the enemy's own lane. Enable derives visibleDistDual from
	/// it (5 × 1.5 = 7.5), which is used for neighbouring lanes.
	/// </summary>
	private float visibleDist = 5.0f;
	private float visibleDistDual;
	/// <summary>
	/// Gap past this enemy's box front before an obstacle in its own lane is counted; neighbouring
	/// lanes use 0.
	/// </summary>
	private float minDist = 1.0f;
	/// <summary>
	/// Second lane step queued when crossing from an edge lane to the far edge. It is tried on the
	/// next decision after the first step finishes, then dropped.
	/// </summary>
	private DirectionInput directInputNext;
	/// <summary>
	/// Input that may be repeated once while a lane change is still under way.
	/// </summary>
	private DirectionInput directInputPrev;
	private bool running;

	/// <summary>
	/// Race time at which the player caught up, compared against enemyStayDuration in UpdateSpeed.
	/// </summary>
	private float reachedPlayerTime;

	/// <summary>
	/// True from spawn until the enemy falls back to zReach. While set, UpdateSpeed slows the enemy
	/// and FixHeight clamps it.
	/// </summary>
	private bool reachingPlayer = true;
	/// <summary>
	/// Set when a character is close behind in the same lane. It makes UpdateSpeed accelerate
	/// instead of slow, and widens the far-obstacle gap test to visibleDistDual.
	/// </summary>
	private bool reachingPlayerBlocked;
	private float distCheckPlayer = 7;
	private float distCheckBackCharacter = 10;

	/// <summary>
	/// Z the enemy must drop back to. UpdateSpeed moves it forward by however far the player
	/// advanced since the last call.
	/// </summary>
	private float zReach;
	private float zPlayer;

	/// <summary>
	/// Per-call speed step, set in Enable to four times the controller's speedAdd. It stays 0 if
	/// Enable is never called.
	/// </summary>
	private float speedAdd;

	/// <summary>
	/// When set, a lane change is allowed even with an obstacle ahead in the target lane. It is
	/// cleared after each evasive decision.
	/// </summary>
	private bool forceChangeLayer;

	/// <summary>
	/// Whether Dead enables physics. EnemyHit clears it when the hitter sprints; Dead then skips
	/// physics once and sets it again.
	/// </summary>
	private bool deadPhysics = true;
	/// <summary>
	/// Speed at the start of the death skid; -1 means not yet captured. Deceleration per call is
	/// speedEnd/50.
	/// </summary>
	private float speedEnd;
	private float angleSkid;

	/// <summary>
	/// -1 until death is first noticed in UpdateSpeed; skidWait is the random delay before skidding
	/// starts.
	/// </summary>
	private float skidTime;
	private float skidWait;
	private bool stopByPlayer;

	private Building crossRoad;

	/// <summary>
	/// Ground info updates only during live play. CheckLeftOut runs every frame, even after Stop,
	/// so bodies left behind the camera still get their physics disabled.
	/// </summary>
	void Update() {
		if (GameAttribute.gameAttribute.life > 0 && !GameAttribute.gameAttribute.pause && GameAttribute.gameAttribute.isPlaying && PatternSystem.instance.GetLoadingComplete() && IsRunning()) {
			UpdateGroundInfo ();
		}

		CheckLeftOut();

		if (PhysicsEnabled ()) {
			UpdateDeadShadow ();
		}
	}

	/// <summary>
	/// A stopped enemy collects nothing.
	/// </summary>
	protected override void GetItem(Item it) {
		if (IsRunning ()) {
			it.ItemGet (this);
		}
	}

	//Update is called once per frame physics
	public override IEnumerator UpdateAction() {

		// ReachingPlayer runs before IAInput so the blocked flag is current when lanes are chosen.
		// FixHeight runs after MoveForward so it clamps the new position.
		while (running) {
			if (!GameAttribute.gameAttribute.pause && GameAttribute.gameAttribute.isPlaying && PatternSystem.instance.GetLoadingComplete ()) {
				ReachingPlayer ();
				IAInput ();
				CheckLane ();
				UpdateRamp ();
				UpdateObstacleFall ();
				MoveForward ();
				FixHeight ();
			}

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			else {
				yield return 0;
			}
		}

		// Reached only after Stop or CheckLeftOut clears running, so each Run ends in one Dead
		// call.
		Dead ();
	}

	/// <summary>
	/// Freezes the animation and normally turns the body into a physics object. With deadPhysics
	/// false it skips physics this time and re-arms the flag for the next run.
	/// </summary>
	private void Dead() {
		// death animation
		UpdateAnimatorSpeed (0);

		if (deadPhysics) {
			EnablePhysics ();
		} else {
			deadPhysics = true;
		}

		audio.enabled = false;
	}

	/// <summary>
	/// Returns false if the enemy is still running or physically simulated, or if the spawn spot
	/// overlaps something. With the player at z 100 it spawns at z 155; the y value puts the box
	/// bottom on the ground.
	/// </summary>
	public bool Run() {
		if (isAvailable ()) {
			Vector3 playerPos = GameController.instace.GetPlayerController().transform.position;
			float lanePos = ChooseLane ();
			Vector3 pos = new Vector3 (lanePos, GetBoxSize().y/2 - GetBoxCenter().y, playerPos.z + 55);

			if (ValidatePos (pos)) {
				transform.position = pos;
				transform.localRotation = Quaternion.LookRotation (Vector3.forward, Vector3.up);

				if (particles != null) {
					particles.DisableAll ();
				}

				// Clears hit records, skid state and death flags left from the previous run so
				// UpdateSpeed and Stop start fresh.
				obstacleHit = null;
				enemyHit = string.Empty;
				stopByPlayer = false;

				audio.enabled = true;
				deadPhysics = true;
				angleSkid = 0;
				speedEnd = -1;
				skidTime = -1;
				forceMag = forceMagDefault;

				UpdateAnimatorSpeed (1);

				zPlayer = playerPos.z;
				zReach = zPlayer + Random.Range(0,1);

				ResetShadow ();
				RampReset ();

				crossRoad = null;

				reachingPlayer = true;
				reachingPlayerBlocked = false;
				running = true;

				StartCoroutine(WaitStart());

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The default zero otherMax is used by Disable and CheckLeftOut. Clearing running ends the
	/// UpdateAction loop on its next pass. stopByPlayer is true when the recorded hit name equals
	/// the player object's name.
	/// </summary>
	public void Stop( Vector3 otherMax = new Vector3() ) {

		// if on player head
		//The reason this is here is because so that the Enemy controller doesn't go through a player controller
		if ( AboveHit(otherMax) ) {
			// When this enemy is on top of the other body, the air force magnitude is used instead
			// of the default.
			forceMag = forceMagAir;
		}

		stopByPlayer = enemyHit == GameController.instace.GetPlayerController ().name;
			
		running = false;
	}

	/// <summary>
	/// Must run before Run, because visibleDistDual and speedAdd are zero until set here.
	/// </summary>
	public void Enable() {
		visibleDistDual = visibleDist * 1.5f;
		speedAdd = GameController.instace.speedAdd * 4;
		gameObject.SetActive (true);
	}

	public void Disable() {
		Stop ();
		DisablePhysics ();
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Also sets positionStand so lane logic knows where the enemy stands. In the tutorial it uses
	/// the right lane up to the "enemy" step and the left lane after it. Otherwise Random.Range(0,
	/// 3) returns 0, 1 or 2 with equal chance.
	/// </summary>
	private float ChooseLane() {
		if (GameController.instace.IsDoingTutorial ()) {
			if (GameController.instace.tutorialStep <= GameController.instace.GetTutorialStepInd ("enemy")) {
				SetPositionStand (Position.Right);
				return GameController.instace.GetPlayerController ().GetRightLaneX ();
			} else {
				SetPositionStand (Position.Left);
				return GameController.instace.GetPlayerController ().GetLeftLaneX ();
			}
		} else {
			int rand = Random.Range (0, 3);
			if (rand == 0) {
				SetPositionStand (Position.Right);
				return GameController.instace.GetPlayerController ().GetRightLaneX();
			} else if (rand == 1) {
				SetPositionStand (Position.Left);
				return GameController.instace.GetPlayerController ().GetLeftLaneX();
			} else if (rand == 2) {
				SetPositionStand (Position.Middle);
				return GameController.instace.GetPlayerController ().GetMiddleLaneX();
			}
		}

		return 0;
	}

	/// <summary>
	/// Sets directInput for this frame. Mid-change, it may repeat the previous input. With a queued
	/// second step, it takes that step if the lane is clear. Otherwise it tries to leave the lane
	/// when an obstacle is ahead, a character blocks it from behind, or a random roll passes.
	/// </summary>
	private void IAInput() {
		if (GameAttribute.gameAttribute.life <= 0) {
			return;
		}
			
		// With randomMoves the roll passes 5 times in 1000 calls. Otherwise the test can never
		// pass, so only obstacles or blocking trigger a switch.
		bool randomCond = false;
		if (randomMoves) {
			randomCond = Random.Range (0, 1000) < 5;
		} else {
			randomCond = Random.Range (0, 1000) < 0;
		}

		// Cleared each call, so a lane input is issued only on the frame it is decided.
		directInput = DirectionInput.Null;

		if (IsChangingLane ()) {
			// make continue input if player not change lane
			if (GameController.instace.GetPlayerController ().GetPositionStand () == GetPositionStand () && directInputPrev != DirectionInput.Null) {
				directInput = directInputPrev;
				// Cleared after reuse, so the input is repeated at most once.
				directInputPrev = DirectionInput.Null;
			}
		} else {
			directInputPrev = DirectionInput.Null;

			//check next lane
			bool nextRCond = false;
			bool nextLCond = false;
			bool backRCond = false;
			bool backLCond = false;
			// Second step from an edge lane. It is taken only if the target lane has no side
			// obstacle, no character within 10 behind the enemy's front, and no player within 7.
			if (directInputNext != DirectionInput.Null) {
				Vector3 originR = new Vector3 (GetRightLaneX(), transform.position.y, transform.position.z);
				Vector3 originL = new Vector3 (GetLeftLaneX(), transform.position.y, transform.position.z);
				nextRCond = CheckSideObstacle (originR);
				nextLCond = CheckSideObstacle (originL);

				if ((directInputNext == DirectionInput.Right && !nextRCond && !CheckBackCharacter (originR, Position.Right, distCheckBackCharacter)
					&& !CheckPlayer (originR, Position.Right, distCheckPlayer))
				     || (directInputNext == DirectionInput.Left && !nextLCond && !CheckBackCharacter (originL, Position.Left, distCheckBackCharacter)
					    && !CheckPlayer (originL, Position.Left, distCheckPlayer))) {
					directInputPrev = directInput;
					directInput = directInputNext;
				}
				directInputNext = DirectionInput.Null;
			} else {
				//get origin
				Vector3 origin = transform.position;
				origin.x = GetCurrentLaneX();

				// Own-lane window runs from 1 to 5 units past the box front and also includes
				// other rival enemies.
				Transform objCurrent = CheckFrontObstacle (origin, true);
				if (objCurrent != null || FixPlayerBlocked() || (randomCond && reachingPlayer)) {
					//check pos num
					if (positionStand == Position.Middle) {
						// From the middle, a coin flip picks which side to try first; the other
						// side is tried only if the first is refused.
						int randDirect = Random.Range (0, 2);
						if (randDirect == 0) {
							origin.x = GetLeftLaneX ();
							nextLCond = CheckSideObstacle (origin);
							backLCond = CheckBackCharacter (origin, Position.Left, distCheckBackCharacter);	
							bool playerCondL = CheckPlayer (origin, Position.Left, distCheckPlayer);

							if (!backLCond && !playerCondL && !nextLCond) {
								if (CheckFrontObstacle (origin, false) == null || forceChangeLayer) {
									if (FixPlayerBlocked ()) {
										reachingPlayerBlocked = false;
									}
									directInputPrev = directInput;
									directInput = DirectionInput.Left;
								}
							}

							if (directInput != DirectionInput.Left) {
								origin.x = GetRightLaneX ();
								nextRCond = CheckSideObstacle (origin);
								backRCond = CheckBackCharacter (origin, Position.Right, distCheckBackCharacter);
								bool playerCondR = CheckPlayer (origin, Position.Right, distCheckPlayer);

								if (!backRCond && !playerCondR && !nextRCond) {
									if (CheckFrontObstacle (origin, false) == null || forceChangeLayer) {
										if (FixPlayerBlocked ()) {
											reachingPlayerBlocked = false;
										}
										directInputPrev = directInput;
										directInput = DirectionInput.Right;
									}
								}
							}
						} else {
							origin.x = GetRightLaneX ();
							nextRCond = CheckSideObstacle (origin);
							backRCond = CheckBackCharacter (origin, Position.Right, distCheckBackCharacter);
							bool playerCondR = CheckPlayer (origin, Position.Right, distCheckPlayer);

							if (!backRCond && !playerCondR && !nextRCond) {
								if (CheckFrontObstacle (origin, false) == null || forceChangeLayer) {
									if (FixPlayerBlocked ()) {
										reachingPlayerBlocked = false;
									}
									directInputPrev = directInput;
									directInput = DirectionInput.Right;
								}
							}

							if (directInput != DirectionInput.Right) {
								origin.x = GetLeftLaneX ();
								nextLCond = CheckSideObstacle (origin);
								backLCond = CheckBackCharacter (origin, Position.Left, distCheckBackCharacter);
								bool playerCondL = CheckPlayer (origin, Position.Left, distCheckPlayer);

								if (!backLCond && !playerCondL && !nextLCond) {
									if (CheckFrontObstacle (origin, false) == null || forceChangeLayer) {
										if (FixPlayerBlocked ()) {
											reachingPlayerBlocked = false;
										}
										directInputPrev = directInput;
										directInput = DirectionInput.Left;
									}
								}
							}
						}
					} else if (positionStand == Position.Left) {
						// From an edge lane, the middle is tried first. If the middle has an
						// obstacle far enough ahead, the enemy heads for the opposite edge and
						// queues a second step in directInputNext.
						origin.x = GetMiddleLaneX ();
						nextRCond = CheckSideObstacle (origin);
						if (!nextRCond) {
							backRCond = CheckBackCharacter (origin, Position.Middle, distCheckBackCharacter);
							bool playerCondR = CheckPlayer (origin, Position.Middle, distCheckPlayer);

							if (!backRCond && !playerCondR) {
								Transform objNext = CheckFrontObstacle (origin, false);
								if (objNext == null || forceChangeLayer) {
									if (FixPlayerBlocked ()) {
										reachingPlayerBlocked = false;
									}
									directInputPrev = directInput;
									directInput = DirectionInput.Right;
								} else {
									// Example: obstacle starts at z 20 and own front is at 12, a
									// gap of 8. That passes the 5 limit when not blocked and the
									// 7.5 limit when blocked.
									if ((objNext.GetComponent<Item> ().GetBoxMin ().z - GetBoxMax ().z > visibleDistDual && reachingPlayerBlocked)
									    || (objNext.GetComponent<Item> ().GetBoxMin ().z - GetBoxMax ().z > visibleDist && !reachingPlayerBlocked)) {
										origin.x = GetRightLaneX ();
										backRCond = CheckBackCharacter (origin, Position.Right, distCheckBackCharacter);
										bool playerCondN = CheckPlayer (origin, Position.Right, distCheckPlayer);
										if ((!backRCond && !playerCondN && CheckFrontObstacle (origin, false) == null) || forceChangeLayer) {
											if (FixPlayerBlocked ()) {
												reachingPlayerBlocked = false;
											}
											directInputPrev = directInput;
											directInput = DirectionInput.Right;
											directInputNext = DirectionInput.Right;
										}
									}
								}
							}
						}
					} else if (positionStand == Position.Right) {
						origin.x = GetMiddleLaneX ();
						nextLCond = CheckSideObstacle (origin);
						if (!nextLCond) {
							backLCond = CheckBackCharacter (origin, Position.Middle, distCheckBackCharacter);
							bool playerCondL = CheckPlayer (origin, Position.Middle, distCheckPlayer);

							if (!backLCond && !playerCondL) {
								Transform objNext = CheckFrontObstacle (origin, false);
								if (objNext == null || forceChangeLayer) {
									if (FixPlayerBlocked ()) {
										reachingPlayerBlocked = false;
									}
									directInputPrev = directInput;
									directInput = DirectionInput.Left;
								} else {
									if ((objNext.GetComponent<Item> ().GetBoxMin ().z - GetBoxMax ().z > visibleDistDual && reachingPlayerBlocked)
									    || (objNext.GetComponent<Item> ().GetBoxMin ().z - GetBoxMax ().z > visibleDist && !reachingPlayerBlocked)) {
										origin.x = GetLeftLaneX ();
										backLCond = CheckBackCharacter (origin, Position.Left, distCheckBackCharacter);
										bool playerCondN = CheckPlayer (origin, Position.Left, distCheckPlayer);

										if ((!backLCond && !playerCondN && CheckFrontObstacle (origin, false) == null) || forceChangeLayer) {
											if (FixPlayerBlocked ()) {
												reachingPlayerBlocked = false;
											}
											directInputPrev = directInput;
											directInput = DirectionInput.Left;
											directInputNext = DirectionInput.Left;
										}
									}
								}
							}
						}
					}
					// Consumed by whichever branch ran, so it affects only one decision.
					forceChangeLayer = false;
				}

			}
		}
	}

	/// <summary>
	/// Returns the first match in list order, or null. The z window comes from this enemy's box
	/// front, not origin.z. Own lane spans +1 to +5 and also checks rival enemies; other lanes span
	/// +0 to +7.5 and check obstacles only.
	/// </summary>
	private Transform CheckFrontObstacle(Vector3 origin, bool isCurrentLane) {
		float dist = visibleDist;
		float minDist = this.minDist;
		if (!isCurrentLane) {
			dist = visibleDistDual;
			minDist = 0;
		}

		Vector3 maxF = GetBoxMax () + new Vector3 (0, 0, dist);
		Vector3 minF = GetBoxMax () + new Vector3 (0, 0, minDist);

		List<GameObject> list = PatternSystem.instance.GetActiveObstacles ();

		for (int i = 0; i < list.Count; i++) {

			Item it = list [i].GetComponent<Item> ();

			if (it != null) {
				if (FrontObstacleCondition (origin, minF, maxF, it, isCurrentLane)) {
					return it.transform;
				}
			}
		}

		if (isCurrentLane) {
			list = PatternSystem.instance.GetEnemyRandom ();

			for (int i = 0; i < list.Count; i++) {

				Item it = list [i].GetComponent<Item> ();

				if (it != null) {
					if (FrontObstacleCondition (origin, minF, maxF, it, isCurrentLane)) {
						return it.transform;
					}
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// The x test probes the lane centre and points half a lane minus 0.1 to each side. With lane
	/// width 2, those are origin.x − 0.9, origin.x and origin.x + 0.9. Boxes straddling the window
	/// start, or covering the whole window, count only for other lanes.
	/// </summary>
	private bool FrontObstacleCondition(Vector3 origin, Vector3 myMin, Vector3 myMax, Item it, bool isCurrentLane) {
		Vector3 max = it.GetBoxMax ();
		Vector3 min = it.GetBoxMin ();

		float size = GameController.instace.GetSizeLaneX () / 2 - 0.1f;

		bool isRamp = it.IsRamp ();
		// True when the ramp's near edge is less than visibleDist past this enemy's box front.
		bool isFarRamp = isRamp && min.z - GetBoxMax ().z < visibleDist;

		ControllerEnemyRandom con = it.GetComponent<ControllerEnemyRandom> ();

		if (   (max.x > origin.x && min.x < origin.x)
			|| (max.x > origin.x - size && min.x < origin.x - size)
			|| (max.x > origin.x + size && min.x < origin.x + size)) {
			if (   (max.z > myMin.z && min.z < myMin.z && !isCurrentLane)
				|| (max.z > myMax.z && min.z < myMax.z)
				|| (max.z < myMax.z && min.z > myMin.z)
				|| (max.z > myMax.z && min.z < myMin.z && !isCurrentLane)) {

				// A plain obstacle counts only if it is not a running rival enemy, so stopped
				// rivals block lanes.
				if (   (it.typeItem == Item.TypeItem.Obstacle && (con == null || !con.IsRunning ()))
					|| (it.typeItem == Item.TypeItem.Moving_Obstacle)
					|| (it.typeItem == Item.TypeItem.Cross_Moving_Obstacle)
					|| (it.typeItem == Item.TypeItem.Obstacle_Roll)
					|| (it.typeItem == Item.TypeItem.Obstacle_Barricade)) {

					// Ramps never block the enemy's own lane; in other lanes they count only when
					// close.
					if (!isRamp || (isRamp && isFarRamp && !isCurrentLane)) {
						// In the own lane, an item with a falling obstacle is ignored while this
						// enemy is on a ramp.
						if (!isCurrentLane || !it.HasObstacleFall() || !IsRamp()) {
							return true;
						}
					}
				}

			}
		}

		return false;
	}

	/// <summary>
	/// Looks for a ramp spanning the lane centre within 10 units (visibleDist × 2) past the box
	/// front. UpdateSpeed uses it to speed up instead of slowing.
	/// </summary>
	private Transform CheckFrontRamp(Vector3 origin) {
		float dist = visibleDist * 2;

		Vector3 maxF = GetBoxMax () + new Vector3 (0, 0, dist);
		Vector3 minF = GetBoxMax ();

		List<GameObject> list = PatternSystem.instance.GetActiveObstacles ();

		for (int i = 0; i < list.Count; i++) {

			Item it = list [i].GetComponent<Item> ();

			if (it != null) {
				bool isRamp = it.IsRamp ();
				Vector3 max = it.GetBoxMax ();
				Vector3 min = it.GetBoxMin ();

				if (max.x > origin.x && min.x < origin.x) {
					if (   (max.z > minF.z && min.z < minF.z)
						|| (max.z > maxF.z && min.z < maxF.z)
						|| (max.z < maxF.z && min.z > minF.z)
						|| (max.z > maxF.z && min.z < minF.z)) {

						if (isRamp) {
							return it.transform;
						}
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// True if any obstacle or rival in the target lane overlaps this enemy's own z extent, that
	/// is, sits right beside it.
	/// </summary>
	private bool CheckSideObstacle(Vector3 origin) {
		Vector3 max = GetBoxMax ();
		Vector3 min = GetBoxMin ();

		List<GameObject> list = PatternSystem.instance.GetActiveObstacles ();

		for (int i = 0; i < list.Count; i++) {

			Item it = list [i].GetComponent<Item> ();

			if (it != null && SideObstacleCondition(origin, min, max, it)) {
				return true;
			}
		}

		list = PatternSystem.instance.GetEnemyRandom ();

		for (int i = 0; i < list.Count; i++) {

			Item it = list [i].GetComponent<Item> ();

			if (it != null && SideObstacleCondition(origin, min, max, it)) {
				return true;
			}
		}
		
		return false;
	}

	private bool SideObstacleCondition(Vector3 origin, Vector3 myMin, Vector3 myMax, Item it) {
		Vector3 max = it.GetBoxMax ();
		Vector3 min = it.GetBoxMin ();
		
		ControllerEnemyRandom con = it.GetComponent<ControllerEnemyRandom> ();

		if (max.x > origin.x && min.x < origin.x) {
			if (   (max.z > myMin.z && min.z < myMin.z)
				|| (max.z > myMax.z && min.z < myMax.z)
				|| (max.z < myMax.z && min.z > myMin.z)
				|| (max.z > myMax.z && min.z < myMin.z)) {

				if (   (it.typeItem == Item.TypeItem.Obstacle && (con == null || !con.IsRunning ()))
					||  (it.typeItem == Item.TypeItem.Moving_Obstacle)
					|| (it.typeItem == Item.TypeItem.Cross_Moving_Obstacle)
					|| (it.typeItem == Item.TypeItem.Obstacle_Roll)
					|| (it.typeItem == Item.TypeItem.Obstacle_Barricade)) {

					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Origin is not used. True when the player stands in the given lane and the enemy's front is
	/// within dist of the player in z. Example: front 105, player 100, dist 7 gives true.
	/// </summary>
	private bool CheckPlayer(Vector3 origin, Position originStand, float dist) {
		return GameController.instace.GetPlayerController ().GetPositionStand () == originStand && Mathf.Abs(transform.position.z + GetBoxCenter ().z + GetBoxSize ().z/2 - GameController.instace.GetPlayerController().transform.position.z) < dist;
	}

	/// <summary>
	/// True when the player, or another rival in the given lane, is behind this enemy's front by
	/// more than 0 and less than dist. Example: front 105, other at 98, a gap of 7, gives true for
	/// dist 10. Self is skipped by comparing positions.
	/// </summary>
	private bool CheckBackCharacter(Vector3 origin, Position originStand, float dist) {
		float newMaxPos = transform.position.z + GetBoxCenter ().z + GetBoxSize ().z / 2;

		if (   GameController.instace.GetPlayerController().GetPositionStand() == originStand
			&& newMaxPos - GameController.instace.GetPlayerController().transform.position.z < dist
			&& newMaxPos - GameController.instace.GetPlayerController().transform.position.z > 0) {
			return true;
		}

		foreach (ControllerEnemyRandom it in GameController.instace.GetEnemyRandomController()) {
			if (   it.transform.position != transform.position
				&& it.GetPositionStand() == originStand
				&& newMaxPos - it.transform.position.z < dist
				&& newMaxPos - it.transform.position.z > 0) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Once the enemy is more than 5 units behind the camera, it is stopped and its physics
	/// disabled so isAvailable lets Run reuse it.
	/// </summary>
	private void CheckLeftOut() {
		float zDist = 5;
		if (GameController.instace.cameraFol.transform.position.z - zDist > transform.position.z) {
			if (PhysicsEnabled () || IsRunning()) {
				Stop();
				DisablePhysics ();
			}
		}
	}

	/// <summary>
	/// Spawn is refused when a blocking item spans pos.x and pos.z lies in its z range widened by a
	/// margin. Falling-obstacle items use 20 box lengths each way, crossing obstacles use the
	/// near-cross distances plus 10, and others use 5 behind and 10 in front. Example: box depth 2
	/// and obstacle z 150–152 block z 130 to 162.
	/// </summary>
	private bool ValidatePos(Vector3 pos) {
		List<GameObject> list = PatternSystem.instance.GetActiveObstacles ();

		for (int i = 0; i < list.Count; i++) {

			Item it = list [i].GetComponent<Item> ();

			Vector3 max = it.GetBoxMax ();
			Vector3 min = it.GetBoxMin ();
			Vector3 size = GetBoxSize ();

			float extraBackZ;
			float extraFrontZ;

			if (it.HasObstacleFall ()) {
				extraBackZ = size.z * 20;
				extraFrontZ = size.z * 20;
			} else if (it.typeItem == Item.TypeItem.Cross_Moving_Obstacle) {
				extraBackZ = GameController.instace.nearCrossDistAfter + 10;
				extraFrontZ = GameController.instace.nearCrossDistBefore + 10;
			} else {
				extraBackZ = size.z * 5;
				extraFrontZ = size.z * 10;
			}

			if (max.x > pos.x && min.x < pos.x && max.z + extraBackZ > pos.z && min.z - extraFrontZ < pos.z) {
				if (it.typeItem == Item.TypeItem.Obstacle || it.typeItem == Item.TypeItem.Moving_Obstacle || it.typeItem == Item.TypeItem.Obstacle_Roll || it.typeItem == Item.TypeItem.Obstacle_Barricade || it.typeItem == Item.TypeItem.Cross_Moving_Obstacle) {
					return false;
				}
			}
		}

		list = PatternSystem.instance.GetEnemyRandom ();

		for (int i = 0; i < list.Count; i++) {
			// Other rivals are matched by object name to skip self and need only one box length of
			// clearance.
			if (list [i].name != gameObject.name) {
				Item it = list [i].GetComponent<Item> ();

				Vector3 max = it.GetBoxMax ();
				Vector3 min = it.GetBoxMin ();
			
				float extra = GetBoxSize ().z;

				if (max.x > pos.x && min.x < pos.x && max.z + extra > pos.z && min.z - extra < pos.z) {
					return false;
				}
			}
		}

		return true;

	}

	public bool IsReachingPlayer() {
		return reachingPlayer;
	}

	/// <summary>
	/// Latches the blocked flag. FixPlayerBlocked or the end of the reaching phase clears it.
	/// </summary>
	private void ReachingPlayer() {
		if (reachingPlayer && CheckBackCharacter (transform.position, positionStand, distCheckBackCharacter)) {
			reachingPlayerBlocked = true;
		}
	}

	/// <summary>
	/// Uses a 3-unit wider range than ReachingPlayer. If nothing is behind within it, the flag is
	/// cleared. Otherwise it returns true only when blocked, faster than base speed minus speedAdd,
	/// and not on a ramp.
	/// </summary>
	private bool FixPlayerBlocked() {
		if (CheckBackCharacter (transform.position, positionStand, distCheckBackCharacter + 3)) {
			return reachingPlayerBlocked && speedMove > GameAttribute.gameAttribute.GetSpeedWithoutEffects() - GameController.instace.speedAdd && !IsRamp();
		} else {
			reachingPlayerBlocked = false;
			return false;
		}
	}

	/// <summary>
	/// Has three modes: death skid, reaching the player, and following.
	/// </summary>
	protected override void UpdateSpeed() {
		if (GameAttribute.gameAttribute.life <= 0) {
			// On death, it waits a random 0.1–0.5 s before skidding.
			if (skidTime == -1) {
				skidTime = Time.time;
				skidWait = Random.Range (0.1f, 0.5f);
				return;
			}

			if (Time.time - skidTime < skidWait) {
				return;
			}

			Skid ();

			if (speedMove > 5) {
				if (speedEnd == -1) {
					speedEnd = speedMove;
				}
				// Example: speed 30 at skid start gives a step of 0.6 per call, so it reaches 5
				// after about 42 calls, then Stop is called.
				if (speedMove - speedEnd/50 > 0) {
					speedMove -= speedEnd/50;
				}
			} else {
				hitDir = Vector3.zero;
				SetTorqueMag (GetTorqueMagSkid ());

				Stop ();
			}
		} else if (reachingPlayer) {
			// Keeps the catch-up target moving with the player, so the enemy must lose ground
			// relative to the player, not in absolute z.
			zReach += GameController.instace.GetPlayerController().transform.position.z - zPlayer;
			zPlayer = GameController.instace.GetPlayerController().transform.position.z;

			if (transform.position.z > zReach) {
				Transform newRamp = CheckFrontRamp (transform.position);

				// When pushed from behind, near a ramp, on one, or near a crossing, it speeds up
				// by 2 × speedAdd to at most base speed. Otherwise it slows by speedAdd down to
				// half base speed, or a third in the tutorial. Example: base 20 gives a floor of
				// 10.
				if (reachingPlayerBlocked || newRamp != null || IsRamp () || IsNearCrossRoad(GameController.instace.nearCrossDistBefore, GameController.instace.nearCrossDistAfter)) {
					float newSpeedAdd = speedAdd * 2;

					if (speedMove + newSpeedAdd < GameAttribute.gameAttribute.GetSpeedWithoutEffects()) {
						speedMove += newSpeedAdd;
					} else {
						speedMove = GameAttribute.gameAttribute.GetSpeedWithoutEffects();
					}
				} else {
					float minSpeed = 0;
					if (GameController.instace.IsDoingTutorial ()) {
						minSpeed = GameAttribute.gameAttribute.GetSpeedWithoutEffects () / 3;

					} else {
						minSpeed = GameAttribute.gameAttribute.GetSpeedWithoutEffects () / 2;
					}
					if (speedMove - speedAdd > minSpeed) {
						speedMove -= speedAdd;
					} else {
						speedMove = minSpeed;
					}
				}
			} else {
				// Caught up: switch to following mode and record the time for the stay check.
				reachingPlayer = false;
				reachingPlayerBlocked = false;
				reachedPlayerTime = GameController.instace.raceTime;
			}
		} else {
			// Follows the player's current speed capped at base speed. Early in a race, once
			// enemyStayDuration has passed since catching up, it loses 0.1 × speedAdd per call and
			// drifts back.
			float speedCheck;
			if (GameAttribute.gameAttribute.speed < GameAttribute.gameAttribute.GetSpeedWithoutEffects()) {
				speedCheck = GameAttribute.gameAttribute.speed;
			} else {
				speedCheck = GameAttribute.gameAttribute.GetSpeedWithoutEffects();
			}

			if (GameController.instace.raceTime < GameController.instace.enemyStayTime && !GameController.instace.IsDoingTutorial() && !reachingPlayer && GameController.instace.raceTime - reachedPlayerTime > GameController.instace.enemyStayDuration) {
				speedMove -= speedAdd * 0.1f;
			} else if (speedMove + speedAdd * 2 < speedCheck) {
				speedMove += speedAdd * 2;
			} else {
				speedMove = speedCheck;
			}
		}
	}

	/// <summary>
	/// Picks a yaw once per run: negative in the right lane, positive in the left, a random sign in
	/// the middle. The integer Random.Range gives 30 to 59 degrees. Each call eases the rotation
	/// toward it by 10 × deltaTime.
	/// </summary>
	private void Skid() {
		if (angleSkid == 0) {
			if (GetPositionStand () == Position.Right) {
				angleSkid = -Random.Range (30, 60);
			} else if (GetPositionStand () == Position.Left) {
				angleSkid = Random.Range (30, 60);
			} else if (GetPositionStand () == Position.Middle) {
				if (Random.Range (0, 2) == 0) {
					angleSkid = -Random.Range (30, 60);
				} else {
					angleSkid = Random.Range (30, 60);
				}
			}
		}

		transform.localRotation = Quaternion.Slerp (transform.localRotation, Quaternion.Euler (transform.localRotation.eulerAngles.x, angleSkid, transform.localRotation.eulerAngles.z), 10 * Time.deltaTime);
	}

    /// <summary>
    /// Only while reaching the player, the body is kept from sinking below the height where its box
    /// bottom meets the ground.
    /// </summary>
    private void FixHeight() {
		float size = GetBoxSize ().y / 2 - GetBoxCenter ().y;

		if (reachingPlayer) {
			if (transform.position.y < size) {
				transform.position = new Vector3 (transform.position.x, size, transform.position.z);
			}
		}
	}

	/// <summary>
	/// A hit from a non-rival controller stops this enemy, skipping physics death if the hitter is
	/// sprinting. A hit from another rival is passed to GetItem and acts only while running.
	/// </summary>
	protected override void EnemyHit(Transform other) {
		if (other.GetComponent<Controller> () != null && other.GetComponent<ControllerEnemyRandom> () == null) { 
			if (other.GetComponent<Controller> ().IsSprintActive ()) {
				deadPhysics = false;
			}
			Stop (other.GetComponent<Controller> ().GetBoxMax ());
		} else if (other.GetComponent<ControllerEnemyRandom> () != null) {
			GetItem(other.GetComponent<Item> ());
		}
	}

	private bool AboveHit(Vector3 otherMax) {
		// True when airborne, or on ground higher than 0.3, with the box bottom above the other's
		// top minus 0.3. Example: other top 1.8 and own bottom 1.6 gives true.
		return (!IsGrounded () || GetGroundHeight () > 0.3) && GetBoxMin ().y > otherMax.y - 0.3;
	}

	public bool IsRunning() {
		return running;
	}

	public bool isAvailable() {
		return !IsRunning () && !PhysicsEnabled ();
	}

	public bool StopByPlayer() {
		return stopByPlayer;
	}

	public void SetCrossRoad(Building c) {
		crossRoad = c;
	}

	/// <summary>
	/// True when this enemy's z extent overlaps the crossing, widened by beforeDistZ in front and
	/// afterDistZ behind; false with no crossing set.
	/// </summary>
	private bool IsNearCrossRoad(float beforeDistZ, float afterDistZ) {
		return crossRoad != null && GetBoxMax().z >= crossRoad.GetCrossMin().z - beforeDistZ && GetBoxMin().z <= crossRoad.GetCrossMax().z + afterDistZ;
	}
}
