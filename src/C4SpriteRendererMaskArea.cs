/*
 * While enabled, swaps the areaToWrite renderer's material for a stencil-writing material and
 * restores the original on disable; Update copies writeValueToStencil into the material's _Stencil
 * property every frame.
 */
using UnityEngine;

public class C4SpriteRendererMaskArea : MonoBehaviour
{
    //inspector property
    public Renderer areaToWrite;

    [ReadOnly]
    [SerializeField]
    private Shader stencilWriteOnlyShader;
    public int writeValueToStencil = 77;
    private Material originalMaterial;
    private Material sharedStencilWriteMat;

    private void OnEnable()
    {
        if (!sharedStencilWriteMat)
        {
            // Created once per component and hidden from the hierarchy and scene saving.
            sharedStencilWriteMat = new Material(stencilWriteOnlyShader);
            sharedStencilWriteMat.hideFlags = HideFlags.HideAndDontSave;
        }

        originalMaterial = areaToWrite.sharedMaterial;
        areaToWrite.sharedMaterial = sharedStencilWriteMat;
    }

    private void OnDisable()
    {
        areaToWrite.sharedMaterial = originalMaterial;
    }

    void Update()
    {
        sharedStencilWriteMat.SetInt("_Stencil", writeValueToStencil);
    }
}
