using UnityEngine;

/// <summary>
/// The chaser's siren: while enable is set its light flashes and its sound (the AudioSource here) plays.
/// </summary>
public class PoliceSiren : MonoBehaviour {

	public bool enable;
	public GameObject sirenLight;

	void Update()
	{
		// The light flashes four times a second.
		sirenLight.SetActive(enable && (int)(Time.time * 8) % 2 == 0);
		if (enable && !audio.isPlaying) audio.Play();
		else if (!enable && audio.isPlaying) audio.Stop();
	}
}
