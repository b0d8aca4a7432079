/*
 * Sorts obstacle prefabs into lookup tables by lane and by a bit flag of their traits, and hands
 * out a random prefab matching a template. FilterObstacle builds, for each of the left, middle and
 * right lanes, 64 arrays indexed by that flag. GetRandomObstacle computes the same flag from an
 * ObstacleTemplate and picks from the matching lane's array. The tables are null until
 * FilterObstacle first runs, and afterwards reflect the theme and GameManager.isJokowiShowed as
 * they were at the last call.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleManager : MonoBehaviour {

	/// <summary>
	/// Bits combine into an index below 64; exactly one of the three hazard bits is set, so e.g. a
	/// jumpable front hazard is 1|16 = 17.
	/// </summary>
	const int FLAG_JUMPABLE = 1;
	const int FLAG_SLIDEABLE = 2;
	const int FLAG_MOVING = 4;
	const int FLAG_HAZARD_NO = 8;
	const int FLAG_HAZARD_FRONT = 16;
	const int FLAG_HAZARD_FULLBODY = 32;

	private static ObstacleManager _instance;
	/// <summary>
	/// Logs an error but still returns null when no instance has run Awake.
	/// </summary>
	public static ObstacleManager instance {
        get {
            if (_instance == null) {
                Debug.LogError("Calling ObstacleManger when not instantiated");
            }
            return _instance;
        }
    }
    void Awake() {
		_instance = this;
	}

	public GameObject[][] filteredObstaclesL;
    public GameObject[][] filteredObstaclesM;
    public GameObject[][] filteredObstaclesR;
    public void FilterObstacle() {
        GameObject[] obstacles = ThemeManager.instance.activeTheme.obstacles;
        FilterObstacle(obstacles);
	}

	public void FilterObstacle(GameObject[] obstacles) {
	    // Rebuilt from scratch on every call, replacing any previous tables.
	    filteredObstaclesL = new GameObject[64][];
        filteredObstaclesM = new GameObject[64][];
        filteredObstaclesR = new GameObject[64][];

		List<GameObject>[] filteredObstacleListL = new List<GameObject>[64];
        List<GameObject>[] filteredObstacleListM = new List<GameObject>[64];
        List<GameObject>[] filteredObstacleListR = new List<GameObject>[64];

        for (int i = 0; i < 64; i++) {
            filteredObstacleListL[i] = new List<GameObject>();
            filteredObstacleListM[i] = new List<GameObject>();
            filteredObstacleListR[i] = new List<GameObject>();
		}

        int n = obstacles.Length;
		for(int i=0;i<n;i++) {
            Obstacle obst = obstacles[i].GetComponent<Obstacle>();
			if(obst) {
                // Prefabs marked onlyAfterJokowiShowed are left out while
                // GameManager.isJokowiShowed is false.
                if(!obst.onlyAfterJokowiShowed || GameManager.isJokowiShowed) {
                    int flag = 0;
                    if(obst.isJumpable) flag |= FLAG_JUMPABLE;
                    if(obst.isSlideable) flag |= FLAG_SLIDEABLE;
                    if(obst.isMoving) flag |= FLAG_MOVING;
                    // Front hazard takes precedence over full-body when both are set, as in
                    // GetTemplateType.
                    if(obst.isFrontHazard) flag |= FLAG_HAZARD_FRONT;
                    else if(obst.isFullBodyHazard) flag |= FLAG_HAZARD_FULLBODY;
                    else flag |= FLAG_HAZARD_NO;

                    // A prefab allowed in several lanes is added to each of those lanes' tables.
                    if(obst.isLeftLane) {
                        filteredObstacleListL[flag].Add(obst.gameObject);
                    }
                    if(obst.isMiddleLane) {
                        filteredObstacleListM[flag].Add(obst.gameObject);
                    }
                    if(obst.isRightLane) {
                        filteredObstacleListR[flag].Add(obst.gameObject);
                    }
				}
			}
		}

		for(int i=0;i<64;i++) {
            filteredObstaclesL[i] = filteredObstacleListL[i].ToArray();
            filteredObstaclesM[i] = filteredObstacleListM[i].ToArray();
            filteredObstaclesR[i] = filteredObstacleListR[i].ToArray();
		}
	}

	// Use this for initialization
	void Start () {
            
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Same bit layout as FilterObstacle, so the result indexes its tables; e.g. slideable, not
    /// jumpable, no hazard gives 2|8 = 10.
    /// </summary>
    public int GetTemplateType(ObstacleTemplate template) {
        int flag = 0;
        if(template.isJumpable) flag |= FLAG_JUMPABLE;
        if(template.isSlideable) flag |= FLAG_SLIDEABLE;
        if(template.isMoving) flag |= FLAG_MOVING;
        if(template.isFrontHazard) flag |= FLAG_HAZARD_FRONT;
        else if(template.isFullBodyHazard) flag |= FLAG_HAZARD_FULLBODY;
        else flag |= FLAG_HAZARD_NO;

        return flag;
    }

    public GameObject GetRandomObstacle(ObstacleTemplate template, int lanePos) {
        int flag = GetTemplateType(template);

        // lanePos -1 selects left, 0 middle, and any other value right.
        GameObject[][] obsts = lanePos == -1 ? filteredObstaclesL : (lanePos == 0 ? filteredObstaclesM : filteredObstaclesR);

        // Match is exact on the whole flag, not a subset; returns null when no prefab in that lane
        // has exactly this flag.
        if(obsts[flag].Length > 0)
            return obsts[flag][Random.Range(0,obsts[flag].Length)];
        else
            return null;
    }
}
