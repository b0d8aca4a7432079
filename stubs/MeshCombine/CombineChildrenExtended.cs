// Stands in for the CombineChildrenExtended script (outside code, written from its caller
// EnvironmentComponent and from CombineChildren.cs): a plain stand-in. After frameToWait frames it
// merges its children's meshes per material into new "Combined mesh" children, hides the source
// renderers, and removes itself when destroyAfterOptimized; asyncProcess does one material a frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CombineChildrenExtended : MonoBehaviour
{
    public bool castShadow = true;
    public bool receiveShadow = true;
    public int frameToWait;
    public bool destroyAfterOptimized;
    public bool asyncProcess;

    IEnumerator Start()
    {
        for (int i = 0; i < frameToWait; i++) yield return null;

        Matrix4x4 toLocal = transform.worldToLocalMatrix;
        var byMaterial = new Dictionary<Material, List<MeshCombineUtility.MeshInstance>>();
        var order = new List<Material>();
        foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
        {
            Renderer r = filter.renderer;
            Mesh mesh = filter.sharedMesh;
            if (r == null || !r.enabled || mesh == null) continue;
            Material[] materials = r.sharedMaterials;
            for (int m = 0; m < materials.Length; m++)
            {
                if (materials[m] == null) continue;
                if (!byMaterial.ContainsKey(materials[m]))
                {
                    byMaterial[materials[m]] = new List<MeshCombineUtility.MeshInstance>();
                    order.Add(materials[m]);
                }
                byMaterial[materials[m]].Add(new MeshCombineUtility.MeshInstance
                {
                    mesh = mesh,
                    subMeshIndex = System.Math.Min(m, mesh.subMeshCount - 1),
                    transform = toLocal * filter.transform.localToWorldMatrix
                });
            }
            r.enabled = false;
        }

        foreach (Material material in order)
        {
            GameObject go = new GameObject("Combined mesh");
            go.transform.parent = transform;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localPosition = Vector3.zero;
            go.AddComponent<MeshFilter>().mesh = MeshCombineUtility.Combine(byMaterial[material].ToArray(), false);
            Renderer r = go.AddComponent<MeshRenderer>();
            r.material = material;
            r.castShadows = castShadow;
            r.receiveShadows = receiveShadow;
            if (asyncProcess) yield return null;
        }

        if (destroyAfterOptimized) Destroy(this);
    }
}
