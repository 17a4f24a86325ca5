/*
 * Sounds a bus's horn and pulses its two lens flares when the player or a random enemy is close
 * behind it in the same lane. Each approach plays the horn once and runs maxFlashes brightness
 * ramps, finishing even if the target leaves, then waits until no target is near before it can run
 * again. State resets while the parent Item is inactive or the game isn't playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BusHorn : MonoBehaviour {

    public GameObject leftLight;
    public GameObject rightLight;
    private AudioSource claxon;
    private LensFlare leftFlare;
    private LensFlare rightFlare;

    private float maxBrightness;
    private float minBrightness;
    private float deltaBrightness;
    private float brightness;
    private bool lightUp;

    private int numFlashes;
    private int maxFlashes = 2;

    private float distOn = 15.0f;
    private Item item;
    private bool flashing;

    void Start () {
        // At 0.1 per frame, each flash climbs from 0 to 0.4 in about four frames and falls back in
        // about four more.
        deltaBrightness = 0.1f;
        maxBrightness = 0.4f;
        brightness = minBrightness = 0f;
        lightUp = true;
        flashing = false;
        claxon = this.transform.GetComponent<AudioSource>();
        leftFlare = leftLight.GetComponent<LensFlare>();
        rightFlare = rightLight.GetComponent<LensFlare>();
        leftFlare.fadeSpeed = 10f;
        rightFlare.fadeSpeed = 10f;
        item = this.transform.GetComponentInParent<Item>();
    }

    void Update () {

        if (!item.itemActive)
        {
            Reset();
            return;
        }
        if (SettingMaterial.instance != null)
        {
            Shader.SetGlobalFloat("_Dist_Flare", SettingMaterial.instance.distance);
            Shader.SetGlobalVector("_QOffset_Flare", SettingMaterial.instance.offset);
        }
        if (!GameAttribute.gameAttribute.isPlaying)
        {
            Reset();
        }else
        {
            // Reset happens only when no target is near and no sequence is running or it is
            // complete; after both flashes, a target still near holds the count so the horn
            // doesn't repeat.
            if ((GameController.instace == null || !IsNear()) && (!flashing || numFlashes >= maxFlashes))
            {
                Reset();
            }else
            {
                if (numFlashes < maxFlashes)
                {
                    if (!flashing)
                    {
                        claxon.Play();
                    }
                    flashing = true;
                    if (lightUp)
                    {
                        if (brightness < maxBrightness)
                        {
                            brightness += deltaBrightness;
                        }
                        else
                        {
                            lightUp = false;
                        }
                    }
                    else
                    {
                        if (brightness > minBrightness)
                        {
                            brightness -= deltaBrightness;
                        }
                        else
                        {
                            // A flash counts once brightness is back at the minimum.
                            numFlashes++;
                            lightUp = true;
                        }
                    }
                }
            }
        }
        leftFlare.brightness = brightness;
        rightFlare.brightness = brightness;
       
    }

    void Reset()
    {
        lightUp = true;
        numFlashes = 0;
        brightness = 0;
        flashing = false;
    }

    bool IsNear()
    {
        Controller player = GameController.instace.GetPlayerController();
        if (player != null)
        {
            if ((this.transform.position-player.transform.position).magnitude <= distOn)
            {
                // The target counts as behind when its box ends, along z, before the bus's box
                // begins.
                if(this.item.GetBoxMin().z > player.GetBoxMax().z && SameLane(player))
                    return true;
            }
        }
        List<ControllerEnemyRandom> enemies = GameController.instace.GetEnemyRandomController();
        foreach(var e in enemies)
        {
            if ((this.transform.position - e.transform.position).magnitude <= distOn)
            {
                if (this.item.GetBoxMin().z > e.GetBoxMax().z && SameLane(e))
                    return true;
            }
        }
        return false;
    }

    bool SameLane(Controller player)
    {
        // Same lane means the target's right edge, left edge or centre lies strictly inside the
        // bus's x span; e.g. a bus from x 2 to 4 and a target from 3.5 to 5.5 match on the left
        // edge.
        return player.GetBoxMax().x > item.GetBoxMin().x && player.GetBoxMax().x < item.GetBoxMax().x
            || player.GetBoxMin().x > item.GetBoxMin().x && player.GetBoxMin().x < item.GetBoxMax().x
            || player.transform.position.x > item.GetBoxMin().x && player.transform.position.x < item.GetBoxMax().x;
    }
}
