/*
 * Represents one ground strip in a doubly linked chain along the track. Initialize instantiates a
 * random start, mid or end visual from the theme and sets up a trigger box. RemoveCover unlinks
 * the strip, reshapes its neighbours into start and end pieces, and keeps
 * EnvironmentGenerator.Instance.firstGroundCover on the chain's head. A neighbour left with no
 * link on its far side is removed in turn, so one removal can cascade.
 */
using UnityEngine;

public class GroundCover : MonoBehaviour
{
    public GroundCover prevCover;
    public GroundCover nextCover;
    public ThemeSet themeSet;
    public GameObject visual;
    public bool debugRemove = false;
    public enum Type
    {
        START,
        MID,
        END
    }

    void Start()
    {
        tag = GameManager.TAG_GROUND_COVER;
        gameObject.layer = LayerMask.NameToLayer("Ground Cover");
    }

    void Update()
    {
        // Inspector toggle: setting it runs RemoveCover once and clears itself.
        if (debugRemove)
        {
            debugRemove = false;
            RemoveCover();
        }
    }

    /// <summary>
    /// Reuses the theme stored by an earlier call to the two-argument overload.
    /// </summary>
    public void Initialize(Type partType)
    {
        Initialize(partType, themeSet);
    }

    public void Initialize(Type partType, ThemeSet themeSet) {
        this.themeSet = themeSet;
        GameObject[] lib = new GameObject[0];
        switch (partType)
        {
            case Type.START:
                lib = themeSet.groundCoverStarts;
                break;
            case Type.MID:
                lib = themeSet.groundCoverParts;
                break;
            case Type.END:
                lib = themeSet.groundCoverEnds;
                break;
        }
        // The first strip that gets a visual becomes the chain head if none is set yet.
        if (lib.Length > 0)
        {
            visual = (GameObject) Instantiate(lib[Random.Range(0, lib.Length)]);
            visual.transform.parent = transform;
            visual.transform.localPosition = Vector3.zero;
            visual.transform.localRotation = Quaternion.identity;
            if (EnvironmentGenerator.Instance.firstGroundCover == null)
            {
                EnvironmentGenerator.Instance.firstGroundCover = this;
            }
        }
        // A strip reshaped into a start or end piece keeps the trigger collider it already has.
        BoxCollider col = GetComponent<BoxCollider>();
        if (col == null)
            col = gameObject.AddComponent<BoxCollider>();
        // The trigger is 3 wide, 0.1 high and 10 long, spanning local z 0 to 10.
        col.size = new Vector3(3, 0.1f, 10);
        col.center = new Vector3(0, 0.05f, 5);
        col.isTrigger = true;
    }

    public void ChangeToStartPart() {
        // Called after the predecessor has been unlinked; a strip with no successor either is
        // removed instead of reshaped.
        if (nextCover == null)
        {
            RemoveCover();
        }
        else  {
            if(visual != null)
                Destroy(visual);
            Initialize(Type.START, themeSet);
        }
    }

    /// <summary>
    /// Mirror of ChangeToStartPart: a strip with no predecessor left is removed, otherwise it
    /// becomes an end piece.
    /// </summary>
    public void ChangeToEndPart() {
        if (prevCover == null)
        {
            RemoveCover();
        }
        else {
            if(visual != null)
                Destroy(visual);
            Initialize(Type.END, themeSet);
        }
    }

    /// <summary>
    /// E.g. removing B from the chain A-B-C: C has no next, so it removes itself; A has no
    /// previous, so it removes itself too. The chain is left empty with firstGroundCover null.
    /// </summary>
    public void RemoveCover() {
        if (EnvironmentGenerator.Instance.firstGroundCover == this)
            EnvironmentGenerator.Instance.firstGroundCover = nextCover;
        GroundCover next = nextCover;
        if (nextCover != null) {
            nextCover.prevCover = null;
            nextCover.ChangeToStartPart();
            nextCover = null;
        }
        if (prevCover != null) {
            prevCover.nextCover = null;
            prevCover.ChangeToEndPart();
            prevCover = null;
        }
        // When the head went with prevCover, a next strip that stayed (it still has a successor)
        // heads the chain.
        if (EnvironmentGenerator.Instance.firstGroundCover == null && next != null && next.nextCover != null)
            EnvironmentGenerator.Instance.firstGroundCover = next;
        Destroy(gameObject);
    }
}
