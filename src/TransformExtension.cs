using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Transform helpers used after re-parenting and for searching a rig by name.
/// </summary>
public static class TransformExtension
{
    /// <summary>
    /// Clears the local transform, so the object sits exactly on its parent.
    /// </summary>
    public static void Reset(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Breadth-first search of everything under the transform (not itself) for an object of this
    /// name, so the shallowest match wins; null when there is none.
    /// </summary>
    public static Transform FindDepthreathFirstRecursive(this Transform transform, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(transform);
        while (queue.Count > 0)
        {
            foreach (Transform child in queue.Dequeue())
            {
                if (child.name == name)
                {
                    return child;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }
}
