/*
 * Stores one scene's rendering settings as a ScriptableObject asset, created from the asset menu
 * entry the CreateAssetMenu attribute adds. The class has no methods, so every value here only
 * takes effect where other code reads it. Fields are grouped under inspector headers for fog,
 * pencil shadow, planar reflection, light probe, bloom, color correction, point lights, character
 * LOD and dynamic resolution. Range attributes only limit the inspector sliders; values assigned
 * from code are not clamped.
 */
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(fileName = "ZOSceneSetting", menuName = "ZOSceneSetting", order = 1)]
public class C4PerSceneSettingScriptableObject : ScriptableObject
{
    /// <summary>
    /// Sits above the Fog header and has no initializer, so it starts at 0 in a new asset.
    /// </summary>
    [Range(0, 1)]
    public float zoomLevelThresholdToStartExtendFogEnd;

    [Header("Fog")]
    [Tooltip("legacy, do nth")]
    public bool enableFog = true;
    public Color fogColor = Color.gray;
    [Range(0.0f, 20.0f)]
    public float fogStart = 7;
    /// <summary>
    /// The fogStart and fogEnd sliders overlap between 1 and 20, and nothing here orders them, so
    /// fogStart can be set above fogEnd.
    /// </summary>
    [Range(1.0f, 40.0f)]
    public float fogEnd = 14;

    public bool shouldExtendFogEndIfCameraZoomOut = true;

    [Range(1.0f, 40.0f)]
    public float totalExtendFogEndAmountIfCameraFullyZoomOut = 20;

    [Header("Pencil shadow")]
    [Range(-1, 1)]
    public float pencilShadowIntensityOffset = 0;

    [Header("PlanarReflection")]
    public bool alwaysNeedPlanarReflection = false;

    [Header("LightProbe")]
    [Range(0, 1)]
    public float lightProbeStrength = 0.5f;

    /// <summary>
    /// No new Header precedes these planar reflection camera fields, so the inspector shows them
    /// under the LightProbe heading.
    /// </summary>
    public CameraClearFlags planarReflectionCameraClearFlags = CameraClearFlags.SolidColor;
    public Color planarReflectionCameraClearColor = Color.black;
    public Color planarReflectionHeightFadeOutColor = Color.black;
    [Range(0.5f, 8)]
    public float planarReflectionHeightFadeMaxHeight = 8;
    public Color planarReflectionLightProbeDynamicTintColor = Color.white;
    [Range(1, 2)]
    public float planarReflectionStaticEnviWorldYStretchPowerCoeff = 1.5f;
    [Range(-1, 1)]
    public float planarReflectionWorldY = -0.012f;

    [Header("old Bloom")]
    [Range(0, 3)]
    public float bloomIntensity = 1.5f;
    [Range(0,10)]
    public float bloomSoftness = 2;

    


    [Range(0, 1)]
    public float extractionLDRThreshold = 0.75f;
    [Range(0, 4)]
    public float extractionLDRIntensity = 1.0f;
    /// <summary>
    /// Each new asset gets its own three-entry array, but the inspector can resize it, so readers
    /// should not assume a length of three.
    /// </summary>
    [Tooltip("default = 0.5,1.5,2.5")]
    public float[] bloomSeparableBlurOffsets = new float[] { 0.5f, 1.5f, 2.5f };

    [Space(5)]
    public bool needThersholdExtractionFromMainRT = false;

    public bool forceAlwaysRenderLDRExtractionIfBloomIsAllowed = false;

    [Header("UE4 Bloom")]
    public bool useUE4BloomBlur = true;

    public float UE4_bloomIntensity = 1.25f;
    public float UE4_bloomSoftness = 2;

    [Space(1)]
    public float UE4_extractionLDRThreshold = 0.75f;
    public float UE4_extractionLDRIntensity = 0.25f;

    [Space(1)]
    public float UE4_upsampleAddFactorFromLessBlurrySource = 2;
    public Color UE4_upsampleAddFactorTintColorFromLessBlurrySource = Color.white;
    public float UE4_upsampleBlurSizeMultiplierOfLessBlurrySource = 2;

    [Space(1)]
    public float UE4_upsampleAddFactorFromMoreBlurrySource = 1.5f;
    public Color UE4_upsampleAddFactorTintColorFromMoreBlurrySource = Color.white;
    public float UE4_upsampleBlurSizeMultiplierOfMoreBlurrySource = 0.6666666f;

    /// <summary>
    /// Both LUT textures default to null until one is assigned in the asset.
    /// </summary>
    [Header("Color correction")]
    public Texture2D finalFullScreenLutTexture;
    [Range(0, 1)]
    public float finalFullScreenLutTexUsePercentage = 1;

    [Space(5)]
    public Texture2D surfaceLutTexture;
    [Range(0, 1)]
    public float surfaceLutAffectEnviPercentage = 1;
    [Range(0, 1)]
    public float surfaceLutAffectCharPercentage = 0.5f;

    [Header("Point light intensity")]
    public float globalPointLightIntensityMultiplier = 1;

    [Header("Char Lod")]
    public bool enableCharLOD = true;

    [Header("Dynamic resolution")]
    public bool shouldReduceResolutionWhenBloomEnable = true;
    /// <summary>
    /// The X and Y multipliers are separate fields, so they can be set to different values.
    /// </summary>
    [Range(0.1f, 2)]
    public float dynamicResolutionFinalMultiplierX = 1;
    [Range(0.1f, 2)]
    public float dynamicResolutionFinalMultiplierY = 1;

}
