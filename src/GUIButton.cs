/*
 * Keeps this object's collider off until PatternSystem reports that loading is complete, then
 * enables it once.
 */
using UnityEngine;

public class GUIButton : MonoBehaviour 
{
	bool init;
	void Start()
	{
		transform.collider.enabled = false;
	}

	void Update()
	{
		if(!init && PatternSystem.instance.GetLoadingComplete())
		{
			transform.collider.enabled = true;
			init = true;
		}
	}
}
