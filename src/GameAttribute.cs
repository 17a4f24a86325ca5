using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The state of the current run (one per scene): speed, life, score (distance), coins and bills picked up,
/// pause and play flags. speed includes the boost of the running effects (nitro, impulse), which the player's
/// Controller sets with SetSpeedEffect; a side hit takes GameController.speedLessSideHit off until RestoreSideHit.
/// </summary>
public class GameAttribute : MonoBehaviour {

	public static GameAttribute gameAttribute;

	public float startSpeed = 12f;
	public int multiplyValue = 2;
	// The span around the player cleared of obstacles on a revive (behind, ahead).
	public float clearBehind = 5f;
	public float clearAhead = 40f;

	[HideInInspector] public float speed;
	[HideInInspector] public int life;
	[HideInInspector] public bool pause;
	[HideInInspector] public bool isPlaying;
	[HideInInspector] public bool suspended;
	[HideInInspector] public float distance;
	[HideInInspector] public int coin;
	[HideInInspector] public int bill;
	[HideInInspector] public int saveMeCount;

	float speedEffect;
	bool sideHit;

	void Awake()
	{
		gameAttribute = this;
	}

	public void Init()
	{
		speed = startSpeed;
		speedEffect = 0;
		sideHit = false;
		life = 1;
		distance = 0;
		coin = 0;
		bill = 0;
		saveMeCount = 0;
		pause = false;
		suspended = false;
		isPlaying = true;
		Time.timeScale = 1;
		PatternSystem.instance.ResetTrack();
	}

	// Ends play: the track is taken out of play and a pause left open is undone.
	public void Reset()
	{
		if (pause) Resume();
		isPlaying = false;
		suspended = false;
		PatternSystem.instance.ResetTrack();
	}

	public void Pause()
	{
		pause = true;
		Time.timeScale = 0;
		foreach (AnimatorController a in Animators()) a.Pause();
		ParticlesSystem particles = GameController.instace.GetPlayerController().GetComponent<ParticlesSystem>();
		if (particles.isNitroActive) particles.PauseNitro();
	}

	// Undoes Pause (GUIControllerGP calls it when its resume countdown ends).
	public void Resume()
	{
		pause = false;
		Time.timeScale = 1;
		foreach (AnimatorController a in Animators()) a.Resume();
		ParticlesSystem particles = GameController.instace.GetPlayerController().GetComponent<ParticlesSystem>();
		if (particles.isNitroActive) particles.ResumeNitro();
	}

	// The animators of the characters in the run: the player's, and the enemies' when they have bones too.
	List<AnimatorController> Animators()
	{
		List<AnimatorController> list = new List<AnimatorController>();
		GameController gc = GameController.instace;
		if (!ShopCharacter.instance.charactersWithBones) return list;
		list.Add(gc.GetPlayerController().GetComponent<AnimatorController>());
		if (!ShopCharacter.instance.enemyWithBones) return list;
		if (gc.GetEnemyFollowController() != null) list.Add(gc.GetEnemyFollowController().GetComponent<AnimatorController>());
		foreach (ControllerEnemyRandom e in gc.GetEnemyRandomController()) list.Add(e.GetComponent<AnimatorController>());
		return list;
	}

	// Sets the boost of the running effects (0 when none runs); speed keeps what GameController added.
	public void SetSpeedEffect(float boost)
	{
		speed += boost - speedEffect;
		speedEffect = boost;
	}

	public float GetSpeedWithoutEffects()
	{
		return speed - speedEffect;
	}

	// A side hit slows the run once, until the chaser stops (RestoreSideHit).
	public void SideHit()
	{
		if (sideHit) return;
		sideHit = true;
		speed -= GameController.instace.speedLessSideHit;
	}

	public void RestoreSideHit()
	{
		if (!sideHit) return;
		sideHit = false;
		speed += GameController.instace.speedLessSideHit;
	}

	public bool SideHitRestored()
	{
		return !sideHit;
	}

	// After a revive: life back, the slowdown and the effect boosts gone.
	public void ResetAttributesSaveMe()
	{
		life = 1;
		RestoreSideHit();
		SetSpeedEffect(0);
	}

	// Takes the obstacles around the player (clearBehind behind, clearAhead ahead) out of play.
	public void ResetSceneElements()
	{
		float z = GameController.instace.GetPlayerController().transform.position.z;
		foreach (GameObject obstacle in PatternSystem.instance.GetActiveObstacles())
		{
			Item it = obstacle.GetComponent<Item>();
			if (it.GetBoxMax().z > z - clearBehind && it.GetBoxMin().z < z + clearAhead) it.Disable();
		}
	}

	// Puts the player back on its lane, upright, at GameController.posStartSaveMe's height and z offset.
	public void ResetController()
	{
		Controller player = GameController.instace.GetPlayerController();
		Vector3 pos = GameController.instace.posStartSaveMe;
		player.DisablePhysics();
		player.RampReset();
		player.ResetShadow();
		player.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
		player.transform.position = new Vector3(player.GetCurrentLaneX(), pos.y, player.transform.position.z + pos.z);
	}
}
