/*
 * Drives the Animator on a character model, plus up to three optional wheel Animators, by setting
 * named parameters and layer weights in response to gameplay calls. Init locates the character
 * Animator through whichever controller component sits on this object; every other method uses it
 * without a null check, so Init must run first, which Awake does. Each state method clears the
 * previous state's bool, sets its own, and records it. As a result, at most one of these character
 * bools is true at once. Wheels only receive the dead flag.
 */
using UnityEngine;
using System.Collections;

public class AnimatorController : MonoBehaviour
{
	private const string animatorPlayerId = "playerId";
	private const string animatorIdle = "idle";
	private const string animatorRun = "run";
	private const string animatorDead = "dead";
	private const string animatorSwapLeft = "swapLeft";
	private const string animatorSwapRight = "swapRight";
	private const string animatorHit = "hit";
	private const string animatorJump = "jump";
	private const string animatorRoll = "roll";
	private const string animatorFall = "fall";
	private const string animatorSpeed = "speed";
	private const string animatorWheelHit = "hitEnemy";

	private Animator characterAnimator;
	public Animator wheelAnimatorFront;
	public Animator wheelAnimatorRear;
	public Animator wheelAnimatorExtra;

	private int playerId;

	/// <summary>
	/// Name of the character bool most recently set true. An empty value means there is nothing to
	/// clear.
	/// </summary>
	private string lastStateVar = string.Empty;

	void Awake ()
	{
		Init ();

	}

	public void Init ()
	{

		// Branches are tried in order, so Controller wins over either enemy component. If none is
		// present, characterAnimator stays null. Only the Controller branch zeroes the layer 1
		// weight.
		if (transform.GetComponent<Controller>() != null) {
			characterAnimator = transform.GetComponent<Controller>().GetModel().GetComponent<Animator>();
			if(characterAnimator.layerCount > 1)
			{
				characterAnimator.SetLayerWeight(1, 0);
			}
		} else if (transform.GetComponent<ControllerEnemyFollow>() != null) {
			characterAnimator = transform.GetComponent<ControllerEnemyFollow>().GetModel().GetComponent<Animator>();
		} else if (transform.GetComponent<ControllerEnemyRandom>() != null) {
			characterAnimator = transform.GetComponent<ControllerEnemyRandom>().GetModel().GetComponent<Animator>();
		}

	}

	public void SetPlayerId (int id)
	{
		playerId = id;
	}

	public void Pause ()
	{
		characterAnimator.enabled = false;
		if (wheelAnimatorFront != null)
			wheelAnimatorFront.enabled = false;
		if (wheelAnimatorRear != null)
			wheelAnimatorRear.enabled = false;
		if (wheelAnimatorExtra != null)
			wheelAnimatorExtra.enabled = false;
	}

	public void Resume ()
	{
		characterAnimator.enabled = true;
		if (wheelAnimatorFront != null)
			wheelAnimatorFront.enabled = true;
		if (wheelAnimatorRear != null)
			wheelAnimatorRear.enabled = true;
		if (wheelAnimatorExtra != null)
			wheelAnimatorExtra.enabled = true;
	}

	public void UpdateSpeed ()
	{
		// Speed is pushed only while run or hit is true. In any other state, calling this leaves
		// the speed parameter unchanged.
		if (characterAnimator.GetBool (animatorRun) || characterAnimator.GetBool (animatorHit)) {
			characterAnimator.SetFloat (animatorSpeed, GameAttribute.gameAttribute.speed);
		}
	}

	public void PlayerIdle ()
	{
		ResetLastStateVar ();
		characterAnimator.SetInteger (animatorPlayerId, playerId);
		characterAnimator.SetBool (animatorIdle, true);

		// Only the front and rear wheels get dead set here. The extra wheel keeps whatever value
		// it last had.
		if (wheelAnimatorFront != null) {
			wheelAnimatorFront.SetBool (animatorDead, true);
		}

		if (wheelAnimatorRear != null) {
			wheelAnimatorRear.SetBool (animatorDead, true);
		}

		SetLastStateVar (animatorIdle);
	}

