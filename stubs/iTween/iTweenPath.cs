// Stand-in for iTweenPath (the iTween plug-in's path component): the nodes of a path drawn in the
// editor. The stand-in knows a path by the name of its object.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    public List<Vector3> nodes = new List<Vector3>();

    /// <summary>The nodes of the active path of that name, or null when there is none.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        foreach (iTweenPath path in FindObjectsOfType<iTweenPath>())
        {
            if (path.name == requestedName)
            {
                return path.nodes.ToArray();
            }
        }
        return null;
    }
}
