/*
 * Marks a spot in a lane where an obstacle may be spawned and describes the traits the prefab must
 * have. Initialize rolls spawnChance, asks ObstacleManager for a matching prefab in the given
 * lane, instantiates it as a child, may shift this placeholder along its forward axis, adds a
 * BoxCollider sized from the prefab and sets the hazard tag. replaced is true from Awake, and
 * Initialize sets it false when nothing is placed. A moving template then slides along its forward
 * axis each frame as the avatar comes within range.
 */
using UnityEngine;

public class ObstacleTemplate : MonoBehaviour {
    public bool isJumpable = true;
    public bool isSlideable = false;
    /// <summary>
    /// Percent out of 100; Random.Range(0,100) yields 0 to 99, so 100 always spawns and 0 never
    /// does.
    /// </summary>
    public int spawnChance = 100;
    /// <summary>
    /// Half-width in units of the random forward shift applied when a prefab spawns; e.g. 3 shifts
    /// by up to 3 either way.
    /// </summary>
    public float randomSpawnRange = 0;
    public bool isMoving = false;
    
    public bool isFullBodyHazard = false;
    public bool isFrontHazard = false;
    Vector3 movementStartPos;

    /// <summary>
    /// Avatar distance along the forward axis under which a moving template reacts.
    /// </summary>
    float movementMaxDistance = 120f;

	public bool replaced = true;

    void Awake () {
		replaced = true;
    }

	// Use this for initialization
	void Start()
    {
        gameObject.layer = GameManager.LYR_OBSTACLE;
        // The placeholder's place in its lane, for a moving template that Initialize did not
        // record (no roll, no prefab, or not initialized).
        movementStartPos = transform.position;
    }

