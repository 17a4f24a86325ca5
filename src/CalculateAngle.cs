using UnityEngine;

public class CalculateAngle : MonoBehaviour {

	/// <summary>
	/// Angle of the x-y slope, from -90 to 90 degrees. For example, (0,0) to (2,2) gives 45.
	/// </summary>
	public static float GetAngle(Vector3 form, Vector3 to)
    {
        Vector3 y = Vector3.zero;
        y.x = to.x;
        y.y = form.y;

        float top = to.y - y.y;
        float low = y.x - form.x;

        float m = top / low;

        return RadToDegree(Mathf.Atan(m));
    }

    public static float RadToDegree(float radius)
    {
        return radius * 180.0f / Mathf.PI;
    }
}
