/*
 * Per-theme collection of prefabs, audio and settings set in the inspector: obstacles, special
 * lanes and obstacles, road, pits, environment pieces with flipped variants, ground cover, road
 * details, NPCs and side-walk ornaments. ThemeManager holds an array of these, and ObstacleManager
 * reads obstacles from the active one.
 */
using UnityEngine;

public class ThemeSet : MonoBehaviour {
	public LaneGenerator.LaneSet[] specialLanes;
	public GameObject[] specialObstacles;
	public AudioClip specialAmbient;

    public GameObject[] obstacles;
	public GameObject collectible;
    public GameObject road;
    public GameObject[] pits;
	public GameObject laneCurve;
	public GameObject baseEnvironment;

    /// <summary>
    /// Serializable so each ornament group's settings are edited inline in the inspector within
    /// sideWalkOrnaments.
    /// </summary>
    [System.Serializable]
    public class OrnamentSet {
        public GameObject[] prefabs;
        public int spawnNum = 5;
        public bool facePlayer = false;
        public bool customRotation = false;
        public float customRotationValue = 0;
        public bool randomRotation = true;
        public bool onlyAfterJokowiShowed = false;
    }
    public OrnamentSet[] sideWalkOrnaments;

	public GameObject[] environtmentStarts;
	public GameObject[] environtmentEnds;
	public GameObject[] environtmentParts;

    public GameObject[] environtmentStartsFlipped;
    public GameObject[] environtmentEndsFlipped;
    public GameObject[] environtmentPartsFlipped;
    
	public GameObject backScenePrefab;
	
	public GameObject[] roadDetails;
	public int roadDetailChance = 30;
	public int maxRoadDetail = 2;
	
	public GameObject[] groundCoverStarts;
	public GameObject[] groundCoverEnds;
	public GameObject[] groundCoverParts;
	public bool enablePit = true;
	public bool isFlood = false;

	public GameObject[] npc;
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