    public void Initialize(int pos) {
		
        if (Random.Range(0, 100) < spawnChance)
        {
            GameObject newObstacle = ObstacleManager.instance.GetRandomObstacle(this, pos);
            Obstacle obst = null;
            if (newObstacle != null)
            {
				newObstacle = (GameObject) GameObject.Instantiate(newObstacle);
                newObstacle.transform.parent = transform;
                newObstacle.transform.localPosition = Vector3.zero;
                newObstacle.transform.localRotation = Quaternion.identity;
                if (randomSpawnRange > 0)
				{
					// Shifted after parenting, so the spawned prefab moves with this placeholder.
					transform.position += transform.forward * Random.Range(-randomSpawnRange,randomSpawnRange);
				}

                obst = newObstacle.GetComponent<Obstacle>();

                // From here randomSpawnRange is a whole number no less than 0; e.g. 2.7 becomes 2,
                // which the gizmo then uses.
                if (randomSpawnRange < 0) randomSpawnRange = 0;
                randomSpawnRange = (int) randomSpawnRange;

                BoxCollider bcl = gameObject.AddComponent<BoxCollider>();
                // Fallback size when the prefab has no Obstacle: 1.5 high if jumpable, else 2;
                // slideable raises the bottom by 0.8, e.g. jumpable and slideable gives centre
                // 1.15, height 0.7, spanning 0.8 to 1.5.
                float y = (isJumpable ? 0.75f : 1)+(isSlideable?0.4f:0);
                float height = (isJumpable ? 1.5f : 2) - (isSlideable ? 0.8f : 0);
                float length = 1;
                if(obst != null) {
                    // Same sizing rule as Obstacle's gizmo, so collider and prefab bounds match.
                    y = obst.obstacleHeight/2f + (isSlideable?0.4f:0);
                    height = obst.obstacleHeight - (isSlideable?0.8f:0);
                    length = obst.obstacleLength;
                }
                // Centre moved back by (length-1)/2 so the front face stays half a unit ahead of
                // the origin; e.g. length 3 gives z -1.
                bcl.center = new Vector3(0, y, - (length-1) / 2f);
                bcl.size = new Vector3(1, height, length);

                // Full-body takes precedence over front here when both flags are set.
                if (isFullBodyHazard)
                {
                    SetFullbodyHazard();
                }
                else if (isFrontHazard)
                {
                    SetFrontHazard();
                }
                else
                {
                    SetNoHazard();
                }

                if (isMoving)
                {
                    // Recorded after any random shift, as the point the movement is measured from.
                    movementStartPos = transform.position;
                }
				replaced = true;
            }
            else {
                // Logs the flag index that had no prefab, e.g. 17 for a jumpable front hazard.
                Debug.LogWarning("Cannot find obstacle instance: " + ObstacleManager.instance.GetTemplateType(this));
				replaced = false;
            }
        }
        else
        {
			replaced = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
	    if(isMoving) {
            Vector3 trans = GameManager.avatar.transform.position - transform.position;
            // Keeps only the part of the avatar offset along this template's forward axis.
            trans = Vector3.Project(trans, transform.forward);

            float distance = trans.magnitude;
            // Zero distance is skipped, leaving the template where it is.
            if(distance < movementMaxDistance && distance != 0) {
                float angle = Vector3.Angle(transform.forward, trans);
                // Avatar ahead (angle under 90) places the template behind its start by half the
                // current gap, avatar behind places it ahead; e.g. start 0, avatar 20 ahead moves
                // it to -10 on the first frame.
                transform.position = movementStartPos + (angle<90?-1:1) * transform.forward*distance/2f;
            }
        }
	}

	/// <summary>
	/// Each Set method leaves at most one hazard flag true and sets the matching tag.
	/// </summary>
	public void SetNoHazard()
	{
		isFullBodyHazard = false;
		isFrontHazard = false;
		gameObject.tag = GameManager.TAG_HAZARD_NO;
	}

	public void SetFrontHazard()
	{
		isFullBodyHazard = false;
		isFrontHazard = true;
		gameObject.tag = GameManager.TAG_HAZARD_FRONT;
	}

	public void SetFullbodyHazard()
	{
		isFullBodyHazard = true;
		isFrontHazard = false;
		gameObject.tag = GameManager.TAG_HAZARD_FULLBODY;
	}

	/// <summary>
	/// Deactivates rather than destroys, so the object and its spawned child stay in the scene.
	/// </summary>
	public void DestroyObstacle() {
		gameObject.SetActive(false);
	}

	void OnDrawGizmos() {
		if(GameConfig.showGizmos) {
			Color color = (isFullBodyHazard ? Color.red : Color.green);
			// Faded while replaced is true, which includes before Initialize runs, since Awake
			// sets it.
			if(replaced) color.a = 0.1f;
			Gizmos.color = color;
			
			Vector3 pos = transform.position + Vector3.up*(isJumpable?0.5f:1);
			Gizmos.DrawWireCube(pos, new Vector3(1, isJumpable? 1 : 2, 1));
			if(isSlideable)
				pos.y += 0.4f;
			Gizmos.DrawCube(pos, new Vector3(1,(isJumpable?1:2)-(isSlideable?0.8f:0), 1));
			
			if(isFrontHazard) {
				color = Color.red;
				if(replaced) color.a = 0.1f;
				Gizmos.color = color;
				Gizmos.DrawCube(pos + transform.forward*0.475f, new Vector3(1,(isJumpable?1:2)-(isSlideable?0.8f:0), 0.05f));
			}

			// Shows the random shift band in front of and behind the placeholder while no prefab
			// has replaced it.
			if(!replaced && randomSpawnRange > 0) {
				int rs = (int) randomSpawnRange;
				color = Color.white;
				color.a = 0.2f;
				Gizmos.color = color;
				
				Gizmos.DrawCube(pos + transform.forward*(rs/2f+0.5f), new Vector3(1,(isJumpable?1:2)-(isSlideable?0.8f:0), rs));
				Gizmos.DrawCube(pos - transform.forward*(rs/2f+0.5f), new Vector3(1,(isJumpable?1:2)-(isSlideable?0.8f:0), rs));
			}

			if(isMoving) {
				Gizmos.color = Color.green;
				
				Vector3 startDir = transform.position + Vector3.up*(isJumpable?1.3f:2.3f) + transform.forward*0.3f;
				Gizmos.DrawLine(startDir, startDir-transform.forward*0.6f);
				Gizmos.DrawLine(startDir, startDir-transform.forward*0.2f + transform.right*0.1f);
				Gizmos.DrawLine(startDir, startDir-transform.forward*0.2f - transform.right*0.1f);
			}
		}

	}
}
