/*
 * At start, if GameManager.isJokowiShowed is set and items is not empty, spawns one random prefab
 * from items as a child at this object's origin.
 */
using UnityEngine;

public class BaligoSpawner : MonoBehaviour
{
    public GameObject[] items;

	void Start ()
	{
	    if (GameManager.isJokowiShowed && items.Length > 0)
	    {
            GameObject tempGoItem = Instantiate(items[Random.Range(0, items.Length)]) as GameObject;
	    	tempGoItem.transform.parent = transform;
	    	tempGoItem.transform.localPosition = Vector3.zero;
	    	tempGoItem.transform.localRotation = Quaternion.identity;
	    }
	}
	
	void Update ()
	{
	}
}
