/*
 * Adds one to the current run's fence-jump count when the player enters this trigger while its
 * Controller reports a jump.
 */
using UnityEngine;

public class JumpableObstacle : MonoBehaviour {

	public void OnTriggerEnter(Collider collider)
	{
		if(collider.tag == "Player"
		   && collider.GetComponent<Controller>().isJump)
		   Missions.instance.playerJumpFences++;
	}
}
