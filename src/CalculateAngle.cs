/*
 * Static helpers giving, in degrees, the slope angle of the line between two points in the x-y
 * plane.
 */
using UnityEngine;

public class CalculateAngle : MonoBehaviour {

	public static float GetAngle(Vector3 from, Vector3 to)
    {
        float top = to.y - from.y;
        float low = to.x - from.x;

        float m = top / low;

        return RadToDegree(Mathf.Atan(m));
    }

    public static float RadToDegree(float radians)
    {
        return radians * 180.0f / Mathf.PI;
    }
}
