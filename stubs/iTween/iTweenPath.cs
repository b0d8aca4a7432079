// Stands in for iTween's path component (iTweenPath): a plain stand-in holding a named list of
// nodes that iTween.MoveTo can follow by name.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    /// <summary>The path of that name (case-insensitive) among the active ones, or null.</summary>
    internal static iTweenPath Find(string name)
    {
        foreach (iTweenPath p in Host.Active<iTweenPath>())
        {
            if (p.enabled && string.Equals(p.pathName, name, StringComparison.OrdinalIgnoreCase)) return p;
        }
        return null;
    }
}
