/*
 * Lights one slot at a time in a static flag array that BlueLight instances poll, moving to the
 * next slot about every five frames and wrapping from the last slot back to the first.
 */
using UnityEngine;

public class BlueLightController : MonoBehaviour {

    private float tSpeed = 1;
    private float t;
    private int index = 1;

    private static bool[] lights;
    public int numLights;

	void Start ()
    {
        lights = new bool[numLights + 1];
    }
	
	void Update ()
    {
        if (index == 1)
        {
            lights[index] = true;
            lights[lights.Length - 1] = false;
        }
        else if (index > 1 && index < (lights.Length - 1))
        {
            lights[index] = true;
            lights[index - 1] = false;
        }
        else if (index == lights.Length - 1)
        {
            lights[index] = true;
            lights[index - 1] = false;
            // No branch matches index 0, so the last light stays on until the counter steps index
            // to 1 and turns it off.
            index = 0;
        }
        if (t > 4)
        {
            index++;
            t = 0;
        }
        t += tSpeed;
    }

    public static bool LightOn(int index)
    {
        return lights[index];
    }
}
