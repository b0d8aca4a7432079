/*
 * At Start, merges the meshes of this object and its children into one mesh per shared material,
 * and hides the source renderers. Each usable renderer's mesh is recorded once per material slot,
 * with a matrix mapping its vertices into this object's local space, and grouped in a hashtable
 * keyed by material. Each group is then passed to MeshCombineUtility.Combine. With a single
 * material the result goes on this object itself, adding a MeshFilter and MeshRenderer if missing.
 * With several, each material gets its own child object.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour
{
	public bool generateTriangleStrips = true;
	public bool castShadows = true;
	public bool receiveShadows = true;

	void Start()
	{
		Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		System.Collections.Hashtable materialDictionary = new System.Collections.Hashtable();

		for (int i = 0; i < filters.Length; i++) {
			MeshFilter filter = (MeshFilter) filters[i];
			Renderer curRenderer = filters[i].renderer;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance();
			instance.mesh = filter.sharedMesh;

			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// Child local-to-world followed by this object's world-to-local, so the combined
				// vertices end up in this object's local space.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;

				Material[] materials = curRenderer.sharedMaterials;
				for (int m = 0; m < materials.Length; m++) {
					// Clamps to the last submesh when a renderer has more materials than its mesh
					// has submeshes; e.g. 3 materials on a 2-submesh mesh give indices 0, 1, 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);

					System.Collections.ArrayList objects = (System.Collections.ArrayList) materialDictionary[materials[m]];
					if (objects != null) {
						objects.Add(instance);
					}
					else {
						objects = new System.Collections.ArrayList ();
						objects.Add(instance);
						materialDictionary.Add(materials[m], objects);
					}
				}

				// Hidden so the source mesh is not drawn alongside its combined copy.
				curRenderer.enabled = false;
			}
		}

		foreach (System.Collections.DictionaryEntry de in materialDictionary) {
			System.Collections.ArrayList elements = (System.Collections.ArrayList) de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));

			// One material overall: the combined mesh and that material go on this object, and its
			// shadow settings come from the public flags.
			if (materialDictionary.Count == 1) {
				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent("MeshRenderer");

				MeshFilter filter = (MeshFilter) GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				renderer.material = (Material)de.Key;
				renderer.enabled = true;

				renderer.castShadows = castShadows;
				renderer.receiveShadows = receiveShadows;
			}
			else {
				// New child with identity local transform, matching the space the instance
				// matrices map into.
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent("MeshRenderer");
				go.renderer.material = (Material)de.Key;
				MeshFilter filter = (MeshFilter) go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}
}
