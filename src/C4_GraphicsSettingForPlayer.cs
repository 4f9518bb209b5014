/*
 * Owns the player's graphics quality choice and turns it into live engine and renderer settings. A
 * choice is a master preset enum plus an abstract settings cache. For any master preset other than
 * Custom, the cache is refilled from masterPresetList, and its resolution and misc fields then
 * index overallResolutionPresetList and overallGraphicsQualityPresetList to get concrete values.
 * Awake loads the saved choice through CPlayerSetting.GraphicsSetting and applies it. The UI path
 * sets, applies and then saves, so whatever the apply step rewrites in the cache is what gets
 * saved. Scene components are reached through singleton lookups that are cached on first use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using CALDAREX;

public class C4_GraphicsSettingForPlayer : CSingleton<C4_GraphicsSettingForPlayer> {

    /// <summary>
    /// For every value before Custom, the ordinal indexes masterPresetList, so High (4) reads entry
    /// 4. Custom is never used as an index, because the apply step checks for it first.
    /// </summary>
    public enum MasterQualityPreset {
        Fastest,
        VeryFast,
        Fast,
        Standard,
        High,
        VeryHigh,
        Highest,
        RealHighest,
        Custom
    }
    /// <summary>
    /// The ordinal indexes overallGraphicsQualityPresetList, so that list needs one entry for each
    /// of these eight values, in this order.
    /// </summary>
    public enum MiscQualityPreset {
        Fastest,
        VeryFast,
        Fast,
        Standard,
        High,
        VeryHigh,
        Highest,
        RealHighest
    }

    /// <summary>
    /// The ordinal indexes overallResolutionPresetList in the same way, so Standard (3) reads entry
    /// 3.
    /// </summary>
    public enum OverallResolutionPreset {
        Fastest,
        VeryFast,
        Fast,
        Standard,
        High,
        VeryHigh,
        Highest,
        RealHighest
    }

    bool _shouldForce60Fps = false;
    /// <summary>
    /// Turns a 30 FPS cap from the current settings into 60, but not the always-force-30 flag. The
    /// early return skips SetFps when the value is unchanged; a real change reapplies
    /// Application.targetFrameRate at once.
    /// </summary>
    public bool ShouldForce60Fps {
        get { return _shouldForce60Fps; }
        set {
            if (_shouldForce60Fps == value) {
                return;
            }
            _shouldForce60Fps = value;
            SetFps();
        }
    }

    bool _shouldForceHighestBoneCountForSkinninfBlendWeight = false;
    /// <summary>
    /// Unlike ShouldForce60Fps, setting this reapplies nothing. QualitySettings.blendWeights only
    /// picks it up the next time ApplyMiscQualityPreset runs updateSkiingBlendWeight.
    /// </summary>
    public bool ShouldForceHighestBoneCountForSkinninfBlendWeight {
        get { return _shouldForceHighestBoneCountForSkinninfBlendWeight; }
        set {
            _shouldForceHighestBoneCountForSkinninfBlendWeight = value;
            Debug.Log("ShouldForceHighestBoneCountForSkinninfBlendWeight turned " + (_shouldForceHighestBoneCountForSkinninfBlendWeight ? "on" : "off"));
        }
    }



    //*** complete local as whole public interface functions
    public MasterQualityPreset GetCurrent_MasterQualityPreset() {
        return _currentMasterQualityPresetCache;
    }
    /// <summary>
    /// Returns the live cache object itself, so a caller that edits it changes what the next apply
    /// and save use.
    /// </summary>
    public C4MasterAbstractGraphicsSettingPreset GetCurrent_C4MasterAbstractGraphicsSettingPreset() {
        return _currentFullAbstractCustomSettingCache;
    }
    /// <summary>
    /// newCustomQualityPreset is read only when newQualityPreset is Custom, and is then copied into
    /// the cache. Otherwise it may be null, because the apply step refills the cache from
    /// masterPresetList. Apply runs before save, so values the apply step adjusts, such as MSAA X8
    /// becoming X4, are the ones written to disk.
    /// </summary>
    public void SetAndSaveToTargetQualityPresetByUI(MasterQualityPreset newQualityPreset, C4MasterAbstractGraphicsSettingPreset newCustomQualityPreset) {
        _currentMasterQualityPresetCache = newQualityPreset;
        if (newQualityPreset == MasterQualityPreset.Custom) {
            _currentFullAbstractCustomSettingCache.CopyFrom(newCustomQualityPreset);
        }
        internalApplySelfSettingCacheToRealGame();
        SaveFromAllCurrentCacheToDisk();
    }

    MasterQualityPreset _recommandedDefault;
    public MasterQualityPreset RecommandedDefault {
        get { return _recommandedDefault; }
        private set { _recommandedDefault = value; }
    }


    /// <summary>
    /// The null custom argument is never read, because UpdateRecommandedDefaultPreset only picks
    /// Standard, High, VeryFast or Fastest, never Custom.
    /// </summary>
    public void ResetToDefaultQualityPresetByUI() {
        Debug.Log("reset all graphics setting to default");
        UpdateRecommandedDefaultPreset();

        SetAndSaveToTargetQualityPresetByUI(RecommandedDefault, null);
    }

    /// <summary>
    /// The checks run in order and each match overwrites the one before, so the last matching check
    /// wins. A GraphicsDeviceType.Metal device reporting 512 MB of system memory goes to High, then
    /// VeryFast. Any device with graphicsShaderLevel below 30 ends at Fastest, whatever the earlier
    /// checks chose.
    /// </summary>
    void UpdateRecommandedDefaultPreset() {
        RecommandedDefault = MasterQualityPreset.Standard;

        if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.Metal) {
            RecommandedDefault = MasterQualityPreset.High;
            Debug.Log("GraphicsDeviceType.Metal, set RecommandedDefaultPreset to " + RecommandedDefault);
        }

        if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGLES2) {
            RecommandedDefault = MasterQualityPreset.VeryFast;
            Debug.Log("GraphicsDeviceType.OpenGLES2, set RecommandedDefaultPreset to " + RecommandedDefault);
        }

        if (SystemInfo.graphicsShaderLevel == 30) {
            RecommandedDefault = MasterQualityPreset.VeryFast;
            Debug.Log("graphicsShaderLevel == 30, set RecommandedDefaultPreset to " + RecommandedDefault);
        }

        if (SystemInfo.systemMemorySize <= 513) {
            RecommandedDefault = MasterQualityPreset.VeryFast;
            Debug.Log("systemMemorySize <= 513, set RecommandedDefaultPreset to " + RecommandedDefault);
        }

        if (SystemInfo.graphicsMemorySize <= 129) {
            RecommandedDefault = MasterQualityPreset.VeryFast;
            Debug.Log("graphicsMemorySize <= 129, set RecommandedDefaultPreset to " + RecommandedDefault);
        }

        if (SystemInfo.graphicsShaderLevel < 30) {
            RecommandedDefault = MasterQualityPreset.Fastest;
            Debug.Log("graphicsShaderLevel < 30, set RecommandedDefaultPreset to " + RecommandedDefault);
        }

        Debug.Log("finally set RecommandedDefaultPreset to " + RecommandedDefault);
    }

    /// <summary>
    /// The original screen size must be captured before the first load, because applying settings
    /// calls Screen.SetResolution and Screen.width/height then return the scaled size. It is
    /// captured once a session: every scene holds its own copy of this script, and a later copy
    /// would see the size the first one set. The cache asset must also exist before loading
    /// writes into it.
    /// </summary>
    void Awake() {
        // Runs on every Awake before loading, so RecommandedDefault is filled in even when the
        // saved preset is the one applied.
        UpdateRecommandedDefaultPreset();

        if (originalScreenHeight == 0) {
            originalScreenWidth = Screen.width;
            originalScreenHeight = Screen.height;
            // Float division keeps the ratio: 1920x1080 gives about 1.778, which
            // SetScreenResolutionBetween720p_1080p multiplies by each new height.
            originalScreenAspect = (float)originalScreenWidth / (float)originalScreenHeight;
        }
        Debug.Log("Original Resolution = " + originalScreenWidth + "x" + originalScreenHeight);

        if (!_currentFullAbstractCustomSettingCache) {
            _currentFullAbstractCustomSettingCache = ScriptableObject.CreateInstance<C4MasterAbstractGraphicsSettingPreset>();
        }

        LoadFromDiskToAllCurrentCacheAndApply();
    }



    //*** Block 01 Master Graphics Preset Related
    [Header("internal")]
    public List<C4MasterAbstractGraphicsSettingPreset> masterPresetList; // should both Exclude Custom enum, which is private only
    /// <summary>
    /// Indexed by MiscQualityPreset ordinal; overallResolutionPresetList below is indexed by
    /// OverallResolutionPreset ordinal.
    /// </summary>
    public List<C4GraphicsSettingPreset> overallGraphicsQualityPresetList;
    public List<C4OverallResolutionPreset> overallResolutionPresetList;

    MasterQualityPreset _currentMasterQualityPresetCache;
    /// <summary>
    /// This is the single working copy of the abstract settings, whichever preset is chosen. The
    /// apply step reads from it and save writes it out; Awake creates it before loading writes into
    /// it.
    /// </summary>
    C4MasterAbstractGraphicsSettingPreset _currentFullAbstractCustomSettingCache;

    /// <summary>
    /// Order matters here. The cache is refilled from the master preset first, because SetFps and
    /// the resolution, MSAA and misc steps all read it. For a non-Custom preset, the list entry is
    /// copied over the cache on top of any values just loaded from disk.
    /// </summary>
    void internalApplySelfSettingCacheToRealGame() {
        if (_currentMasterQualityPresetCache != MasterQualityPreset.Custom) {
            var correspondingPresetIndex = (int)_currentMasterQualityPresetCache;
            var currentMasterPreset = masterPresetList[correspondingPresetIndex];
            _currentFullAbstractCustomSettingCache.CopyFrom(currentMasterPreset);
        }
        SetFps();

        // convert abstract to real value
        var currentOverallResolution = overallResolutionPresetList[(int)_currentFullAbstractCustomSettingCache.resolution];
        // Screen size and main RT scale both come from the resolution list entry chosen by the
        // cache's resolution ordinal.
        SetScreenResolutionBetween720p_1080p(currentOverallResolution.screenResolutionLerp_720to1080p);
        GeneralPostProcessFramework.mainRTScale = currentOverallResolution.mainRTResolution;


        // treat _x8 in mobile as _x4
        if (_currentFullAbstractCustomSettingCache.MSAA == C4_MSAA_Manager.MSAAQuality.X8) {
            Debug.Log("treat x8 as x4 in mobile");
            _currentFullAbstractCustomSettingCache.MSAA = C4_MSAA_Manager.MSAAQuality.X4;
        }

        // If the device name contains the matched substring in either capitalization, X2 is raised
        // to X4; every other level passes through unchanged.
        if (SystemInfo.graphicsDeviceName.Contains("Mali") || SystemInfo.graphicsDeviceName.Contains("mali")) {
            if (_currentFullAbstractCustomSettingCache.MSAA == C4_MSAA_Manager.MSAAQuality.X2) {
                Debug.Log("force x4 MSAA in Mali GPU");
                _currentFullAbstractCustomSettingCache.MSAA = C4_MSAA_Manager.MSAAQuality.X4;
            }
        }

        CSingleton<C4_MSAA_Manager>.Instance.MSAAQualitySetting = _currentFullAbstractCustomSettingCache.MSAA;

        CSingleton<C4DynamicResolutionManager>.Instance.ShouldApplyAutoDynamicResolution = _currentFullAbstractCustomSettingCache.allowDynamicResolution;
        Debug.Log(" Set C4DynamicResolutionManager.ShouldApplyAutoDynamicResolution = " + CSingleton<C4DynamicResolutionManager>.Instance.ShouldApplyAutoDynamicResolution);

        var miscPresetAbstract = _currentFullAbstractCustomSettingCache.miscQualityPreset;
        var miscPresetReal = overallGraphicsQualityPresetList[(int)miscPresetAbstract];
        ApplyMiscQualityPreset(miscPresetReal);
    }


    /// <summary>
    /// Mathf.Lerp clamps lerp01 to 0..1, so the target height is 720..1080. It is capped at the
    /// session's original height and truncated, and the width keeps the original aspect. With an
    /// original 2000x1000 screen, lerp01 0.5 gives 900 and so 1800x900, while lerp01 1 gives 1080,
    /// capped to 1000, and so 2000x1000. The switch is fullscreen and takes effect after the
    /// current frame, so the second log can still show the old size.
    /// </summary>
    void SetScreenResolutionBetween720p_1080p(float lerp01) {
        var minimumVideoHeight = Mathf.Min(Mathf.Lerp(720, 1080, lerp01), originalScreenHeight); // max no go higher than original
        var newHeight = (int)minimumVideoHeight;
        var newWidth = (int)(newHeight * originalScreenAspect);
        Debug.Log("Calculated new screen resolution to set = " + newWidth + "x" + newHeight);

        Screen.SetResolution(newWidth, newHeight, true);
        Debug.Log("After set, current Screen.Resolution = " + Screen.width + "x" + Screen.height);
    }

    void SetFps() {
        QualitySettings.vSyncCount = 0;       // fps cannot be set to > 60 if vsync > 0. Force vsync off REDUNDENT, but keep here to notify. Refer https:docs.unity3d.com/ScriptReference/QualitySettings-vSyncCount.html        

        // Called from the apply step and from the ShouldForce60Fps setter, so it always reads
        // whatever the cache holds at that moment.
        Application.targetFrameRate = GetCurrentTargetFps();
    }


    /// <summary>
    /// If shouldCap30FPS is true the result is 30, unless ShouldForce60Fps is on, which turns it
    /// into 60. If internalFinalAlwaysForce30FPSNoMatterWhatCondition is true the result is 30
    /// regardless of both. Every other case gives 60.
    /// </summary>
    public int GetCurrentTargetFps() {
        var originalShouldUse30 = _currentFullAbstractCustomSettingCache.shouldCap30FPS;
        var mutatedShouldUse30 = originalShouldUse30;
        if (originalShouldUse30 && ShouldForce60Fps) {
            mutatedShouldUse30 = false;
        }
        if (_currentFullAbstractCustomSettingCache.internalFinalAlwaysForce30FPSNoMatterWhatCondition) {
            mutatedShouldUse30 = true;
        }
        var ans = mutatedShouldUse30 ? 30 : 60;
        return ans;
    }

    void updateSkiingBlendWeight(C4GraphicsSettingPreset setting) {
        QualitySettings.blendWeights = _shouldForceHighestBoneCountForSkinninfBlendWeight ? BlendWeights.FourBones : setting.blendWeights;
    }


    // read from memory (json) --> interpert memoty to 'target settings' -> assign 'target settings' to (abstraction) -> assign abstraction to real value
    void SaveFromAllCurrentCacheToDisk() {
        Debug.Log("Save all current abstract graphics setting to disk");
        CPlayerSetting.GraphicsSetting.MasterQualityPreset = _currentMasterQualityPresetCache;
        CPlayerSetting.GraphicsSetting.OverallResolutionPreset = _currentFullAbstractCustomSettingCache.resolution;
        CPlayerSetting.GraphicsSetting.ShouldCap30Fps = _currentFullAbstractCustomSettingCache.shouldCap30FPS;
        CPlayerSetting.GraphicsSetting.MSAA = _currentFullAbstractCustomSettingCache.MSAA;
        CPlayerSetting.GraphicsSetting.MiscQualityPreset = _currentFullAbstractCustomSettingCache.miscQualityPreset;
    }

    /// <summary>
    /// Reads back the same five values that SaveFromAllCurrentCacheToDisk writes, into the same
    /// cache fields, and then runs the full apply step.
    /// </summary>
    void LoadFromDiskToAllCurrentCacheAndApply() {
        Debug.Log("start Load graphics setting to all current cache from disk");
        _currentMasterQualityPresetCache = CPlayerSetting.GraphicsSetting.MasterQualityPreset;
        Debug.Log("Loaded _currentMasterQualityPresetCache = " + _currentMasterQualityPresetCache);

        _currentFullAbstractCustomSettingCache.resolution = CPlayerSetting.GraphicsSetting.OverallResolutionPreset;
        Debug.Log("Loaded _currentFullAbstractCustomSettingCache.resolution = " + _currentFullAbstractCustomSettingCache.resolution);
        _currentFullAbstractCustomSettingCache.shouldCap30FPS = CPlayerSetting.GraphicsSetting.ShouldCap30Fps;
        Debug.Log("Loaded _currentFullAbstractCustomSettingCache.shouldCap30FPS = " + _currentFullAbstractCustomSettingCache.shouldCap30FPS);
        _currentFullAbstractCustomSettingCache.MSAA = CPlayerSetting.GraphicsSetting.MSAA;
        Debug.Log("Loaded _currentFullAbstractCustomSettingCache.MSAA = " + _currentFullAbstractCustomSettingCache.MSAA);
        _currentFullAbstractCustomSettingCache.miscQualityPreset = CPlayerSetting.GraphicsSetting.MiscQualityPreset;
        Debug.Log("Loaded _currentFullAbstractCustomSettingCache.miscQualityPreset = " + _currentFullAbstractCustomSettingCache.miscQualityPreset);

        Debug.Log("update real game render using loaded setting");
        internalApplySelfSettingCacheToRealGame();
    }
    int convert_ShouldCap30FPSBool_ToRealFpsInt(bool shouldCap30Fps) {
        return shouldCap30Fps ? 30 : 60;
    }
    /// <summary>
    /// These do the same ordinal lookups that the apply step does inline, for example
    /// OverallResolutionPreset.Standard (3) reads overallResolutionPresetList[3].
    /// </summary>
    C4OverallResolutionPreset abstractToRealValue(OverallResolutionPreset resolution) {
        return overallResolutionPresetList[(int)resolution];
    }
    C4GraphicsSettingPreset abstractToRealValue(MiscQualityPreset qualityPreset) {
        return overallGraphicsQualityPresetList[(int)qualityPreset];
    }
    /// <summary>
    /// Pushes one misc preset onto the cached scene components and onto QualitySettings and Time.
    /// Each property getter used here may look up its singleton on first use.
    /// </summary>
    void ApplyMiscQualityPreset(C4GraphicsSettingPreset newMiscSetting) {
        CharGraphicsManager.RenderOutline = newMiscSetting.renderCharOutline;
        EnviGraphicsManager.RenderEnviromentOutline = newMiscSetting.renderEnviOutline;
        EnviGraphicsManager.useTexturedShadow = newMiscSetting.useTexturedShadow;
        // This runs after the preset value is assigned, so on OpenGLES2 textured shadow ends up
        // off whatever the preset says.
        if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGLES2) {
            Debug.Log("temp fix: disable _texturedShadow_ to prevent GLES2 use more than 8 interpulators in envi shader");
            EnviGraphicsManager.useTexturedShadow = false;
        }
        VertexPointLightManager.maximumVertexPointLightAllowed = newMiscSetting.maxVertexPointLightCount;

        DepthBlockRenderCaller.DepthBlockRenderChoice = newMiscSetting.depthBlockRenderOption;

        GeneralPostProcessFramework.togglePostProcess = newMiscSetting.togglePostProcess;
        PostProcessMaterialControl.maximumRadialBlurQuality = newMiscSetting.maxRadialBlurQuality;
        PostProcessScreenMeshScript.width = newMiscSetting.finalBlitMxNPlaneWidth;
        PostProcessScreenMeshScript.height = newMiscSetting.finalBlitMxNPlaneHeight;
        GeneralPostProcessFramework.allowRelyMainRTRendering = newMiscSetting.allowRelyMainRTRender;
        GeneralPostProcessFramework.mainRTCopyScale = newMiscSetting.mainRTCopyScale;
        GeneralPostProcessFramework.fastIgnoreDepthRenderLast = newMiscSetting.distortionRenderAfterFinalBlitIgnoreDepth;

        var bloomSetting = newMiscSetting.bloomQualityPreset;
        // A null bloom asset turns bloom off and leaves the renderer's other bloom fields at
        // whatever an earlier preset set. Planar reflection below follows the same pattern.
        BloomDepthRenderer.allowBloomRender = bloomSetting != null;
        if (BloomDepthRenderer.allowBloomRender) {
            BloomDepthRenderer.allowBloomRenderEvenOnlyUnlimitedTimeBloomObjectExist = bloomSetting.allowOnlyUnlimitedtimeBloomObject;
            BloomDepthRenderer.rawBloomRTForceRGBA32 = bloomSetting.bloomRTForceRGBA32;
            BloomDepthRenderer.rawBloomBufferDownScale = bloomSetting.rawBloomRTDownScale;
            BloomDepthRenderer.allowRenderLDRExtraction = bloomSetting.allowRenderLDRExtraction;

            BloomDepthRenderer.UE4BloomBlurPipelineStartWidth = bloomSetting.UE4BloomPipelineStartWidth;
            BloomDepthRenderer.UE4Bloom_NoBlurFastPath = bloomSetting.UE4Bloom_NoBlurFastPath;
            BloomDepthRenderer.UE4BloomFilterTreeHeightOffset = bloomSetting.UE4BloomFilterTreeHeightOffset;
            BloomDepthRenderer.UE4UpSampleIntensityCorrectionMul = bloomSetting.UE4UpSampleIntensityCorrectionMul;
        }

        var planarReflectionSetting = newMiscSetting.planarReflectionQualityPreset;
        PlanarReflectionRender.allowRenderPlanarReflection = planarReflectionSetting != null;
        if (PlanarReflectionRender.allowRenderPlanarReflection) {
            PlanarReflectionRender.planarReflectionDownSample = planarReflectionSetting.planarReflectionRTDownSample;
            PlanarReflectionRender.onlyRenderObjectWith_ContributeToPlanarReflectionBufferAlso = planarReflectionSetting.planarLimitRenderBySceneLayer;
            PlanarReflectionRender.planarRTMSAA = planarReflectionSetting.planarRTMSAA;
            PlanarReflectionRender.presetAllowSkipFrame = planarReflectionSetting.allowSkipFrame;
            PlanarReflectionRender.allowRefractSurfaceColor = planarReflectionSetting.allowRefractSurfaceColor;
        }

        QualitySettings.anisotropicFiltering = newMiscSetting.anisotropicFiltering;
        updateSkiingBlendWeight(newMiscSetting);
        QualitySettings.lodBias = newMiscSetting.lodBias;
        QualitySettings.billboardsFaceCameraPosition = newMiscSetting.billboardsFaceCameraPosition;

        // These are global engine settings, so the last misc preset applied decides the physics
        // step and delta time limits for every scene.
        Time.fixedDeltaTime = newMiscSetting.fixedTimestep;
        Time.maximumDeltaTime = newMiscSetting.maximumAllowedTimestep;
        Time.maximumParticleDeltaTime = newMiscSetting.maximumParticleTimestep;
    }

    /// <summary>
    /// Assigns fixed values that no preset changes: character shadow type, spring bones, the
    /// environment shader option, the bloom, post-process and planar reflection switches, full
    /// texture resolution through masterTextureLimit 0, and the screen-space sprite mask.
    /// </summary>
    void SetAllAlwaysLockedSetting_NoMatterPerformance() {
        CharGraphicsManager.CurrentShadowType = C4_CharGraphicsManager.ShadowType.CircularAlphaPlane;
        CharGraphicsManager.EnableSpringBones = true;

        EnviGraphicsManager._ShaderOption = C4_EnviromentGraphicsManager.ShaderOption.Normal;

        BloomDepthRenderer.allowRenderBloomObjectWithReplacementShaderCamera = true;
        BloomDepthRenderer.allowReRenderAllBloomOcculdersDepth = true;
        BloomDepthRenderer.allowRenderBloomFinalBlitApply = true;
        BloomDepthRenderer.rawBloomBufferScale = 1;
        BloomDepthRenderer.allowRenderContributeToBloomBufferObjects = true;

        PostProcessMaterialControl.allowColorCorrection = true;
        PostProcessMaterialControl.toggleVertexShockWave = true;
        PostProcessMaterialControl.enableRadialBlur = true;

        PlanarReflectionRender.planarReflectionAddStencilBuffer = false;
        PlanarReflectionRender.planarReflectionUseReplacementShader = true;
        PlanarReflectionRender.planarReflectionAllowDirectAdditionalRender_PlanarOnly = true;
        PlanarReflectionRender.planarReflectionAllowDirectAdditionalRender_PlanarReRender = true;

        QualitySettings.masterTextureLimit = 0;

        ScreenSpriteMaskController.SetScreenSpaceSpriteMaskOnOff(true);
    }


    //*** complete above always-lock graphics setting

    //*** complete private scene dependency cache
    C4_PostProcessManager _postProcessManager;
    /// <summary>
    /// Each getter here caches its instance on first use. Unity's overloaded bool test also treats
    /// a destroyed object as missing, so once the cached instance is destroyed, the next access
    /// looks it up again.
    /// </summary>
    C4_PostProcessManager PostProcessManager {
        get {
            if (!_postProcessManager) {
                _postProcessManager = CSingleton<C4_PostProcessManager>.Instance;
            }
            return _postProcessManager;
        }
    }

    C4_EnviromentGraphicsManager _enviGraphicsManager;
    C4_EnviromentGraphicsManager EnviGraphicsManager {
        get {
            if (!_enviGraphicsManager) {
                _enviGraphicsManager = CSingleton<C4_EnviromentGraphicsManager>.Instance;
            }
            return _enviGraphicsManager;
        }
    }

    C4ScreebSpaceSpriteMaskController _screenSpriteMaskController;
    C4ScreebSpaceSpriteMaskController ScreenSpriteMaskController {
        get {
            if (!_screenSpriteMaskController) {
                _screenSpriteMaskController = CSingleton<C4ScreebSpaceSpriteMaskController>.Instance;
            }
            return _screenSpriteMaskController;
        }
    }

    C4_CharGraphicsManager _charGraphicsManager;
    C4_CharGraphicsManager CharGraphicsManager {
        get {
            if (!_charGraphicsManager) {
                _charGraphicsManager = CSingleton<C4_CharGraphicsManager>.Instance;
            }
            return _charGraphicsManager;
        }
    }

    C4VertexPointLightManager _vertexPointLightManager;
    C4VertexPointLightManager VertexPointLightManager {
        get {
            if (!_vertexPointLightManager) {
                _vertexPointLightManager = CSingleton<C4VertexPointLightManager>.Instance;
            }
            return _vertexPointLightManager;
        }
    }

    C4DepthBlockRenderCommandBufferCaller _commandBufferAdditionalRender;
    C4DepthBlockRenderCommandBufferCaller DepthBlockRenderCaller {
        get {
            if (!_commandBufferAdditionalRender) {
                _commandBufferAdditionalRender = CSingleton<C4DepthBlockRenderCommandBufferCaller>.Instance;
            }
            return _commandBufferAdditionalRender;
        }
    }

    C4WSPostProcessMaterialControl _postProcessMaterialControl;
    /// <summary>
    /// Taken from a field of the post-process manager rather than from its own singleton, as are
    /// GeneralPostProcessFramework and PostProcessScreenMeshScript. If that field is still empty,
    /// every access reads it again.
    /// </summary>
    C4WSPostProcessMaterialControl PostProcessMaterialControl {
        get {
            if (!_postProcessMaterialControl) {
                _postProcessMaterialControl = PostProcessManager.postprocessMaterialScript;
            }
            return _postProcessMaterialControl;
        }
    }

    C4PlanarReflectionRender _planarReflectionRender;
    C4PlanarReflectionRender PlanarReflectionRender {
        get {
            if (!_planarReflectionRender) {
                _planarReflectionRender = CSingleton<C4PlanarReflectionRender>.Instance;
            }
            return _planarReflectionRender;
        }
    }

    C4GeneralPostProcessFramework _generalPostProcessFramework;
    C4GeneralPostProcessFramework GeneralPostProcessFramework {
        get {
            if (!_generalPostProcessFramework) {
                _generalPostProcessFramework = PostProcessManager.postprocesFrameworkScript;
            }
            return _generalPostProcessFramework;
        }
    }

    C4BloomDepthRTRenderer _bloomDepthRenderer;
    C4BloomDepthRTRenderer BloomDepthRenderer {
        get {
            if (!_bloomDepthRenderer) {
                _bloomDepthRenderer = CSingleton<C4BloomDepthRTRenderer>.Instance;
            }
            return _bloomDepthRenderer;
        }
    }

    C4PostProcessScreenAlignedPlane _postProcessScreenMeshScript;
    C4PostProcessScreenAlignedPlane PostProcessScreenMeshScript {
        get {
            if (!_postProcessScreenMeshScript) {
                _postProcessScreenMeshScript = PostProcessManager.postProcessScreenMeshScript;
            }
            return _postProcessScreenMeshScript;
        }
    }

    /// <summary>
    /// These are captured once a session, in the first Awake. All resolution changes scale from
    /// them, so repeated changes do not shrink the screen further each time.
    /// </summary>
    static int originalScreenWidth;
    /// <summary>
    /// Awake treats an originalScreenHeight of 0 as not captured yet.
    /// </summary>
    static int originalScreenHeight;
    static float originalScreenAspect;
}
