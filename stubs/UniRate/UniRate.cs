// Stand-in for the UniRate rate-us kit: asking to rate opens the store page, only when the phone is online.
using UnityEngine;

public class UniRate : MonoBehaviour
{
	public static UniRate Instance;

	public float daysUntilPrompt = 3f;

	void Awake()
	{
		Instance = this;
	}

	public void RateIfNetworkAvailable()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
			AlleTro.Bridge.shown.Add("store page: rate");
	}
}
