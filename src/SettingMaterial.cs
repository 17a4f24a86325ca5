using UnityEngine;

/// <summary>
/// The world bend that the shaders read: distance (where the bend starts) and offset (how far the far world is
/// pushed aside). During a run the bend swings slowly from side to side; ResetCurve straightens it.
/// </summary>
public class SettingMaterial : MonoBehaviour {

	public static SettingMaterial instance;

	public float distance = 60f;
	public Vector4 offset;
	public float bendMax = 3f;
	public float bendSpeed = 0.4f;

	float bendDir = 1f;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		GameAttribute ga = GameAttribute.gameAttribute;
		if (ga.isPlaying && !ga.pause)
		{
			offset.x += bendDir * bendSpeed * Time.deltaTime;
			if (Mathf.Abs(offset.x) >= bendMax)
			{
				offset.x = bendMax * bendDir;
				bendDir = -bendDir;
			}
		}
		Shader.SetGlobalFloat("_Dist", distance);
		Shader.SetGlobalVector("_QOffset", offset);
	}

	public void ResetCurve()
	{
		offset = new Vector4(0, 0, 0, 0);
		bendDir = 1f;
	}
}
