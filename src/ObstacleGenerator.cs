using UnityEngine;

/// <summary>
/// Holds no state or behaviour. Spawning is done by ObstacleTemplate and ObstacleManager.
/// </summary>
public class ObstacleGenerator : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
