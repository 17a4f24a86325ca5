using UnityEngine;

/// <summary>
/// On the camera. During a run it follows the character from behind: distance is the z offset from it (the chaser
/// is placed at the same offset), height the camera's height above it. In the menus ShopCharacter moves the camera.
/// </summary>
public class CameraFollow : MonoBehaviour {

	public static CameraFollow instace;

	public float distance = -6f;
	public float height = 3f;
	public float angle = 12f;
	// How much of the character's x (lane) the camera takes, and how fast it gets there.
	public float followX = 0.5f;
	public float smooth = 6f;

	Transform target;

	void Awake()
	{
		instace = this;
	}

	public void Init(Transform t)
	{
		target = t;
		Reset();
	}

	// Straight behind the character at once (a run's start, a revive).
	public void Reset()
	{
		transform.rotation = Quaternion.Euler(angle, 0, 0);
		transform.position = Goal();
	}

	Vector3 Goal()
	{
		return new Vector3(target.position.x * followX, target.position.y + height, target.position.z + distance);
	}

	void LateUpdate()
	{
		if (target == null || !GameAttribute.gameAttribute.isPlaying) return;
		Vector3 goal = Goal();
		Vector3 pos = Vector3.Lerp(transform.position, goal, smooth * Time.deltaTime);
		transform.position = new Vector3(pos.x, pos.y, goal.z);
	}
}
