/*
 * Builds an endless three-lane track for the credits, one row of lanes at a time, ahead of a
 * runner. currentLanes holds the newest row, and nextLanes holds the far halves left over from
 * splitting long lanes; these fill their slots in the following row instead of new prefabs. Start
 * ties the scene's first row to its own environment and then builds two more rows. After that,
 * Update adds a row whenever the runner comes close enough to the newest row.
 */
using UnityEngine;

public class CreditsLaneGenerator : MonoBehaviour {

    /// <summary>
    /// Running counter used only to give each spawned lane a distinct object name.
    /// </summary>
    private int laneIdx;

    public Transform m_runnerTransform;

    public GameObject emptyLanePrefabs;

    public LaneComponent[] currentLanes;

    public LaneComponent[] nextLanes;

    public EnvironmentGenerator environmentGenerator;

    public float minGenerateRange = 90f;
	// Use this for initialization
	void Start () {
        // Slots 0, 1 and 2 are left, middle and right throughout; a shorter array is replaced by
        // an empty one, while a longer one keeps its entries, which GenerateLanes then treats as
        // leftover far halves.
        if (nextLanes.Length < 3) {
            nextLanes = new LaneComponent[3];
        }

        EnvironmentComponent e = environmentGenerator.CreateEnvirontment();
        for (int i = 0; i < 3; i++) {
            currentLanes[i].environmentLink = e;
            e.RegisterLane(currentLanes[i]);
            // i - 1 gives the slot offsets -1, 0 and 1 that the lane's obstacles receive.
            currentLanes[i].Initialize(i - 1);
        }
        e.transform.position = currentLanes[1].transform.position;
        e.transform.rotation = currentLanes[1].transform.rotation;
        e.Generate();

        //connect the neighbors
        currentLanes[0].neighborRight = currentLanes[1];
        currentLanes[1].neighborLeft = currentLanes[0];
        currentLanes[1].neighborRight = currentLanes[2];
        currentLanes[2].neighborLeft = currentLanes[1];

        // Called twice so the track starts two rows beyond the initial one.
        GenerateLanes();
        GenerateLanes();

    }
	
	// Update is called once per frame
	void Update () {
        // currentLanes is the newest row here, so this measures the runner's distance to the start
        // of the newest middle lane.
        if ((m_runnerTransform.position - currentLanes[1].transform.position).magnitude < minGenerateRange) {
            GenerateLanes();
        }
	}

    public void GenerateLanes() {
        // Collects far halves produced by splits in this row; they become nextLanes at the end.
        LaneComponent[] mergedLanes = new LaneComponent[3];

        EnvironmentComponent e = environmentGenerator.CreateEnvirontment();
        //decide where to start
        LaneComponent startReference = null;
        int idx = -1;
        // The first non-null slot of the current row gives the reference, then its middle lane;
        // idx keeps that slot's index for the sideways offset below.
        while (startReference == null) {
            startReference = currentLanes[++idx];
        }
        startReference = startReference.GetMiddleLane();


        for (int i = 0; i < 3; i++) {
            if (nextLanes[i] == null) {
                GameObject lanePrefab = emptyLanePrefabs;
                GameObject lane = (GameObject)GameObject.Instantiate(lanePrefab);
                lane.name = "Lane " + (laneIdx++) + " - " + lanePrefab.name;
                if (currentLanes[i] != null) {
                    lane.transform.position = currentLanes[i].targetDestination;
                    lane.transform.rotation = Quaternion.LookRotation(currentLanes[i].targetForward);
                } else {
                    lane.transform.position = startReference.targetDestination;
                    // With no lane behind this slot, place it beside the reference end point,
                    // shifted (i - idx) track widths to the right; e.g. idx 1 and i 2 gives one
                    // trackWidth to the right.
                    lane.transform.position += startReference.targetTransform.right * (i - idx) * GameConfig.trackWidth;

                    lane.transform.rotation = Quaternion.LookRotation(startReference.targetForward);
                }
                lane.transform.parent = transform;
                LaneComponent laneComponent = lane.GetComponent<LaneComponent>();

                // A long prefab splits here into two standard lanes; the far half waits in
                // mergedLanes for the next row, already linked front to back.
                LaneComponent sL = laneComponent.SplitLane();
                if (sL != null) {
                    mergedLanes[i] = sL;
                    //connect neighbor
                    laneComponent.neighborFront = sL;
                    sL.neighborBack = laneComponent;
                }

                nextLanes[i] = laneComponent;

                nextLanes[i].environmentLink = e;
                e.RegisterLane(nextLanes[i]);
                if (i == 1) {
                    e.transform.position = nextLanes[i].transform.position;
                    e.transform.rotation = nextLanes[i].transform.rotation;
                }
            } else {
                // A reused far half has no environmentLink of its own; it joins this row's
                // environment as an extension link.
                nextLanes[i].environmentExtLink = e;
                e.RegisterLane(nextLanes[i]);
                if (i == 1) {
                    e.transform.position = nextLanes[i].transform.position;
                    e.transform.rotation = nextLanes[i].transform.rotation;
                }
            }
        }

        for (int i = 0; i < 3; i++) {
            // Links each new lane back to the lane it continues, and that lane forward to it,
            // skipping empty slots behind.
            if (nextLanes[i] != currentLanes[i]) {
                //connect neighbor
                nextLanes[i].neighborBack = currentLanes[i];
                if (currentLanes[i] != null) {
                    currentLanes[i].neighborFront = nextLanes[i];
                }
            }
            nextLanes[i].Initialize(i - 1);
        }

        //connect the neighbors
        nextLanes[0].neighborRight = nextLanes[1];
        nextLanes[1].neighborLeft = nextLanes[0];
        nextLanes[1].neighborRight = nextLanes[2];
        nextLanes[2].neighborLeft = nextLanes[1];

        // Generated only after all three lanes are registered and linked.
        e.Generate();

        // Rotates the rows: this row becomes current, and the far halves (null where nothing
        // split) become the prefilled slots of the next call.
        currentLanes = nextLanes;
        nextLanes = mergedLanes;
    }


}
