/*
 * Extension methods that read or set the shared mesh of a renderer. A skinned mesh renderer is
 * handled directly, and a mesh renderer goes through its MeshFilter.
 */
using UnityEngine;

public static class C4_RendererExtension
{
    public static Mesh ExtractSharedMesh(this Renderer renderer)
    {
        if (renderer is SkinnedMeshRenderer)
        {
            return ((SkinnedMeshRenderer)renderer).sharedMesh;
        }
        else if (renderer is MeshRenderer)
        {
            return ((MeshRenderer)renderer).GetComponent<MeshFilter>().sharedMesh;
        }
        else
        {
            // Any other renderer type, such as a sprite or line renderer, throws instead of
            // returning null.
            throw new System.NotSupportedException();
        }

    }

    public static void AssignSharedMesh(this Renderer renderer, Mesh newSharedMesh)
    {
        if (renderer is SkinnedMeshRenderer)
        {
            ((SkinnedMeshRenderer)renderer).sharedMesh = newSharedMesh;
        }
        else if (renderer is MeshRenderer)
        {
            ((MeshRenderer)renderer).GetComponent<MeshFilter>().sharedMesh = newSharedMesh;
        }
        else
        {
            throw new System.NotSupportedException();
        }

    }
}
