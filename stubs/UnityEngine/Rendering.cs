// Stand-in for Unity's rendering components: renderers, mesh filters, meshes and materials hold their values (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows = true;
        public bool receiveShadows = true;
        internal Material[] materials = new Material[0];

        public Material material
        {
            // Unity's getter makes and returns a copy of the material for this renderer alone.
            // Here the shared material itself comes back, so changes to it reach every renderer
            // that uses it.
            get => materials.Length > 0 ? materials[0] : null;
            set
            {
                if (materials.Length == 0) materials = new Material[1];
                materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])materials.Clone();
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            set => sharedMesh = value;
        }
    }

    public class Mesh : Object
    {
        internal Vector3[] vertices = new Vector3[0];
        internal int[][] triangles = { new int[0] };
        public int subMeshCount => triangles.Length;
    }

    public class Material : Object
    {
        internal Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public void SetVector(string propertyName, Vector4 vector) => vectors[propertyName] = vector;
    }
}
