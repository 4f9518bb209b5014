/*
 * Holds one entry of the misc quality list as an editor-created asset. When it is applied,
 * ApplyMiscQualityPreset pushes its values onto the character, environment, post-process, bloom
 * and planar reflection components and onto Unity's QualitySettings and Time.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ZOGraphicsSettingPreset", menuName = "ZOGraphicsSettingPreset", order = 1)]
public class C4GraphicsSettingPreset : ScriptableObject {

    [Tooltip("add pencil line to scene lightmap dark area")]
    public bool useTexturedShadow = false;

    public C4DepthBlockRenderCommandBufferCaller.DepthBlockRenderOption depthBlockRenderOption;
    public bool allowRelyMainRTRender;


    [Header("bloom")]
    public C4BloomQualityPreset bloomQualityPreset;

    [Header("Planar reflection")]
    public C4PlanarReflectionQualityPreset planarReflectionQualityPreset;

    [Header("Unity Quality Setting")]
    public AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Disable;
    public bool billboardsFaceCameraPosition = false;

    [Header("-------------big group of other setting as 1 big preset-------------")]

    [Space(30)]
    public bool renderCharOutline = true;
    public bool renderEnviOutline = true;
    [Range(4, 16)]
    public int maxVertexPointLightCount = 2;
    public bool renderFog = true;

    [Header("post process")]
    public bool togglePostProcess = true;
    public C4WSPostProcessMaterialControl.RadialBlurQuality maxRadialBlurQuality = C4WSPostProcessMaterialControl.RadialBlurQuality.x2;
    [Range(40, 120)]
    public int finalBlitMxNPlaneWidth = 40;
    [Range(23, 70)]
    public int finalBlitMxNPlaneHeight = 23;

    [Range(0.5f, 1)]
    public float mainRTCopyScale = 0.5f;
    public bool distortionRenderAfterFinalBlitIgnoreDepth = true;

    /// <summary>
    /// Replaced by FourBones whenever ShouldForceHighestBoneCountForSkinninfBlendWeight is on.
    /// </summary>
    public BlendWeights blendWeights = BlendWeights.OneBone;

    [Range(-5, 5)]
    public float lodBias = 0.3f;



    [Header("Time")]
    public float fixedTimestep = .02f;
    public float maximumAllowedTimestep = .3333333f;
    public float maximumParticleTimestep = .03f;
}
