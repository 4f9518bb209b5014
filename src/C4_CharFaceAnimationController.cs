using UnityEngine;

/// <summary>
/// Swaps the face texture (_FaceTex) on the character material. The face the material had before
/// the first override is kept and put back by resetFace.
/// </summary>
public class C4_CharFaceAnimationController : MonoBehaviour
{
    [Header("will try to find in same transform if null")]
    public Renderer faceRenderer;

    const string FaceTexPropertyName = "_FaceTex";

    Texture defaultFace;
    bool isFaceOverridden = false;

    public void overrideFace(Texture2D face)
    {
        if (!faceRenderer)
        {
            faceRenderer = GetComponent<Renderer>();
        }
        // Renderer.material is the per-renderer instance, so other units sharing the material
        // keep their faces.
        if (!isFaceOverridden)
        {
            defaultFace = faceRenderer.material.GetTexture(FaceTexPropertyName);
            isFaceOverridden = true;
        }
        faceRenderer.material.SetTexture(FaceTexPropertyName, face);
    }

    public void resetFace()
    {
        if (!isFaceOverridden)
        {
            return;
        }
        faceRenderer.material.SetTexture(FaceTexPropertyName, defaultFace);
        isFaceOverridden = false;
    }
}
