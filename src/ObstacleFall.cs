/*
 * Holds a public Vector3 that defaults to 25 on X and can be set per instance in the Inspector.
 */
using UnityEngine;

public class ObstacleFall : MonoBehaviour {

	public Vector3 fallRot = new Vector3(25, 0, 0);	
}
