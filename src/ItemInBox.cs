/*
 * Grows an item from almost nothing while spinning it about world Y. Each enable restarts the spin
 * timer. The item turns at 200 degrees per second while scaling and 60 after, gaining 0.02 per
 * frame on every axis until it snaps to its starting scale. Spinning stops once rotDuration
 * seconds have passed and it faces within 10 degrees of its start, and OnDisable resets both
 * animations.
 */
using UnityEngine;

public class ItemInBox : MonoBehaviour {
	
	bool rotate;
	bool scale;
	
	float rotTime = 0;
	float rotDuration = 7;

	Quaternion iniRot;
	
	Vector3 iniScale;
	Vector3 minScale;
	
	void Awake()
	{
		iniRot = transform.rotation;
		iniScale = transform.localScale;
		minScale = new Vector3(0.01f, 0.01f, 0.01f);

		InitRotate();
		InitScale();
	}
	
	void OnEnable()
	{
		rotTime = Time.time;
	}
	
	void OnDisable()
	{
		InitRotate();
		InitScale();
	}
	
	void Update()
	{
		RotatingItem();
		ScalingItem();
	}

	//INIT ROTATE
	void InitRotate()
	{
		transform.rotation = iniRot;
		rotate = true;
	}
	
	void RotatingItem()
	{
		if(rotate)
		{
			float rotSpeed;
			//Rotating Speed
			if(scale)
				rotSpeed = 200f;
			else
				rotSpeed = 60;

			//Rotate
			transform.Rotate(Vector3.up * Time.deltaTime * rotSpeed, Space.World);

			if(Time.time - rotTime > rotDuration && Quaternion.Angle(transform.rotation, iniRot) < 10)
			{
				rotate = false;
			}
		}
	}
	
	//INIT SCALE
	void InitScale()
	{
		transform.localScale = minScale;
		scale = true;
	}

	void ScalingItem()
	{
		if(scale)
		{
			float s = 0.02f;
			// Adding s before the test keeps the last step from overshooting: with iniScale 1 the
			// item grows from 0.01 to 0.99 in 49 frames, then snaps to exactly 1.
			if(transform.localScale.y + s < iniScale.y)
				transform.localScale = new Vector3(transform.localScale.x + s, transform.localScale.y + s, transform.localScale.z + s);
			else 
			{
				transform.localScale = iniScale;
				scale = false;
			}
		}
	}
}
