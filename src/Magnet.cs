/*
 * When a coin item enters this trigger, starts that coin's absorb coroutine, passing this object
 * as the target.
 */
using UnityEngine;

public class Magnet : MonoBehaviour {
	
	void OnTriggerEnter(Collider col)
	{	
		if (col.tag == "Item" && col.GetComponent<Item> ().typeItem == Item.TypeItem.Coin)
		{
			col.GetComponent<Item> ().StartCoroutine (col.GetComponent<Item> ().UseAbsorb(this.gameObject));
		}
	}
}
