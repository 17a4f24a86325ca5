/*
 * Manages one reusable building piece and, for Cross buildings, the traffic crossing it. Awake
 * records each child Item's local pose; Enable picks a random crossing stop and activates the
 * items, and Disable deactivates them and restores those poses. Other code reports per-side
 * progress through the stop-done and crashed setters, and each side keeps only the item nearest
 * its stop border.
 */
using UnityEngine;

public class Building : MonoBehaviour {

    public enum TypeBuilding {Standard, Cross};
    public TypeBuilding typeBuilding;

    /// <summary>
    /// Parallel arrays filled in Awake: entry i of itemsStartPos and itemsStartRot is the local
    /// pose of items[i].
    /// </summary>
    private Item[] items;
    private Vector3[] itemsStartPos;
    private Quaternion[] itemsStartRot;

    [HideInInspector]
    public bool buildingActive;
    [HideInInspector]
    public int buildIndex;

    /// <summary>
    /// Found only for Cross buildings and null otherwise, which is why the cross getters check the
    /// type first.
    /// </summary>
    private Transform crossMin;
    private Transform crossMax;

    private GameController.CrossStop stop;
    private bool stopRightDone;
    private bool stopLeftDone;
    private bool crashed;
    private Item rightItemToStop;
    private Item leftItemToStop;

    void Awake()
    {
        items = this.transform.GetComponentsInChildren<Item>();
        itemsStartPos = new Vector3[items.Length];
        itemsStartRot = new Quaternion[items.Length];
        for(int i = 0; i < items.Length; i++)
        {
            itemsStartPos[i] = items[i].transform.localPosition;
            itemsStartRot[i] = items[i].transform.localRotation;
        }
        if (typeBuilding == TypeBuilding.Cross)
        {
            crossMin = this.transform.Find("Min");
            crossMax = this.transform.Find("Max");
        }
    }

    public void Reset()
    {
        buildingActive = false;
        // Only clears the flag and detaches from the parent; the game object keeps its active
        // state.
        this.transform.parent = null;
    }

    public void Enable()
    {
        this.gameObject.SetActive(true);
        buildingActive = true;
        if(typeBuilding == TypeBuilding.Cross)
        {
            // Choosing the stop also clears both done flags and both nearest items left from the
            // previous use.
            ChooseStop();
            EnableItems();
        }
    }

    public void Disable()
    {
        this.gameObject.SetActive(false);
        buildingActive = false;
        if(typeBuilding == TypeBuilding.Cross)
        {
            DisableItems();
        }
    }

    void EnableItems()
    {
        for(int i = 0; i < items.Length; i++)
        {
            items[i].Enable();
        }
        crashed = false;
    }

    void DisableItems()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].Disable();
            // Restoring the recorded pose makes every later Enable start from the layout captured
            // in Awake.
            items[i].transform.localPosition = itemsStartPos[i];
            items[i].transform.localRotation = itemsStartRot[i];
        }
    }

    public Item[] GetItems()
    {
        return items;
    }

    public Vector3 GetCrossMax()
    {
        // Compares z so the result doesn't depend on which marker is named Max; e.g. Min at z 20
        // and Max at z 5 returns Min's position.
        if (typeBuilding == TypeBuilding.Cross)
            return crossMax.transform.position.z > crossMin.transform.position.z ? crossMax.transform.position : crossMin.transform.position;
        else
            return Vector3.zero;
    }

    public Vector3 GetCrossMin()
    {
        if (typeBuilding == TypeBuilding.Cross)
            return crossMax.transform.position.z < crossMin.transform.position.z ? crossMax.transform.position : crossMin.transform.position;
        else
            return Vector3.zero;
    }

    public void ChooseStop()
    {
        // The int overload of Random.Range excludes the upper bound, so any entry of crossStops
        // can be picked.
        stop = GameController.instace.crossStops[Random.Range(0, GameController.instace.crossStops.Length)];
        stopRightDone = false;
        stopLeftDone = false;
        rightItemToStop = null;
        leftItemToStop = null;
    }

    public GameController.CrossStop GetStop()
    {
        return stop;
    }

    public void SetStopRightDone(bool done)
    {
        stopRightDone = done;
    }

    public bool GetStopRightDone()
    {
        return stopRightDone;
    }

    public void SetStopLeftDone(bool done)
    {
        stopLeftDone = done;
    }

    public bool GetStopLeftDone()
    {
        return stopLeftDone;
    }

    public void SetCrashed(bool c)
    {
        crashed = c;
    }

    public bool GetCrashed()
    {
        return crashed;
    }

    public void SetRightItemToStop(Item it)
    {
        // Keeps the item closer to the stop, and the current one on a tie; an item at or past its
        // border scores 1000 and loses to any approaching item.
        if(rightItemToStop == null || GetItemToStopDist(rightItemToStop) > GetItemToStopDist(it))
        {
            rightItemToStop = it;
        }
    }
    public Item GetRightItemToStop()
    {
        return rightItemToStop;
    }

    public void SetLeftItemToStop(Item it)
    {
        if (leftItemToStop == null || GetItemToStopDist(leftItemToStop) > GetItemToStopDist(it))
        {
            leftItemToStop = it;
        }
    }

    public Item GetLeftItemToStop()
    {
        return leftItemToStop;
    }

    /// <summary>
    /// Returns the x distance from the item's front to its side's stop border, or 1000 when it
    /// faces neither way or is at or past the border. E.g. border at x 10 and a right-facing front
    /// at x 7 gives 3; a front at x 12 gives 1000.
    /// </summary>
    float GetItemToStopDist(Item it)
    {
        int stop = -1;
        if (it.LookRight(this.transform.forward, Vector3.right))
        {
            // stop[0] picks the border for right-facing items and stop[1] for left-facing; if
            // neither matches, stop stays -1 but the border array is never read.
            stop = this.GetStop().stop[0];
        }else if(it.LookLeft(this.transform.forward, Vector3.right))
        {
            stop = this.GetStop().stop[1];
        }
        float[] crossBorders = GameController.instace.GetCrossBorders();
        float dist = 1000.0f;
        if (it.LookRight(this.transform.forward, Vector3.right))
        {
            if (crossBorders[stop] - it.GetCrossItemFront().x > 0.0f)
            {
                if(crossBorders[stop] - it.GetCrossItemFront().x < dist)
                {
                    dist = crossBorders[stop] - it.GetCrossItemFront().x;
                }
            }
        }
        if (it.LookLeft(this.transform.forward, Vector3.right))
        {
            if (it.GetCrossItemFront().x - crossBorders[stop] > 0.0f)
            {
                if (it.GetCrossItemFront().x - crossBorders[stop] < dist)
                {
                    dist = it.GetCrossItemFront().x - crossBorders[stop];
                }
            }
        }
        return dist;
    }

}
