/*
 * Creates each track stretch on demand: CreateEnvirontment adds a numbered EnvironmentComponent
 * under this object and picks its theme and its start or end role. It also gives the stretch three
 * ground-cover strips and chains them onto the strips of the stretches before it. Other code
 * reaches the generator through the static Instance set in Awake. lastGroundCover holds the tail
 * of that chain, while firstGroundCover holds its head and is maintained by GroundCover.
 */
using UnityEngine;

public class EnvironmentGenerator : MonoBehaviour {
    public static EnvironmentGenerator Instance {
        get {
            return _instance;
        }
    }
    private static EnvironmentGenerator _instance = null;

    public ThemeSet lastTheme;
    public bool isNewNext;
    static int numCount;

    public GroundCover lastGroundCover;
    public GroundCover firstGroundCover;

    public bool allowAsyncOptimization = true;

    void Awake() {
        numCount = 0;
        _instance = this;
    }

	void Start () {
        lastTheme = ThemeManager.instance.activeTheme;
        isNewNext = true;
    }

	void Update () {
	}

    public EnvironmentComponent CreateEnvirontment() {
        if (lastTheme == null) {
            lastTheme = ThemeManager.instance.activeTheme;
        }
        

        // Pads the count to three digits: 7 becomes "007", 42 becomes "042", and 1000 stays
        // "1000".
        string countText = "" + (numCount<100?"0":"") + (numCount<10?"0":"") + numCount;
        EnvironmentComponent envi = new GameObject("Environtment " + countText).AddComponent<EnvironmentComponent>();

        // The first four stretches, counts 0 to 3, keep asyncProcess false; later ones take
        // allowAsyncOptimization.
        if (numCount > 3) envi.asyncProcess = allowAsyncOptimization;
        envi.themeSet = ThemeManager.instance.activeTheme;
        // On a theme change, this stretch is still built in the old theme as an end piece, and
        // isNewNext makes the next call build a start piece in the new theme. Otherwise only the
        // first call after Start or after a change gets isStart.
        if (lastTheme != ThemeManager.instance.activeTheme) {
            envi.isEnd = true;
            envi.themeSet = lastTheme;
            lastTheme = ThemeManager.instance.activeTheme;
            isNewNext = true;
        }
        else if(isNewNext){
            isNewNext = false;
            envi.isStart = true;
        }
        envi.transform.parent = this.transform;

        // environtment merged combine instane ID
        if(++numCount > int.MaxValue)
        {
            numCount = 0;
        }

        // Ground Cover
        GroundCover gc1 = new GameObject("cover 1").AddComponent<GroundCover>();
        // The three strips sit at 0, one third and two thirds of the lane length; only the first
        // can be a start piece and only the last an end piece.
        gc1.transform.parent = envi.transform;
        gc1.transform.localPosition = Vector3.zero;
        gc1.transform.localRotation = Quaternion.identity;
        gc1.Initialize(envi.isStart ? GroundCover.Type.START : GroundCover.Type.MID, envi.themeSet);

        GroundCover gc2 = new GameObject("cover 2").AddComponent<GroundCover>();
        gc2.transform.parent = envi.transform;
        gc2.transform.localPosition = Vector3.forward*GameConfig.LANE_LENGTH/3;
        gc2.transform.localRotation = Quaternion.identity;
        gc2.Initialize(GroundCover.Type.MID, envi.themeSet);

        GroundCover gc3 = new GameObject("cover 3").AddComponent<GroundCover>();
        gc3.transform.parent = envi.transform;
        gc3.transform.localPosition = Vector3.forward * 2*GameConfig.LANE_LENGTH/3;
        gc3.transform.localRotation = Quaternion.identity;
        gc3.Initialize(envi.isEnd ? GroundCover.Type.END : GroundCover.Type.MID, envi.themeSet);

        // Hooks the new strips behind the previous tail to extend one doubly linked chain across
        // stretches; gc3 then becomes the tail.
        if (lastGroundCover != null)
        {
            lastGroundCover.nextCover = gc1;
        }

        gc1.prevCover = lastGroundCover;
        gc1.nextCover = gc2;
        gc2.prevCover = gc1;
        gc2.nextCover = gc3;
        gc3.prevCover = gc2;
        gc3.nextCover = null;

        lastGroundCover = gc3;

        return envi;
    }

    
}
