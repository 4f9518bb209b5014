/*
 * Copies values from a per-scene settings asset into the scene's graphics singletons on Start, and
 * in edit mode as well because of ExecuteInEditMode. It sets fog, light probe and shadow offsets,
 * bloom, planar reflection, LUT textures, point light strength, character LOD and the dynamic
 * resolution inputs. The environment manager, post-process framework and planar reflection
 * renderer are checked before use. The other singletons are used directly, so they must already
 * exist when Start runs.
 */
using UnityEngine;
using CALDAREX;

[ExecuteInEditMode]
public class C4PerSceneSettingManager : MonoBehaviour {

    public C4PerSceneSettingScriptableObject sceneSetting;
	// Use this for initialization
	void Start () {
        ApplyPerSceneSettingToScene();
    }

    void ApplyPerSceneSettingToScene() {
        // Without an asset nothing is applied and no singleton is touched.
        if (sceneSetting == null) {
            Debug.Log("No perSceneSetting assigned, abort!");
            return;
        }
        var enviManager = CSingleton<C4_EnviromentGraphicsManager>.Instance;
        if (enviManager) {
            enviManager.globalFogColor = sceneSetting.fogColor;
            enviManager.globalFogStart = sceneSetting.fogStart;
            enviManager.globalFogEnd = sceneSetting.fogEnd;
            enviManager.shouldExtendFogEndIfCameraZoomOut = sceneSetting.shouldExtendFogEndIfCameraZoomOut;
            enviManager.zoomLevelThresholdToStartExtendFogEnd = sceneSetting.zoomLevelThresholdToStartExtendFogEnd;
            enviManager.totalExtendFogEndAmountIfCameraFullyZoomOut = sceneSetting.totalExtendFogEndAmountIfCameraFullyZoomOut;
            enviManager.globalLightProbeStrength = sceneSetting.lightProbeStrength;
            enviManager.globalTexturedShadowLerpOffset = sceneSetting.pencilShadowIntensityOffset;
        }
        else {
            Debug.LogWarning("C4_EnviromentGraphicsManager not found in scene");
        }
        var c4PostProecssManager = CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript;
        var c4BloomManager_ue4 = CSingleton<C4BloomDepthRTRenderer>.Instance;

        // The bloom values go to C4BloomDepthRTRenderer, but they are written only when the
        // post-process framework reference exists.
        if (c4PostProecssManager) {

            c4BloomManager_ue4.bloomIntensity = (sceneSetting.UE4_bloomIntensity);
            c4BloomManager_ue4.bloomSoftness = sceneSetting.UE4_bloomSoftness;
            c4BloomManager_ue4.sceneNeedExtractFromMainRTIntoBloomBuffer = sceneSetting.needThersholdExtractionFromMainRT;
            c4BloomManager_ue4.forceCurrentSceneToAlwaysRenderLDRExtractionIfBloomIsAllowed = sceneSetting.forceAlwaysRenderLDRExtractionIfBloomIsAllowed;
            c4BloomManager_ue4.extractFromLDRBloomThreshold = sceneSetting.UE4_extractionLDRThreshold;
            c4BloomManager_ue4.extractFromLDRBloomIntensity = sceneSetting.UE4_extractionLDRIntensity;
            c4BloomManager_ue4.useUE4BloomBlur = sceneSetting.useUE4BloomBlur;
            // Upsample color is a strength times a tint; factor 0.5 with tint (1,0.8,0.6,1) gives
            // (0.5,0.4,0.3,0.5).
            c4BloomManager_ue4.UE4_upsampleAddFactorColorFromLessBlurrySource = (sceneSetting.UE4_upsampleAddFactorFromLessBlurrySource * sceneSetting.UE4_upsampleAddFactorTintColorFromLessBlurrySource);
            c4BloomManager_ue4.UE4_upsampleAddFactorColorFromMoreBlurrySource = (sceneSetting.UE4_upsampleAddFactorFromMoreBlurrySource * sceneSetting.UE4_upsampleAddFactorTintColorFromMoreBlurrySource);
            c4BloomManager_ue4.UE4_upsampleBlurSizeMultiplierOfLessBlurrySource = sceneSetting.UE4_upsampleBlurSizeMultiplierOfLessBlurrySource;
            c4BloomManager_ue4.UE4_upsampleBlurSizeMultiplierOfMoreBlurrySource = sceneSetting.UE4_upsampleBlurSizeMultiplierOfMoreBlurrySource;
        }
        else {
            Debug.LogWarning("C4GeneralPostProcessFramework not found in scene");
        }
        var c4PlanarReflection = CSingleton<C4PlanarReflectionRender>.Instance;
        if (c4PlanarReflection) {
            // Reflection settings apply only if the planar reflection singleton exists; otherwise
            // they are skipped without a warning.
            c4PlanarReflection.sceneNeedPlanarReflection = sceneSetting.alwaysNeedPlanarReflection;

            c4PlanarReflection.planarReflectionCamera.clearFlags = sceneSetting.planarReflectionCameraClearFlags;
            c4PlanarReflection.planarReflectionCameraClearColor = sceneSetting.planarReflectionCameraClearColor;
            c4PlanarReflection.planarReflectionWorldY = sceneSetting.planarReflectionWorldY;
            c4PlanarReflection.planarReflectionHeightFadeColor = sceneSetting.planarReflectionHeightFadeOutColor;
            c4PlanarReflection.planarReflectionheightFadeMaxHeight = sceneSetting.planarReflectionHeightFadeMaxHeight;
            c4PlanarReflection.planarReflectionLightProbeDynamicTintColor = sceneSetting.planarReflectionLightProbeDynamicTintColor;
            c4PlanarReflection.planarReflectionStaticEnviWorldYStretchPowerCoeff = sceneSetting.planarReflectionStaticEnviWorldYStretchPowerCoeff;
        }
        // From here on each singleton is used without a presence check, so all of them must exist.
        CSingleton<C4_PostProcessManager>.Instance.postprocessMaterialScript.constantSceneLUT2D = sceneSetting.finalFullScreenLutTexture;
        CSingleton<C4_PostProcessManager>.Instance.postprocessMaterialScript.constantSceneLUTLerpPercentage = sceneSetting.finalFullScreenLutTexUsePercentage;
        // The same surface LUT texture feeds both environment and character shaders, each with its
        // own use percentage.
        CSingleton<C4_EnviromentGraphicsManager>.Instance.EnviShaderBaseColorLut = sceneSetting.surfaceLutTexture;
        CSingleton<C4_EnviromentGraphicsManager>.Instance.EnviShaderBaseColorLutUsePercentage = sceneSetting.surfaceLutAffectEnviPercentage;
        CSingleton<C4_CharGraphicsManager>.Instance.CharShaderBaseColorLut = sceneSetting.surfaceLutTexture;
        CSingleton<C4_CharGraphicsManager>.Instance.CharShaderBaseColorLutUsePercentage = sceneSetting.surfaceLutAffectCharPercentage;


        CSingleton<C4VertexPointLightManager>.Instance.globalPointLightMultiplier= sceneSetting.globalPointLightIntensityMultiplier;

        var v7Manager = CSingleton<C4_CharGraphicsManager>.Instance;
        v7Manager.enableCharLOD = sceneSetting.enableCharLOD;

        // These feed C4DynamicResolutionManager.UpdateScaleValueNow: the flag turns the 0.88 bloom
        // reduction on or off, and the multipliers scale x and y before the 0.5 floor.
        CSingleton<C4DynamicResolutionManager>.Instance.shouldReduceResolutionWhenBloomEnable = sceneSetting.shouldReduceResolutionWhenBloomEnable;
        CSingleton<C4DynamicResolutionManager>.Instance.dynamicResolutionFinalMultiplierX = sceneSetting.dynamicResolutionFinalMultiplierX;
        CSingleton<C4DynamicResolutionManager>.Instance.dynamicResolutionFinalMultiplierY = sceneSetting.dynamicResolutionFinalMultiplierY;
    }
}
