/*
 * Drives a shared 0 to 360 degree y spin, and when an Item enters the trigger, restarts its rotate
 * and scale effects at most once per ten seconds.
 */
using UnityEngine;

public class CoinRotation : MonoBehaviour {

    float tSpeed = 0.003f;
    float t;
    static Vector3 coinRotation;

    private void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Item" && (Time.time - col.GetComponent<Item>().detectedTime > 10))
        {
            Item it = col.GetComponent<Item>();
            it.detectedTime = Time.time;
            if (it.itemRotate)
            {
                it.ItemInitRotate();
            }
            if (it.itemBackRotate)
            {
                it.ItemBackInitRotate();
            }
            if (it.itemBackScale)
            {
                it.ItemBackInitScale(); 
            }
        }
    }

    void Update()
    {
        if (t < 1)
        {
            t += tSpeed;
        }
        else
        {
            t = 0;
        }
        // At 0.003 per frame, a full turn takes about 334 frames before t wraps to 0.
        coinRotation = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(0, 360, 0), t);
    }

    public static Vector3 GetCoinRotation()
    {
        return coinRotation;
    }


}
