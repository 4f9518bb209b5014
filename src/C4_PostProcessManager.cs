using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Both required components are fetched in Awake, so they must sit on the same GameObject.
/// </summary>
[RequireComponent(typeof(C4GeneralPostProcessFramework))]
[RequireComponent(typeof(C4WSPostProcessMaterialControl))]
[ExecuteInEditMode]
public class C4_PostProcessManager : CSingleton<C4_PostProcessManager> {

    public C4GeneralPostProcessFramework postprocesFrameworkScript;
    public C4WSPostProcessMaterialControl postprocessMaterialScript;
    public C4PlanarReflectionRender planarReflectionScript;
    public C4MiscParticleTriggerEffectManager miscParticleTriggerEffectManager;
    public C4PostProcessScreenAlignedPlane postProcessScreenMeshScript;

    /*---public methods---*/
    public void ToggleWholePostProcess(bool shouldTurnOn) {
        postprocesFrameworkScript.togglePostProcess = shouldTurnOn;
    }
    public void ToggleCopyMainRT(bool shouldTurnOn) {
        postprocesFrameworkScript.allowRelyMainRTRendering = shouldTurnOn;
    }
    #region command receiver
    public void Toggle3DColorCorrection(bool shouldTurnOn) {
        postprocessMaterialScript.allowColorCorrection = shouldTurnOn;
    }
    /// <summary>
    /// The shock wave only shows when SetVertexShockWave has enabled the MxN plane final blit.
    /// </summary>
    public void CreateScreenSpaceVertexShockWave(Vector3 worldPos, C4WSPostProcessMaterialControl.ShockWaveDataSet shockWaveDataSet) {
        postprocessMaterialScript.CreateShockWave(worldPos,shockWaveDataSet);
    }
    public void CreateRadialBlur(Vector3 worldPos,
        C4WSPostProcessMaterialControl.RadialBlurDataSet radialBlurDataSet
    ) {
        // Passing true lets this call reset the default radial blur, so the requested blur
        // overrides it even at a lower power.
        postprocessMaterialScript.CreateRadialBlur( worldPos,
             radialBlurDataSet,
             true//allow default radial blur work, will reset default radial blur, only if scene requested a radial blur
             //if we always allow default work, the default work (if not reset) will cover up our work even input target power level is less than current default power
             //this will make UX looks bad
             //if we only work when scene requested radial blur, our work will always override the default work, that solves the problem above
             //however, if scene do not call any other radial blur, only our blur work will fire, that's why this braces explains
            );
    }
    public void Create3DLUTColorCorrection(Texture2D target3DLUTTexture, AnimationCurve normalizedLerpCurve, float duration, bool stopAllCurrentColorCorrectionAndStartThis = true) {
        postprocessMaterialScript.Create3DLUTCall(target3DLUTTexture, normalizedLerpCurve, duration, stopAllCurrentColorCorrectionAndStartThis);
    }
    #endregion
    #region settingManager
    /// <summary>
    /// Only takes effect while post process renders into the main render texture.
    /// </summary>
    public void SetMainRTResolutionIfPostProcess(float scaleToScreenSize) {
        postprocesFrameworkScript.mainRTScale = scaleToScreenSize;
    }

    public void EnableBloom(bool shouldGlowOn) { CSingleton<C4BloomDepthRTRenderer>.Instance.allowBloomRender = shouldGlowOn; }
    public void renderFinalBlitApplyBloom(bool toggleUIPassValue) { CSingleton<C4BloomDepthRTRenderer>.Instance.allowRenderBloomFinalBlitApply = toggleUIPassValue; }
    /// <summary>
    /// The MxN plane final blit and the vertex shock wave are switched together, as the shock wave
    /// needs that plane.
    /// </summary>
    public void SetVertexShockWave(bool toggleUIPassValue) {
        postprocesFrameworkScript.allowFinalBlitUseMxNPlane = toggleUIPassValue;
        postprocessMaterialScript.toggleVertexShockWave = toggleUIPassValue;
            }
    public void SetPlanarReflection(bool toggleUIPassValue) { CSingleton<C4PlanarReflectionRender>.Instance.allowRenderPlanarReflection = toggleUIPassValue; }
    public void SetPlanarReflectionBufferRTDownSample(int toggleSliderPassValue) { CSingleton<C4PlanarReflectionRender>.Instance.planarReflectionDownSample = toggleSliderPassValue; }
    #endregion
    /*---Unity's methods--*/
    private void Awake() {
        updateRefIfNeeded();
    }
    /// <summary>
    /// Only fills empty fields, so references set in the inspector are kept. Components not on this
    /// GameObject stay null.
    /// </summary>
    private void updateRefIfNeeded() {
        if (!postprocesFrameworkScript) {
            postprocesFrameworkScript = GetComponent<C4GeneralPostProcessFramework>();
        }
        if (!postprocessMaterialScript) {
            postprocessMaterialScript = GetComponent<C4WSPostProcessMaterialControl>();
        }
        if (!postProcessScreenMeshScript) {
            postProcessScreenMeshScript = GetComponent<C4PostProcessScreenAlignedPlane>();
        }
        if (!planarReflectionScript) {
            planarReflectionScript = GetComponent<C4PlanarReflectionRender>();
        }
        if (!miscParticleTriggerEffectManager) {
            miscParticleTriggerEffectManager = GetComponent<C4MiscParticleTriggerEffectManager>();
        }
    }
}
