/*
 * Spins a wheel about one local axis by interpolating Euler angles with a phase t that cycles from
 * 0 to 1. The sign of speedFactor picks the direction and its size scales the step. charWheel and
 * sidecar pick the axis and the fixed offset angles.
 */
using UnityEngine;

public class WheelRotation : MonoBehaviour
{
    public bool charWheel, sidecar;

    float t = 0;

    bool rotate;
    float updateCount;

    float tSpeed = 0.07f;

    float speedFactor = 1;

    // Use this for initialization
    void Start()
    {
        EnableRotation();
    }

    // Update is called once per frame
    void Update()
    {
        // Rotation only advances once updateCount has reached 1, so it updates every second frame.
        if (updateCount < 1f) updateCount++;
        else
        {
            updateCount = 0;
            if (rotate)
            {
                // t may overshoot 1 before resetting, and Lerp clamps it; at speed 1 t passes 1
                // after 15 steps and returns to 0 on the 16th, so one turn spans 32 frames.
                if (t < 1) t += tSpeed * Mathf.Abs(speedFactor);
                else
                    t = 0;

                // A negative speedFactor runs the same interpolation from 360 back to 0, so the
                // wheel turns the other way at the same rate.
                if (speedFactor > 0)
                {
                    if (!charWheel) transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(360, 0, 0), t);
                    else
                        if (sidecar) transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 0, 90), new Vector3(0, 360, 90), t);
                    else
                        transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 90, 180), new Vector3(360, 90, 180), t);
                }
                else
                {
                    if (!charWheel) transform.localEulerAngles = Vector3.Lerp(new Vector3(360, 0, 0), new Vector3(0, 0, 0), t);
                    else
                        if (sidecar) transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 360, 90), new Vector3(0, 0, 90), t);
                    else
                        transform.localEulerAngles = Vector3.Lerp(new Vector3(360, 90, 180), new Vector3(0, 90, 180), t);
                }
            }
        }
    }

    /// <summary>
    /// Start calls this with the default speed of 1; GetSpeed returns the value last set here.
    /// </summary>
    public void EnableRotation(float speed = 1)
    {
        rotate = true;
        speedFactor = speed;
    }

    public float GetSpeed()
    {
        return speedFactor;
    }
}
