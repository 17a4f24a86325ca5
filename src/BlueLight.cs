/*
 * Each frame, shows or hides this mesh to match BlueLightController's shared flag at index.
 */
using UnityEngine;

public class BlueLight : MonoBehaviour {

	public int index;
	
	void Update ()
    {
        if (BlueLightController.LightOn(index))
        {
            this.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            this.GetComponent<MeshRenderer>().enabled = false;
        }
    }
}
