/*
 * Bends the rendered world by feeding a curve vector into the _Offset property of each material in
 * curveMaterials. A coroutine alternates between straight and randomly curved phases by setting
 * targetCurve.x, and Update eases currentCurve toward it and pushes it to the materials. The last
 * instance to wake is the one returned by instance.
 */
using UnityEngine;
using System.Collections;

public class LaneCurveManager : MonoBehaviour {
    [HideInInspector]
    public bool isPaused;

    private static LaneCurveManager _instance = null;

    public static LaneCurveManager instance {
        get {
            return _instance;
        }
    }

    public Material[] curveMaterials;
    public int curveDirection;
    public Vector4 currentCurve = new Vector4(0, -.1f, 0, 0);
    public Vector4 targetCurve = new Vector4(0, -.1f, 0, 0);
    public float curveSmoothing = .2f;
    public float minCurveTime = 3.0f;
    public float maxCurveTime = 6.0f;
    public float maxCurve = .5f;
    public float curveLerp = 1f;

    void Awake() {
        _instance = this;
    }

	// Use this for initialization
	void Start () {
        //reset the cache from menu playing
        currentCurve = new Vector4(.0001f, -.1f, 0, 0);
        targetCurve = new Vector4(0, -.1f, 0, 0);
        for (int i = 0; i < curveMaterials.Length; i++) {
            curveMaterials[i].SetVector("_Offset", targetCurve);
        }
        StartCoroutine(DoCurving());
	}
	
	// Update is called once per frame
	void Update () {
        if (isPaused) {
            return;
        }
        // A pending turn cancels any curve.
        if (GameManager.isWaitingForTurn && this.targetCurve.x != 0) {
            this.targetCurve.x = 0;
        }
        if (currentCurve != targetCurve) {
            // curveLerp restarts at 0 on each change and creeps toward 1, so each frame closes a
            // growing share of the gap: the bend starts slowly and speeds up.
            curveLerp = Mathf.Lerp(curveLerp, 1f, Time.deltaTime * curveSmoothing);
            currentCurve = Vector4.Lerp(currentCurve, targetCurve, curveLerp);
            if (Mathf.Abs(currentCurve.x - targetCurve.x) < .0001f) {
                currentCurve.x = targetCurve.x;
            }
            for (int i = 0; i < curveMaterials.Length; i++) {
                curveMaterials[i].SetVector("_Offset", currentCurve);
            }
        }
	}

    IEnumerator DoCurving() {
        while (true) {
            if (curveDirection == 0) {
                yield return new WaitForSeconds(Random.Range(minCurveTime, maxCurveTime));
            } else {
                // Curved phases last half as long as straight ones.
                yield return new WaitForSeconds(Random.Range(minCurveTime / 2, maxCurveTime / 2));
            }
            if (curveDirection != 0) {
                targetCurve.x = 0;
                curveDirection = 0;
            } else {
                // Picks left or right at random but stays straight while a turn is pending; e.g.
                // maxCurve 0.5 and direction -1 give an x between -0.5 and -0.25.
                curveDirection = (Random.Range(0, 2) == 0) ? 1 : -1;
                if (GameManager.isWaitingForTurn) {
                    curveDirection = 0;
                }
                targetCurve.x = (Random.Range(maxCurve / 2, maxCurve)) * curveDirection;
            }
            curveLerp = 0f;
        }
    }

    void OnApplicationQuit() {
        for (int i = 0; i < curveMaterials.Length; i++) {
            // Returns the materials to an unbent offset.
            curveMaterials[i].SetVector("_Offset", Vector3.zero);
        }
    }
}
