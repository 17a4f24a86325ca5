using UnityEngine;

public class SoundHelicopter : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The AudioSource is switched on only while a round runs and switched off on every other
        // frame.
        if (GameController.instace.IsPlaying() && !GetComponent<AudioSource>().enabled)
        {
            GetComponent<AudioSource>().enabled = true;
        }
        if (!GameController.instace.IsPlaying())
        {
            GetComponent<AudioSource>().enabled = false;
        }
    }
}
