/*
 * Builds the scenery for one lane-length stretch of track when it starts: a base environment, six
 * side buildings, mirrored sidewalk ornaments and optional road details. Fields such as themeSet,
 * isStart, isEnd and asyncProcess must be set before Start runs. At least one lane must already be
 * registered, because road details read lanes[0]. Static pieces go under a "visual_merged" child
 * that gets a mesh-combining component one second later; road details go under a separate "visual"
 * child that is not combined. Lanes are tracked in lanes, and when the last one is marked disposed
 * the whole object is destroyed after GameConfig.objectDestroyDelay.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvironmentComponent : MonoBehaviour {
    /// <summary>
    /// When set, the front building on each side comes from the theme's start pieces instead of the
    /// mid pieces.
    /// </summary>
    public bool isStart;
    /// <summary>
    /// When set, the back building on each side comes from the theme's end pieces instead of the
    /// mid pieces.
    /// </summary>
    public bool isEnd;
    /// <summary>
    /// First holds the chosen prefabs, then is overwritten in place with their instances; indices
    /// 0-2 are the left side and 3-5 the right, front to back.
    /// </summary>
    public GameObject[] buildings;
    public ThemeSet themeSet;
    /// <summary>
    /// Passed on to the combining component in AddCombineChildren.
    /// </summary>
    public bool asyncProcess;

    /// <summary>
    /// A lane added twice must be marked disposed twice before it leaves the list, since
    /// List.Remove takes out one entry per call.
    /// </summary>
    public List<LaneComponent> lanes = new List<LaneComponent>();

    void Start ()
    {
        // AddCombineChildren later finds this container by this exact name and merges everything
        // under it.
        GameObject g = new GameObject("visual_merged");
        g.transform.parent = this.transform;
        g.transform.localPosition = Vector3.zero;
        g.transform.localRotation = Quaternion.identity;
        
        // spawn base environment
        GameObject baseEnvPrefab = ThemeManager.instance.activeTheme.baseEnvironment;
        if(baseEnvPrefab != null)
        {
            GameObject go = Instantiate(baseEnvPrefab) as GameObject;
            go.transform.parent = g.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
        }

        // create building list
        buildings = new GameObject[6];
        // The right-side slots 3-5 pass flip true and so draw from the flipped libraries; the
        // middle slots 1 and 4 always use mid pieces.
        if (isStart == true)
        {
            buildings[0] = GetOneStartBuilding(false);
            buildings[3] = GetOneStartBuilding(true);
        }
        else
        {
            buildings[0] = GetOneMidBuilding(false);
            buildings[3] = GetOneMidBuilding(true);
        }
        buildings[1] = GetOneMidBuilding(false);
        buildings[4] = GetOneMidBuilding(true);
        if (isEnd == true)
        {
            buildings[2] = GetOneEndBuilding(false);
            buildings[5] = GetOneEndBuilding(true);
        }
        else
        {
            buildings[2] = GetOneMidBuilding(false);
            buildings[5] = GetOneMidBuilding(true);
        }

        // spawn building according to list
        for (int i = 0; i < 6; i++)
        {
            buildings[i] = Instantiate(buildings[i]) as GameObject;
            buildings[i].name = "building_" + i;
            buildings[i].transform.parent = g.transform;
            // Left buildings sit at x = -12 with a yaw of 90, right ones at x = 12 with -90, and
            // depth steps by 10 from 5; e.g. i = 4 gives (12, 0, 15) with -90.
            buildings[i].transform.localPosition = new Vector3(12 * (i<3? -1:1), 0, 5 + (i%3 * 10));
            buildings[i].transform.localRotation = Quaternion.Euler(new Vector3(0, i<3? 90:-90, 0));
        }

        // ADDITIONAL COMPONENT
        if(themeSet.sideWalkOrnaments.Length > 0)
        {
            // RANDOMIZE
            ThemeSet.OrnamentSet tempOrnament;
            // Rerolls while the drawn set is flagged onlyAfterJokowiShowed and
            // GameManager.isJokowiShowed is still false.
            do
            {
                tempOrnament = themeSet.sideWalkOrnaments[Random.Range(0, themeSet.sideWalkOrnaments.Length)];
            } while (!GameManager.isJokowiShowed && tempOrnament.onlyAfterJokowiShowed);

            // DIVIDE
            int loopCount = tempOrnament.spawnNum <= 0? GameConfig.LANE_LENGTH : GameConfig.LANE_LENGTH / tempOrnament.spawnNum;
            // loopCount is the integer spacing between ornaments and rayOffset centres each one in
            // its slot. For a lane length of 30 and spawnNum 4, the spacing is 7 after integer
            // division and the offset 3.5, so ornaments land at z 3.5, 10.5, 17.5 and 24.5. With
            // spawnNum 0 or less the division is skipped and neither loop below runs.
            float rayOffset = loopCount/2f;

            // SPAWN LOOP
            GameObject tempGoOrnament = tempOrnament.prefabs[Random.Range(0, tempOrnament.prefabs.Length)];
            // One prefab is drawn for the whole stretch, so both sides use the same ornament
            // model.
            for (int i = 0; i < tempOrnament.spawnNum; i++)
            {
                // The rotation below is applied to this empty container, not to the ornament
                // instance; left-side containers stand at x = -3.5.
                GameObject tempContainer = new GameObject("ornament left " + i);
                tempContainer.transform.parent = g.transform;
                GameObject tempOrnamentInsc = Instantiate(tempGoOrnament) as GameObject;
                tempOrnamentInsc.transform.parent = tempContainer.transform;
                tempOrnamentInsc.transform.localPosition = Vector3.zero;
                tempContainer.transform.localPosition = new Vector3(-3.5f, 0, rayOffset + (i*loopCount));
                // Rotation precedence is randomRotation, then facePlayer (180), then
                // customRotation, then a default yaw of 90, which points a left ornament toward x
                // = 0.
                if (tempOrnament.randomRotation)
                {
                    tempContainer.transform.localRotation = Quaternion.Euler(new Vector3(0, Random.Range(0f, 360f), 0));
                }
                else if (tempOrnament.facePlayer)
                {
                    tempContainer.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                }
                else if (tempOrnament.customRotation)
                {
                    tempContainer.transform.localRotation = Quaternion.Euler(new Vector3(0, tempOrnament.customRotationValue, 0));
                }
                else
                {
                    tempContainer.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
                }
            }
            // Mirrors the left loop at x = 3.5. The custom and default yaws are negated here, but
            // random and facePlayer yaws are not.
            for (int i = 0; i < tempOrnament.spawnNum; i++)
            {
                GameObject tempContainer = new GameObject("ornament right " + i);
                tempContainer.transform.parent = g.transform;
                GameObject tempOrnamentInsc = Instantiate(tempGoOrnament) as GameObject;
                tempOrnamentInsc.transform.parent = tempContainer.transform;
                tempOrnamentInsc.transform.localPosition = Vector3.zero;
                tempContainer.transform.localPosition = new Vector3(3.5f, 0, rayOffset + (i * loopCount));
                if (tempOrnament.randomRotation)
                {
                    tempContainer.transform.localRotation = Quaternion.Euler(new Vector3(0, Random.Range(0f, 360f), 0));
                }
                else if (tempOrnament.facePlayer)
                {
                    tempContainer.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                }
                else if (tempOrnament.customRotation)
                {
                    tempContainer.transform.localRotation = Quaternion.Euler(new Vector3(0, -tempOrnament.customRotationValue, 0));
                }
                else
                {
                    tempContainer.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
                }
            }
        }

        // Road details go under this second container, which AddCombineChildren does not touch.
        g = new GameObject("visual");
        g.transform.parent = this.transform;
        g.transform.localPosition = Vector3.zero;
        g.transform.localRotation = Quaternion.identity;

        // ADD ADDITIONAL VISUAL
        if (themeSet.roadDetails.Length > 0 && Random.Range(0, 100) < themeSet.roadDetailChance)
        {
            // The test above treats roadDetailChance as a percentage: Random.Range(0, 100) yields
            // 0-99, so a chance of 30 passes on 30 of the 100 values.
            LaneComponent midLane = lanes[0].GetMiddleLane();

            // The int overload excludes its upper bound, so loopNum runs from 1 to maxRoadDetail -
            // 1.
            int loopNum = Random.Range(1, themeSet.maxRoadDetail);
            // Both operands are integers, so the segment length is truncated before it becomes a
            // float: a lane length of 30 with loopNum 4 gives 7, not 7.5.
            float loopLength = GameConfig.LANE_LENGTH / loopNum;

            for (int i = 0; i < loopNum; i++)
            {
                GameObject tempObj = Instantiate(themeSet.roadDetails[Random.Range(0, themeSet.roadDetails.Length)]) as GameObject;
                tempObj.transform.parent = g.transform;

                int rndDirection;
                LaneComponent targetLane;
                // Picks the middle lane or one of its neighbours and retries until that lane
                // exists and is not a pit; rndDirection also serves as the x offset of -1, 0 or 1.
                do
                {
                    rndDirection = Random.Range(-1, 2);
                    if (rndDirection == -1) targetLane = midLane.neighborLeft;
                    else if (rndDirection == 1) targetLane = midLane.neighborRight;
                    else targetLane = midLane;
                }
                while (targetLane == null || targetLane.isPit);

                // Each detail lands at a random depth inside its own segment; e.g. with segments
                // of 7, i = 2 lands between z 14 and 21.
                tempObj.transform.localPosition = Vector3.forward * (loopLength * i + Random.Range(0, loopLength)) + Vector3.right * rndDirection;
                tempObj.transform.localRotation = Quaternion.identity;
            }
        }

        // Invoke finds the method by its name string, so the string must follow any rename of
        // AddCombineChildren.
        Invoke("AddCombineChildren", 1f);
    }

    private void AddCombineChildren()
    {
        // Relies on the "visual_merged" child created at the top of Start; frameToWait is drawn
        // from 0-9, because the int overload excludes 10.
        Transform tempVigual = transform.FindChild("visual_merged");
        CombineChildrenExtended tempCombineChildren = tempVigual.gameObject.AddComponent<CombineChildrenExtended>();
        tempCombineChildren.castShadow = false;
        tempCombineChildren.receiveShadow = false;
        tempCombineChildren.frameToWait = Random.Range(0, 10);
        tempCombineChildren.destroyAfterOptimized = true;
        tempCombineChildren.asyncProcess = this.asyncProcess;
    }
	
	/// <summary>
	/// Picks a random start piece from the normal or flipped library, falling back to a mid piece
	/// when that library is empty.
	/// </summary>
	GameObject GetOneStartBuilding(bool flip) {
        GameObject[] lib = flip ? themeSet.environtmentStartsFlipped : themeSet.environtmentStarts;
        if (lib.Length > 0)
            return lib[Random.Range(0, lib.Length)];
        else
            return GetOneMidBuilding(flip);
    }
    
    /// <summary>
    /// Same as GetOneStartBuilding, but for end pieces, and likewise falls back to a mid piece.
    /// </summary>
    GameObject GetOneEndBuilding(bool flip) {
        GameObject[] lib = flip ? themeSet.environtmentEndsFlipped : themeSet.environtmentEnds;
        if (lib.Length > 0)
            return lib[Random.Range(0, lib.Length)];
        else
            return GetOneMidBuilding(flip);
    }

    /// <summary>
    /// Has no fallback, so it expects the chosen mid library to be non-empty.
    /// </summary>
    GameObject GetOneMidBuilding(bool flip) {
        GameObject[] lib = flip ? themeSet.environtmentPartsFlipped : themeSet.environtmentParts;
        return lib[Random.Range(0, lib.Length)];
    }


    void Update () {
        
    }

    /// <summary>
    /// Duplicates are not filtered out.
    /// </summary>
    public void RegisterLane(LaneComponent lane)
    {
        lanes.Add(lane);
    }

    /// <summary>
    /// Removes one entry for the lane, and once none remain, schedules the whole stretch for
    /// destruction after GameConfig.objectDestroyDelay seconds; an unregistered lane is only
    /// logged.
    /// </summary>
    public void MarkAsDisposed(LaneComponent lane)
    {
        if (!lanes.Contains(lane))
        {
            Debug.Log("Try to remove unknown lane from environtment component");
            return;
        }
        else
        {
            lanes.Remove(lane);
            if (lanes.Count == 0)
            {
                // remove object
                Object.Destroy(gameObject, GameConfig.objectDestroyDelay);
            } 
                
        }
    }

    /// <summary>
    /// Adds two solid box colliders along the outer edges, at plus and minus twice trackWidth. Each
    /// is centred halfway down the lane and is as long as the lane; a height of 1 with a centre y
    /// of 0.5 puts its base at local y 0.
    /// </summary>
    public void Generate() {

        GameObject sideBox1 = new GameObject("sideBox1");
        sideBox1.transform.parent = transform;
        sideBox1.transform.localPosition = Vector3.forward * GameConfig.LANE_LENGTH / 2 + Vector3.right * GameConfig.trackWidth * 2;
        sideBox1.transform.localRotation = Quaternion.identity;
        BoxCollider boxCollider = sideBox1.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(1, 1, GameConfig.LANE_LENGTH);
        boxCollider.center = new Vector3(0, 0.5f, 0);

        GameObject sideBox2 = new GameObject("sideBox1");
        sideBox2.transform.parent = transform;
        sideBox2.transform.localPosition = Vector3.forward * GameConfig.LANE_LENGTH / 2 - Vector3.right * GameConfig.trackWidth * 2;
        sideBox2.transform.localRotation = Quaternion.identity;
        BoxCollider boxCollider2 = sideBox2.AddComponent<BoxCollider>();
        boxCollider2.size = new Vector3(1, 1, GameConfig.LANE_LENGTH);
        boxCollider2.center = new Vector3(0, 0.5f, 0);
    }

    
}
