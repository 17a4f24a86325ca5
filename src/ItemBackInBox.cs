/*
 * Makes an item pop out and back. On Awake and on each disable it restores the stored rotation and
 * sets scale to 1. Each frame it spins about world Z while growing X and Y until Y reaches the
 * starting scale, then waits changeScaleWait seconds. It then shrinks back to 1 and deactivates
 * the GameObject, whose OnDisable resets it for the next activation.
 */
using UnityEngine;

public class ItemBackInBox : MonoBehaviour {

	float changeScaleTime = 0;
	float changeScaleWait = 8;

	Quaternion iniRot;

	bool scaleUp;
	Vector3 iniScale;
	Vector3 minScale;

	void Awake()
	{
		iniRot = transform.rotation;
		iniScale = transform.localScale;
		minScale = new Vector3(1, 1, 1);
		
		InitRotate();
		InitScale();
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
	}

	void RotatingItem()
	{
		transform.Rotate(0.3f * Vector3.forward * Time.deltaTime * 60, Space.World);
	}

	//INIT SCALE
	void InitScale()
	{
		scaleUp = true;
		transform.localScale = minScale;
	}

	void ScalingItem()
	{
		float s = 0.14f;
		if (scaleUp)
		{
			// Steps are per frame and not clamped, so Y can pass iniScale.y by up to 0.14 before
			// growth stops.
			if(transform.localScale.y < iniScale.y)
				transform.localScale = new Vector3(transform.localScale.x + s, transform.localScale.y + s, transform.localScale.z);
			else 
			{
				scaleUp = false;
				changeScaleTime = Time.time;
			}
		}
		else
		{
			if(Time.time - changeScaleTime > changeScaleWait)
			{
				if(transform.localScale.y > minScale.y)
				transform.localScale = new Vector3(transform.localScale.x - s, transform.localScale.y - s, transform.localScale.z);
				else
					gameObject.SetActive(false);
			}
		}
	}
}
