/*
 * Holds meshes that LanlaViaW picks from by index as its skin.
 */
using UnityEngine;

public class MeshCollections : MonoBehaviour
{
    public Mesh[] skins;
}
