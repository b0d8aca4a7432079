/*
 * Spawns the active theme's back-scene prefab once at start, as a child at this object's origin
 * with no local rotation.
 */
using UnityEngine;

public class BackSceneGenerator : MonoBehaviour
{
	void Start ()
	{
	    GameObject tempGoScene = Instantiate(ThemeManager.instance.activeTheme.backScenePrefab) as GameObject;
        tempGoScene.transform.parent = transform;
        tempGoScene.transform.localPosition = Vector3.zero;
        tempGoScene.transform.localRotation = Quaternion.identity;
	}
	
	void Update ()
	{
	}
}
