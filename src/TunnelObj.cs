/*
 * Moves an object back and forth along world X while it is enabled and the game is playing and not
 * paused. The bounds are ten lane widths either side of zero, read once from the player
 * controller. On passing a bound the object turns 180 degrees about Y, then keeps walking forward
 * in its own frame.
 */
using UnityEngine;

public class TunnelObj : MonoBehaviour
{
    public bool positiveDir;

    bool itemActive;
    float speed = 1f;

    float xMin, xMax;

    // Update is called once per frame
    void Update()
    {
        if(itemActive && !GameAttribute.gameAttribute.pause && GameAttribute.gameAttribute.isPlaying)
        {
            // A zero xMin marks the bounds as unset, so they are filled in on the first active
            // frame that has a player; for example, a lane size of 2 gives -20 and 20.
            if (GameController.instace != null && GameController.instace.GetPlayerController() != null && xMin == 0)
            {
                xMin = -GameController.instace.GetPlayerController().GetSizeLaneX() * 10;
                xMax = GameController.instace.GetPlayerController().GetSizeLaneX() * 10;
            }
            Move();
        }
    }

    void Move()
    {
        // On the frame it turns the object does not move; flipping positiveDir stops the turn
        // repeating while it is still past the bound.
        if (transform.position.x < xMin && !positiveDir)
        {
            transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 180, transform.rotation.eulerAngles.z);
            positiveDir = true;
        }
        else if (transform.position.x > xMax && positiveDir)
        {
            transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 180, transform.rotation.eulerAngles.z);
            positiveDir = false;
        }
        else
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
        }
    }

    public void Enable()
    {
        itemActive = true;
        // Enabling raises the speed from its initial 1 to 2 units per second.
        speed = 2f;
    }

    public void Disable()
    {
        itemActive = false;
    }
}