	public void CharacterRun ()
	{
		ResetLastStateVar ();

		// Zeroing layer 1 ensures a hit blend still at 0.8 does not carry over into the run.
		if (characterAnimator.layerCount > 1) {
			characterAnimator.SetLayerWeight (1, 0);
		}
		characterAnimator.SetFloat (animatorSpeed, GameAttribute.gameAttribute.speed);
		characterAnimator.SetBool (animatorRun, true);

		if (wheelAnimatorFront != null) {
			wheelAnimatorFront.SetBool (animatorDead, false);
		}

		if (wheelAnimatorRear != null) {
			wheelAnimatorRear.SetBool (animatorDead, false);
		}

		if (wheelAnimatorExtra != null) {
			wheelAnimatorExtra.SetBool (animatorDead, false);
		}

		SetLastStateVar (animatorRun);
	}

	public void CharacterDead ()
	{

		if (wheelAnimatorFront != null) {
			wheelAnimatorFront.SetBool (animatorDead, true);
		}

		if (wheelAnimatorRear != null) {
			wheelAnimatorRear.SetBool (animatorDead, true);
		}

		if (wheelAnimatorExtra != null) {
			wheelAnimatorExtra.SetBool (animatorDead, true);
		}

		// The blend layer is cleared here too, so a recent hit does not overlay the death
		// animation.
		if (characterAnimator.layerCount > 1) {
			characterAnimator.SetLayerWeight (1, 0);
		}
		ResetLastStateVar ();
		characterAnimator.SetBool (animatorDead, true);
		SetLastStateVar (animatorDead);
	}

	public void CharacterSwapLeft ()
	{
		ResetLastStateVar ();
		characterAnimator.SetBool (animatorSwapLeft, true);
		SetLastStateVar (animatorSwapLeft);
	}

	public void CharacterSwapRight ()
	{
		ResetLastStateVar ();
		characterAnimator.SetBool (animatorSwapRight, true);
		SetLastStateVar (animatorSwapRight);
	}

	public void CharacterHit ()
	{
		ResetLastStateVar ();
		if (characterAnimator.layerCount > 1) {
			// Weight 0.8 blends layer 1 over the base layer until StopBlending resets it after 0.5
			// s. Each hit starts its own coroutine, so hits at t=0 and t=0.3 both drop the weight
			// to 0 by t=0.5.
			characterAnimator.SetLayerWeight (1, 0.8f);
		}
		characterAnimator.SetFloat (animatorSpeed, GameAttribute.gameAttribute.speed);
		characterAnimator.SetBool (animatorHit, true);
		SetLastStateVar (animatorHit);
		StartCoroutine (StopBlending ());
	}

	public void CharacterJump ()
	{
		ResetLastStateVar ();
		characterAnimator.SetBool (animatorJump, true);
		SetLastStateVar (animatorJump);
	}

	public void CharacterRoll ()
	{
		ResetLastStateVar ();
		characterAnimator.SetBool (animatorRoll, true);
		SetLastStateVar (animatorRoll);
	}

	public void CharacterFall ()
	{

		if (wheelAnimatorFront != null) {
			wheelAnimatorFront.SetBool (animatorDead, true);
		}

		if (wheelAnimatorRear != null) {
			wheelAnimatorRear.SetBool (animatorDead, true);
		}

		if (wheelAnimatorExtra != null) {
			wheelAnimatorExtra.SetBool (animatorDead, true);
		}

		ResetLastStateVar ();
		characterAnimator.SetBool (animatorFall, true);
		SetLastStateVar (animatorFall);
	}

	private void SetLastStateVar (string animatorVar)
	{
		lastStateVar = animatorVar;
	}

	private void ResetLastStateVar ()
	{
		// Skipping when empty avoids calling SetBool with a blank name on the first state change.
		// Example: after CharacterJump, lastStateVar is "jump"; CharacterRoll then sets jump
		// false, empties the field, and records "roll".
		if (lastStateVar != string.Empty) {
			characterAnimator.SetBool (lastStateVar, false);
			lastStateVar = string.Empty;
		}
	}

	private IEnumerator StopBlending ()
	{
		// The wait runs in scaled time. The layer check is repeated because layerCount is read
		// again after the delay.
		yield return new WaitForSeconds (0.5f);
		if (characterAnimator.layerCount > 1) {
			characterAnimator.SetLayerWeight (1, 0);
		}
	}
}
