// Stands in for Unity's standard-assets MeshCombineUtility: a plain stand-in that really merges
// meshes: each instance's vertices go through its matrix, and the chosen submesh's triangles are
// appended with their indices shifted. Triangle strips are not made (the flag is ignored).
using System.Collections.Generic;
using UnityEngine;

public static class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        foreach (MeshInstance c in combines)
        {
            if (c.mesh == null || c.subMeshIndex < 0 || c.subMeshIndex >= c.mesh.subMeshCount) continue;
            int offset = vertices.Count;
            foreach (Vector3 v in c.mesh.vertices) vertices.Add(c.transform.MultiplyPoint(v));
            foreach (int i in c.mesh.triangles[c.subMeshIndex]) triangles.Add(i + offset);
        }
        Mesh mesh = new Mesh();
        mesh.name = "Combined Mesh";
        mesh.vertices = vertices.ToArray();
        mesh.triangles = new[] { triangles.ToArray() };
        return mesh;
    }
}
