/*
 * Sets isCollision once the assigned player reaches or passes this object's z position; nothing
 * here clears it. The most recently started instance is stored in instance.
 */
using UnityEngine;

public class ColliderSpawnCheck : MonoBehaviour {

    public bool isCollision;
    public GameObject headParent;
    public string nameColliderHit;
    public bool checkByName;
    public bool checkByTag;
    public float nextPos;
    private GameObject player;
    public static ColliderSpawnCheck instance;

    void Start () { 
        instance = this;
	}

    public void SetPlayer(GameObject pl)
    {
        player = pl;
    }

    public void Update()
    {
        if(player != null)
        {
            if (player.transform.position.z >= this.transform.position.z)
            {
                isCollision = true;
            }
        }
    }
}
