/*
 * Marks the attached renderer's material for a bloom buffer pass by setting its C4Bloom override
 * tag, which a replacement-shader render can match on, and pushes the glow color every frame. The
 * tag value follows type. The texture glow case also assigns bloomTex and, when atlas info is set,
 * the inverse of the atlas scale and offset. Disabling the component removes the tag again.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class C4Bloom_AdditionalRenderToBloomBuffer : MonoBehaviour
{

    public enum Type
    {
        TransparentOcculder,
        OpauqeGlow,
        OpaqueTexturreGlow,
        TransparentGlow,
    }

    public Color bloomColor;
    public Texture bloomTex;
    public C4_StaticSceneObjAtlaScaleOffset atlaInfo;
    public Type type;

    const string replacementTag = "C4Bloom";

    private Renderer targetRenderer;

    private Material mat;
    private void Update()
    {

        if (!targetRenderer)
        {
            targetRenderer = GetComponent<Renderer>();
        }

        // Renderer.material returns the renderer's own material instance, so the tag and
        // properties set here affect only this renderer.
        if (mat != targetRenderer.material)
        {
            mat = targetRenderer.material;
        }

        if (mat)
        {
            switch (type)
            {
                case Type.TransparentOcculder:
                    mat.SetOverrideTag(replacementTag, "UnlitTransparentGlowOcculder");
                    break;
                case Type.OpauqeGlow:
                    mat.SetOverrideTag(replacementTag, "UnlitColor");
                    break;
                case Type.OpaqueTexturreGlow:
                    mat.SetOverrideTag(replacementTag, "UnlitTexture");
                    mat.SetTexture("_AlphaBlendGlowTex", bloomTex);
                    if (atlaInfo)
                    {
                        // Inverts the atlas placement so atlas UVs map back onto the whole glow
                        // texture. For example, scale (0.5, 0.5) and offset (0.25, 0) give scale
                        // (2, 2) and offset (-0.5, 0), which turns atlas u 0.25..0.75 into 0..1.
                        mat.SetTextureOffset("_AlphaBlendGlowTex", new Vector2(-atlaInfo.offsetInAtla.x / atlaInfo.scaleInAtla.x, -atlaInfo.offsetInAtla.y / atlaInfo.scaleInAtla.y));
                        mat.SetTextureScale("_AlphaBlendGlowTex",new Vector2(1/atlaInfo.scaleInAtla.x, 1 / atlaInfo.scaleInAtla.y));
                    }
                    
                    break;
                case Type.TransparentGlow:
                    mat.SetOverrideTag(replacementTag, "UnlitTransparentGlow");
                    break;
                default:
                    break;
            }
            mat.SetColor("_AlphaBlendGlowColor", bloomColor);
        }


    }

    private void OnDisable()
    {
        if (mat)
        {
            // An empty value removes the override, so the material falls back to whatever tag its
            // shader declares.
            mat.SetOverrideTag(replacementTag, string.Empty);
        }
    }
}
