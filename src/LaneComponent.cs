/*
 * One segment of track, one lane wide, that a generator places in rows and links to neighbors on
 * every side. It works out where the next segment starts (straight, double length when long, or a
 * quarter turn when curved), keeps its obstacles snapped and sorted by distance, and on Start
 * swaps placeholder road pieces for the active theme's road, adding a random pit prefab for pits.
 * A long lane can be split into two standard lanes before it is linked. Disposal spreads through
 * the links and notifies the attached environments.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CollectibleComponent))]
public class LaneComponent : MonoBehaviour {
    public const string NAME_CONTAINER_OBSTACLES = "Obstacles";
    public const string NAME_CONTAINER_COLLECTIBLES = "Collectibles";
    public const string NAME_CONTAINER_VISUAL = "Visuals";

    public bool isPassable = true;
    public bool isRightLane = true; //for special single lane
    public bool isLeftLane = true; //for special single lane
    public bool isMidLane = true; //for special single lane
    public bool isLongLane;
    public bool isPit;
    public bool isSingleLane;
    public bool isCurveLane;
    public bool isCurveRight = true;
    public LaneComponent neighborFront;
    public LaneComponent neighborBack;
    public LaneComponent neighborLeft;
    public LaneComponent neighborRight;
    public LaneComponent neighborFrontLeft;
    public LaneComponent neighborFrontRight;
    public GameObject visualPart1;
    public GameObject visualPart2;
    public GameObject pit;
    public EnvironmentComponent environmentLink;
    public EnvironmentComponent environmentExtLink;
    public ObstacleTemplate[] obstacles;
    public CollectibleComponent collectibleComponent;
    public GameObject collectiblesContainer;
    public Transform customTargetDestination;
    /// <summary>
    /// Guards both disposal methods so each lane is torn down once, which also ends
    /// MarkAsDisposed's recursion between linked lanes.
    /// </summary>
    private bool isMarkAsDisposed;

    /// <summary>
    /// Set in Start for curve lanes: the point the turn bends around.
    /// </summary>
    public Vector3 curvePivot;


    public LaneComponent middleLaneReference;

    #region target reference
    private Transform _targetReference;
    /// <summary>
    /// A customTargetDestination wins; otherwise a child is created on first access and never
    /// recomputed, so later changes to isLongLane or isCurveLane do not move it.
    /// </summary>
    public Transform targetTransform {
        get {
            if (customTargetDestination != null) {
                return customTargetDestination;
            }
            if (_targetReference == null) {
                _targetReference = new GameObject("Target Reference").transform;
                _targetReference.parent = transform;
                if (isCurveLane) {
                    if (isCurveRight) {
                        // Right turn: one curve length forward and one to the right, facing right;
                        // the lane origin and this point both lie LANE_CURVE_LENGTH from
                        // curvePivot, so the turn is a quarter circle of that radius.
                        _targetReference.position = transform.position + transform.forward * GameConfig.LANE_CURVE_LENGTH + transform.right * GameConfig.LANE_CURVE_LENGTH;
                        _targetReference.rotation = Quaternion.LookRotation(transform.right);
                    } else {
                        _targetReference.position = transform.position + transform.forward * GameConfig.LANE_CURVE_LENGTH - transform.right * GameConfig.LANE_CURVE_LENGTH;
                        _targetReference.rotation = Quaternion.LookRotation(-transform.right);
                    }
                } else {
                    // Straight lane: LANE_LENGTH forward, twice that for a long lane, keeping the
                    // lane's rotation.
                    _targetReference.position = transform.position + transform.forward * GameConfig.LANE_LENGTH * (isLongLane ? 2 : 1);
                    _targetReference.rotation = transform.rotation;
                }
            }
            return _targetReference;
        }
    }

    public Vector3 targetDestination {
        get {
            return targetTransform.position;
        }
    }

    public Vector3 targetForward {
        get {
            return targetTransform.forward;
        }
    }
    #endregion


    // Use this for initialization
    void Awake () {
        // Reset on every new instance, including clones made by SplitLane.
        isMarkAsDisposed = false;

        //make sure the collectible container is there
        if (collectiblesContainer == null) {
            Transform container = transform.FindChild(NAME_CONTAINER_COLLECTIBLES);
            if (container != null) {
                collectiblesContainer = container.gameObject;
            }
        }
        if (collectiblesContainer == null) {
            collectiblesContainer = new GameObject(NAME_CONTAINER_COLLECTIBLES);
            collectiblesContainer.transform.parent = transform;
            collectiblesContainer.transform.localPosition = Vector3.zero;
            collectiblesContainer.transform.localRotation = Quaternion.identity;
        }

        // Sorts obstacles and fetches the CollectibleComponent that Initialize(int) uses later.
        Initialize();
	}

    void Start() {
        // SplitLane, called by the generator right after Instantiate, runs before this, so the
        // placeholders still exist and the active flags it set are copied onto the theme road
        // pieces.
        Transform visual = transform.FindChild(NAME_CONTAINER_VISUAL);

        GameObject themeRoad = ThemeManager.instance.activeTheme.road;
        Transform part1 = visual.FindChild("part1");
        // part2 is expected whenever part1 exists; each is replaced by a theme road copy at the
        // same local spot and visibility, then the placeholder is destroyed.
        if (part1 != null) {
            visualPart1 = (GameObject)GameObject.Instantiate(themeRoad);
            visualPart1.transform.parent = part1.parent;
            visualPart1.transform.localPosition = part1.localPosition;
            visualPart1.transform.localRotation = Quaternion.identity;
            visualPart1.name = "part1";
            visualPart1.gameObject.SetActive(part1.gameObject.activeInHierarchy);

            Transform part2 = visual.FindChild("part2");
            visualPart2 = (GameObject)GameObject.Instantiate(themeRoad);
            visualPart2.transform.parent = part2.parent;
            visualPart2.transform.localPosition = part2.localPosition;
            visualPart2.transform.localRotation = Quaternion.identity;
            visualPart2.name = "part2";
            visualPart2.gameObject.SetActive(part2.gameObject.activeInHierarchy);

            Destroy(part1.gameObject);
            Destroy(part2.gameObject);
        }

        if (isPit) {
            // Shrinks the collider to a thin strip at the lane start.
            IsPit = true;

            GameObject[] prefabs = ThemeManager.instance.activeTheme.pits;
            // Random.Range with ints excludes the upper bound, so every pit index can be picked.
            pit = (GameObject)GameObject.Instantiate(
                prefabs[Random.Range(0, prefabs.Length)],
                transform.position,
                transform.rotation);
            pit.transform.parent = transform;

            if (visualPart1) {
                visualPart1.SetActive(false);
            }
            // The far road piece goes too: on a long lane it covers the pit's far half, and on the
            // far half of a split lane it is the lane's only road.
            if (visualPart2) {
                visualPart2.SetActive(false);
            }
        }

        if (isCurveLane) {
            // Pivot sits LANE_CURVE_LENGTH to the turning side of the lane origin.
            curvePivot = transform.position + transform.right * GameConfig.LANE_CURVE_LENGTH * (isCurveRight? 1 : -1);
        }
    }

    /// <summary>
    /// lanePos is the slot in the row, -1, 0 or 1 from the generator, handed to every obstacle;
    /// Awake must have filled obstacles and collectibleComponent first.
    /// </summary>
    public void Initialize(int lanePos) {
        for (int i = 0; i < obstacles.Length; i++) {
            obstacles[i].Initialize(lanePos);
        }
        collectibleComponent.Initialize();
    }

	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// The getter reads isPit; the setter only reshapes the BoxCollider, if any, and leaves isPit
    /// unchanged. true gives a 0.1-deep strip at the lane start; false gives a collider LANE_LENGTH
    /// deep centred at a fixed z of 15.
    /// </summary>
    public bool IsPit {
        get {
            return isPit;
        }
        set {
            if (value) {
                BoxCollider col = GetComponent<BoxCollider>();
                if (col != null) {
                    col.size = new Vector3(1f, 0.1f, 0.1f);
                    col.center = new Vector3(0f, -0.05f, 0.05f);
                }
            } else {
                BoxCollider col = GetComponent<BoxCollider>();
                if (col != null) {
                    col.size = new Vector3(1f, 0.1f, GameConfig.LANE_LENGTH);
                    col.center = new Vector3(0f, -0.05f, 15f);
                }
            }
        }
    }

    /// <summary>
    /// Cached on first call. A lane with no side neighbors is its own middle; one missing only its
    /// right neighbor returns its left, one missing only its left returns its right, and one with
    /// both returns itself.
    /// </summary>
    public LaneComponent GetMiddleLane() {
        if (middleLaneReference == null) {
            if (neighborRight == null && neighborLeft == null) { //single lane
                middleLaneReference = this;
            } else {
                middleLaneReference = this;
                if (middleLaneReference.neighborRight == null) {
                    //right lane
                    middleLaneReference = middleLaneReference.neighborLeft;
                } else if (middleLaneReference.neighborLeft == null) {
                    //left lane
                    middleLaneReference = middleLaneReference.neighborRight;
                }
            }
        }

        return middleLaneReference;
    }

    public void Initialize() {
        SortObstacle();
        collectibleComponent = GetComponent<CollectibleComponent>();
        if (collectibleComponent == null) {
            collectibleComponent = gameObject.AddComponent<CollectibleComponent>();
        }
    }

    private void SortObstacle() {
        // Without an Obstacles child it logs and returns, leaving obstacles as it was.
        Transform o = transform.FindChild(NAME_CONTAINER_OBSTACLES);
        if (o == null) {
            Debug.LogError("Cannot find obstacles");
            return;
        }
        obstacles = o.GetComponentsInChildren<ObstacleTemplate>();
        List<float> distances = new List<float>();
        List<ObstacleTemplate> sortedObstacles = new List<ObstacleTemplate>();
        //put obstacles in arrays compartements
        for (int i = 0; i < obstacles.Length; i++) {
            // Clamps local z to 3.5 units inside each end, snaps it to the middle of its unit and
            // zeroes x and y; e.g. 1.2 becomes 3.5 and 12.9 becomes 12.5.
            float pos = obstacles[i].transform.localPosition.z;
            if (pos < 3.5f) {
                pos = 3.5f;
            }
            if (pos > ((isLongLane ? 2 : 1) * GameConfig.LANE_LENGTH - 3.5f)) {
                pos = ((isLongLane ? 2 : 1) * GameConfig.LANE_LENGTH - 3.5f);
            }
            pos = (int)pos + .5f;
            obstacles[i].transform.localPosition = new Vector3(0, 0, pos);


            int count = sortedObstacles.Count;
            bool inserted = false;
            int ii = 0;
            // Insertion sort by distance from the lane origin, nearest first; an obstacle goes
            // before the first strictly farther one, so equal distances keep their found order.
            float d = (obstacles[i].transform.position - transform.position).magnitude;
            while (!inserted && ii < count) {
                if (d < distances[ii]) {
                    sortedObstacles.Insert(ii, obstacles[i]);
                    distances.Insert(ii, d);
                    inserted = true;
                } else {
                    ii++;
                }
            }

            if (!inserted) {
                sortedObstacles.Add(obstacles[i]);
                distances.Add(d);
            }
        }

        obstacles = sortedObstacles.ToArray();
    }

    public LaneComponent SplitLane() {
        // Only long lanes split; any other lane returns null.
        if (isLongLane) {
            // Splitting needs an unlinked lane; with any link set it logs and returns null.
            if (neighborBack != null ||
                neighborFront != null ||
                neighborFrontLeft != null ||
                neighborFrontRight != null ||
                neighborLeft != null ||
                neighborRight != null) {
                Debug.LogError("Calling split lane when neighbor have been set. Feature not available yet");
                return null;
            }

            //instantiate the same lane
            LaneComponent newLane = ((GameObject)GameObject.Instantiate(gameObject)).GetComponent<LaneComponent>();
            newLane.transform.parent = transform.parent;
            newLane.name = this.name + "_ext";
            // The far half starts one LANE_LENGTH ahead along this lane's forward axis.
            newLane.transform.position = transform.position + transform.forward * GameConfig.LANE_LENGTH;
            newLane.transform.rotation = transform.rotation;

            //rebuild the sorting array 
            SortObstacle();

            isLongLane = newLane.isLongLane = false;

            List<ObstacleTemplate> newObstacles = new List<ObstacleTemplate>();
            List<ObstacleTemplate> oldObstacles = new List<ObstacleTemplate>();

            Transform obstacleContainer = newLane.transform.FindChild(NAME_CONTAINER_OBSTACLES);
            // The clone's copied obstacles are dropped and an empty container takes their place.
            GameObject.Destroy(obstacleContainer.gameObject);
            obstacleContainer = new GameObject(NAME_CONTAINER_OBSTACLES).transform;
            obstacleContainer.parent = newLane.transform;
            obstacleContainer.localPosition = Vector3.zero;
            obstacleContainer.localRotation = Quaternion.identity;

            int c = obstacles.Length;
            for (int i = 0; i < c; i++) {
                // Obstacles at or beyond LANE_LENGTH move into the clone's container, keeping
                // their world position, and are listed in oldObstacles for the clone; the rest
                // stay here. The input was sorted, so both arrays stay nearest first.
                if (obstacles[i].transform.localPosition.z >= GameConfig.LANE_LENGTH) {
                    obstacles[i].transform.parent = obstacleContainer;
                    oldObstacles.Add(obstacles[i]);
                } else {
                    newObstacles.Add(obstacles[i]);
                }
            }
            obstacles = newObstacles.ToArray();
            newLane.obstacles = oldObstacles.ToArray();

            //remove the second visual part
            Transform visualContainer = transform.FindChild(NAME_CONTAINER_VISUAL);
            // The near half keeps part1 and the far half keeps part2, moved to its own start, so
            // the road still spans the original length.
            visualContainer.FindChild("part2").gameObject.SetActive(false);
            //remove the first visual part
            visualContainer = newLane.transform.FindChild(NAME_CONTAINER_VISUAL);
            Transform part1 = visualContainer.FindChild("part1");
            part1.gameObject.SetActive(false);

            visualContainer.FindChild("part2").transform.localPosition = part1.transform.localPosition;


            //change the size of the collider
            BoxCollider col1 = GetComponent<BoxCollider>();
            BoxCollider col2 = newLane.GetComponent<BoxCollider>();
            // Both colliders take the pit strip or full-length shape, the same values the IsPit
            // setter uses.
            if (isPit) {
                col1.size = new Vector3(1f, 0.1f, 0.1f);
                col1.center = new Vector3(0f, -0.05f, 0.05f);
                col2.size = new Vector3(1f, 0.1f, 0.1f);
                col2.center = new Vector3(0f, -0.05f, 0.05f);
            } else {
                col1.size = new Vector3(1f, 0.1f, GameConfig.LANE_LENGTH);
                col1.center = new Vector3(0f, -0.05f, 15f);
                col2.size = new Vector3(1f, 0.1f, GameConfig.LANE_LENGTH);
                col2.center = new Vector3(0f, -0.05f, 15f);
            }

            return newLane;
        } else {
            return null;
        }
    }

    public void RemovePit(GameObject vfxSmoke) {
        if (pit != null) {
            // Acts only on a lane whose pit was spawned in Start.
            isPit = false;
            pit.SetActive(false);
            visualPart1.SetActive(true);
            // A long lane that was not split had its far road piece hidden with the pit.
            if (isLongLane) {
                visualPart2.SetActive(true);
            }
            BoxCollider col = GetComponent<BoxCollider>();
            // Restores the full-length collider, as IsPit = false does.
            col.size = new Vector3(1f, 0.1f, GameConfig.LANE_LENGTH);
            col.center = new Vector3(0f, -0.05f, 15f);


            Vector3 vfxSmokePos = transform.position;
            // Smoke appears at the lane origin but at the prefab's own height.
            vfxSmokePos.y = vfxSmoke.transform.position.y;
            GameObject.Instantiate(
                vfxSmoke, vfxSmokePos, transform.rotation);
        }
    }

    void OnDrawGizmos() {
        if (GameConfig.showGizmos) { 
            // Green for passable, else red for a pit and yellow otherwise; passable wins even on a
            // pit. Sizes are fixed at 30 units per lane, 60 when long, in lane-local space.
            Color c = isPassable ? Color.green : (isPit ? Color.red : Color.yellow);
            c.a = 0.3f;
            Gizmos.color = c;

            Matrix4x4 offset = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
            Gizmos.matrix = offset;
            Gizmos.DrawCube(Vector3.forward * 15f * (isLongLane ? 2 : 1), new Vector3(1f, 0.01f, (30 * (isLongLane ? 2 : 1))));

            // Single lanes also mark the two side slots in red.
            if (isSingleLane) {
                Gizmos.color = Color.red;
                Gizmos.DrawCube(Vector3.forward * 15f * (isLongLane ? 2 : 1) + Vector3.left, new Vector3(1f, 0.01f, 30 * (isLongLane ? 2 : 1)));
                Gizmos.DrawCube(Vector3.forward * 15f * (isLongLane ? 2 : 1) + Vector3.right, new Vector3(1f, 0.01f, 30 * (isLongLane ? 2 : 1)));
            }

            Gizmos.color = Color.white;
            for (int i = 0, c1 = (isLongLane ? 2 : 1) * 30; i < c1; i++) {
                Gizmos.DrawLine(Vector3.forward * i - Vector3.right * .5f, Vector3.forward * i + Vector3.right * .5f);
            }


            //draw linker
            Gizmos.color = Color.yellow;
            // Yellow arrow from this lane's far end to the front neighbor's start; the red one
            // below runs from this start to the back neighbor's far end.
            if (neighborFront != null) {
                Vector3 endPos = neighborFront.transform.position - transform.position
                    + Vector3.forward * .5f + Vector3.right * .1f + Vector3.up * .1f;
                Gizmos.DrawLine(
                    Vector3.forward * ((isLongLane ? 2 : 1) * 30 - .5f) + Vector3.right * .1f + Vector3.up * .1f,
                    endPos
                    );
                Gizmos.DrawLine(
                    endPos,
                    neighborFront.transform.position - transform.position
                    + Vector3.right * .2f + Vector3.up * .1f
                    );
            }

            Gizmos.color = Color.red;
            if (neighborBack != null) {
                Vector3 endPos = neighborBack.transform.position - transform.position
                    + Vector3.forward * (neighborBack.isLongLane ? 60 - .5f : 30 - .5f) - Vector3.right * .1f + Vector3.up * .1f;
                Gizmos.DrawLine(
                    Vector3.forward * .5f - Vector3.right * .1f + Vector3.up * .1f,
                    endPos
                    );
                Gizmos.DrawLine(
                    endPos,
                    neighborBack.transform.position - transform.position
                    + Vector3.forward * (neighborBack.isLongLane ? 60 : 30) - Vector3.right * .2f + Vector3.up * .1f
                    );
            }
        }
    }

    public void MarkAsDisposed() {
        // Disposal spreads to the back neighbor, so one call clears every lane reachable behind,
        // and to side neighbors; a long side neighbor is taken only when its front-left or
        // front-right link points to this lane.
        if (!isMarkAsDisposed) {
            isMarkAsDisposed = true;
            if (neighborBack != null) {
                neighborBack.MarkAsDisposed();
            }
            if (neighborRight != null) {
                if (!neighborRight.isLongLane || neighborRight.neighborFrontLeft == this) {
                    neighborRight.MarkAsDisposed();
                }
            }
            if (neighborLeft != null) {
                if (!neighborLeft.isLongLane || neighborLeft.neighborFrontRight == this) {
                    neighborLeft.MarkAsDisposed();
                }
            }
            if (environmentLink != null) {
                environmentLink.MarkAsDisposed(this);
            }
            if (environmentExtLink != null) {
                environmentExtLink.MarkAsDisposed(this);
            }
            // Destruction waits objectDestroyDelay; links are left in place.
            GameObject.Destroy(gameObject, GameConfig.objectDestroyDelay);
        }
    }

    public void ForceDispose() {
        // Immediate disposal without cascade: the four direct neighbors drop their links to this
        // lane (diagonal front links are not cleared), the environments are told, and the object
        // is destroyed at once.
        if (!isMarkAsDisposed) {
            isMarkAsDisposed = true;
            if (neighborBack != null) {
                neighborBack.neighborFront = null;
            }
            if (neighborFront != null) {
                neighborFront.neighborBack = null;
            }
            if (neighborRight != null) {
                neighborRight.neighborLeft = null;
            }
            if (neighborLeft != null) {
                neighborLeft.neighborRight = null;
            }
            if (environmentLink != null) {
                environmentLink.MarkAsDisposed(this);
            }
            if (environmentExtLink != null) {
                environmentExtLink.MarkAsDisposed(this);
            }
            GameObject.Destroy(gameObject);
        }
    }
}
