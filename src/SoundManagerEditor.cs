/*
 * Holds two public settings and runs in edit mode; Update does nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SoundManagerEditor : MonoBehaviour
{
    public bool updateVolume;
    public float volumeBtt = 0.5f;

    void Update()
    {
    }
}
