/*
 * Runs a pursuing enemy that chases the player down the lanes and replays the player's lane inputs
 * when it reaches the z positions where they were made. Enable finds the siren, sets the stopping
 * step and calls ReStart. Run places the enemy and starts it faster than the game speed. While
 * running, UpdateAction feeds queued input, lane, ramp, obstacle and movement updates each frame.
 * UpdateSpeed eases it down to game speed once it is close, and Stop makes it decelerate until
 * EndStop. When life reaches zero, Dead skids it to an angle and hands it to physics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;

public class ControllerEnemyFollow : Controller
{
	/// <summary>
	/// Extra speed over the game speed while closing in; half of it is the floor during the
	/// slowdown.
	/// </summary>
	float speedInc = 2f;

	bool running;
	bool stoping;
	bool reachingPlayer;
	float speedAdd;
	/// <summary>
	/// input and inputPos are parallel lists, each entry a direction paired with the player's z
	/// when it was pushed, so they are always added and removed together.
	/// </summary>
	List<DirectionInput> input = new List<DirectionInput>();
	List<float> inputPos = new List<float>();
	float angleSkid;

	/// <summary>
	/// Time accumulated since the slowdown began; Run resets it to zero.
	/// </summary>
	float deltaTime;
	bool slowingDown;

	bool firstRun;

	PoliceSiren siren;

	public void ReStart()
	{
		stoping = false;
		reachingPlayer = false;
		running = false;
		StartCoroutine (WaitStart ());
	}

	protected override void GetItem (Item it)
	{
		it.ItemGet (this);
	}

	public override IEnumerator UpdateAction()
	{
		while (GameAttribute.gameAttribute.life > 0)
		{
			if (!GameAttribute.gameAttribute.pause && GameAttribute.gameAttribute.isPlaying && PatternSystem.instance.GetLoadingComplete ()) {
				
				if (running) {

					IAInput ();

					CheckLane ();

					UpdateRamp ();

					UpdateObstacleFall ();

					MoveForward ();
				}

			}

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate ();
			}
			else yield return 0;
		}

		StartCoroutine ("Dead");
	}
		
	IEnumerator Dead()
	{
		if (ShopCharacter.instance.charactersWithBones && ShopCharacter.instance.enemyWithBones) {
			transform.GetComponent<AnimatorController> ().CharacterDead ();
		}
		EndStop ();

		while (Skid ()) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate ();
			}
			else yield return 0;
		}

		RampReset ();
		hitDir = -Vector3.forward;
		SetTorqueMag (GetTorqueMagSkid ());
		EnablePhysics ();

	}
		
	public void Enable()
	{
		enabled = true;
		siren = transform.GetComponentInChildren<PoliceSiren> (true);
		firstRun = true;
		// Amount subtracted from speedMove on each UpdateSpeed call while stopping.
		speedAdd = GameController.instace.speedAdd * 2;
		gameObject.SetActive (true);
		ReStart ();
	}

	public void Disable()
	{
		EndStop ();
		DisablePhysics ();
		if (ShopCharacter.instance.charactersWithBones && ShopCharacter.instance.enemyWithBones) {
			transform.GetComponent<AnimatorController> ().Resume ();
		}
		gameObject.SetActive (false);
		StopAllCoroutines ();
		enabled = false;
	}

	public IEnumerator Run()
	{
		if (!running) {

			running = true;

			// The first run starts where the enemy already stands; later runs wait three frame
			// durations and then move to the player's lane at the player's z plus the camera
			// follow distance.
			if (!firstRun) {
				if (Time.timeScale == 0) {
					yield return new WaitForFixedUpdate ();
				}
				yield return new WaitForSeconds (Time.deltaTime * 3.0f);
				if (Time.timeScale == 0) {
					yield return new WaitForFixedUpdate ();
				}
			}

			Controller playerController = GameController.instace.GetPlayerController();

			positionStand = playerController.GetPositionStand ();
			float h = playerController.GetGroundHeight ();
			// With a known ground height, adding half the box height minus the box centre y sets
			// the box's base on that ground; otherwise the player's own y is used.
			if (h != nullFloat) {
				h += GetBoxSize ().y / 2.0f - GetBoxCenter ().y;
			} else h = playerController.transform.position.y;

			DisablePhysics ();

			RampReset ();

			if (!firstRun) {
				transform.position = new Vector3 (playerController.GetCurrentLaneX (),h,
					GameController.instace.GetPlayerController ().transform.position.z + CameraFollow.instace.distance);
			}
			transform.localRotation = Quaternion.LookRotation (Vector3.forward, Vector3.up);

			if (ShopCharacter.instance.charactersWithBones && GetAnimatorController() != null) {
				GetAnimatorController ().CharacterRun ();
			}
			UpdateAnimatorSpeed (1.0f);
			EnableSiren ();
			slowingDown = false;
			deltaTime = 0;
			speedMove = GameAttribute.gameAttribute.speed + speedInc;
			obstacleHit = null;
			enemyHit = "";
			angleSkid = 0;
			firstRun = false;
			reachingPlayer = true;
		}
	}

	public void Stop()
	{
		
		if (running) {
			stoping = true;
		}
	}

	void EndStop()
	{
		
		UpdateAnimatorSpeed (0);
		GameAttribute.gameAttribute.RestoreSideHit ();
		ResetInputs ();
		stoping = false;
		running = false;
	}

	protected override void UpdateSpeed()
	{
		if (reachingPlayer) {
			// slowingDown latches, so the slowdown goes on even if the gap to the player grows
			// again.
			if (transform.position.z >= GameController.instace.GetPlayerController().transform.position.z - GameController.instace.enemyFollowDistance || slowingDown) {
				slowingDown = true;

				deltaTime += Time.deltaTime;
				// For example, with game speed 10 and speedInc 2, spd is 12 - 15 * deltaTime; it
				// stays above 11 for about 0.067 s, after which the speed drops to 10 and the
				// chase phase ends.
				float spd = GameAttribute.gameAttribute.speed + speedInc - 15 * deltaTime;
				if (spd > GameAttribute.gameAttribute.speed + speedInc/2) {
					speedMove = spd;
				} else {
					speedMove = GameAttribute.gameAttribute.speed;
					reachingPlayer = false;
					slowingDown = false;
				}
			} else {
				speedMove = GameAttribute.gameAttribute.speed + speedInc;
			}

		} else {
			
			if (stoping) {
				speedMove -= speedAdd;
				// Stopping ends once the speed reaches zero or the enemy is more than one unit
				// behind the camera.
				if (speedMove <= 0 || GameController.instace.cameraFol.transform.position.z - 1 > transform.position.z) {
					EndStop ();
				}
			} else {
				speedMove = GameAttribute.gameAttribute.speed;
			}

		}
	}

	bool Skid()
	{
		// Zero means no angle is chosen yet; the integer Range gives 5 to 9 degrees, negative in
		// the right lane, positive in the left, and a random sign in the middle.
		if (angleSkid == 0) {
			if (GetPositionStand () == Position.Right) {
				angleSkid = -Random.Range (5, 10);
			} else if (GetPositionStand () == Position.Left) {
				angleSkid = Random.Range (5, 10);
			} else if (GetPositionStand () == Position.Middle) {
				if (Random.Range (0, 2) == 0) {
					angleSkid = -Random.Range (5, 10);
				} else angleSkid = Random.Range (5, 10);
			}
		}
		transform.localRotation = Quaternion.Slerp (transform.localRotation, Quaternion.Euler (transform.localRotation.eulerAngles.x, angleSkid, transform.localRotation.eulerAngles.z), 40 * Time.deltaTime);
		// Returns true while the yaw is more than one degree off the target, which keeps Dead
		// waiting.
		return Mathf.Abs (Mathf.DeltaAngle (transform.eulerAngles.y, angleSkid)) > 1;
	}

	protected override void EnemyHit (Transform other)
	{
		
	}
	
	public void PushInput(DirectionInput dir)
	{
		if (dir != DirectionInput.Null && running) {
			input.Add (dir);
			inputPos.Add (GameController.instace.GetPlayerController().transform.position.z);
		}
	}

	public void PopInput()
	{
		if (input.Count > 0) {
			// Removes the newest entry, undoing the last push.
			input.RemoveAt (input.Count - 1);
			inputPos.RemoveAt (inputPos.Count - 1);
		}
	}

	void IAInput()
	{
		if (inputPos.Count > 0 ) {
			// The oldest input is applied only once the enemy reaches the z where the player made
			// it; until then no direction is given.
			if (transform.position.z >= inputPos [0]) {
				directInput = input [0];
				input.RemoveAt (0);
				inputPos.RemoveAt (0);
			} else directInput = DirectionInput.Null;
		} else directInput = DirectionInput.Null;
	}

	void ResetInputs()
	{
		input.Clear ();
		inputPos.Clear ();
	}

	public bool IsRunning()
	{
		return running;
	}

	public void EnableSiren()
	{
		if (siren != null) {
			siren.enable = true;
		}
	}

	public void DisableSiren()
	{
		if (siren != null) {
			siren.enable = false;
		}
	}

}
