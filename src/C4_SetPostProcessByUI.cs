/*
 * Receives post-process toggle and slider events and forwards each value to the post-process
 * manager, the framework or planar reflection scripts it holds, the bloom renderer, or the dynamic
 * resolution manager. Some calls go through manager methods, while others write a field directly.
 * Nothing is read back into the widgets.
 */
using UnityEngine;

public class C4_SetPostProcessByUI : MonoBehaviour {

    public void SetPostProcess(bool toggleUIPassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.ToggleWholePostProcess(toggleUIPassValue);
    }

    public void SetColorCorrection(bool toggleUIPassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.Toggle3DColorCorrection(toggleUIPassValue);
    }

    public void SetCopyMainRT(bool toggleUIPassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.ToggleCopyMainRT(toggleUIPassValue);
    }

    public void SetGlow(bool toogleUIPassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.EnableBloom(toogleUIPassValue);
    }

    public void SetDynamicResolution(bool value)
    {
        // Written straight to the dynamic resolution manager's flag, bypassing the post-process
        // manager.
        CSingleton<C4DynamicResolutionManager>.Instance.ShouldApplyAutoDynamicResolution = value;
    }

    public void renderFinalBlitApplyBloom(bool toggleUIPassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.renderFinalBlitApplyBloom(toggleUIPassValue);
    }

    public void BloomAdditionalRender(bool toggleUIPassValue)
    {
        // Sets a field on the bloom renderer singleton directly.
        CSingleton<C4BloomDepthRTRenderer>.Instance.allowRenderContributeToBloomBufferObjects = toggleUIPassValue;
    }

    public void SetVertexShockWave(bool toggleUIPassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.SetVertexShockWave(toggleUIPassValue);
    }

    public void SetPlanarReflection(bool toggleUIPassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.SetPlanarReflection(toggleUIPassValue);
    }

    public void SetPlanarReflectionBufferRTDownSample(float sliderUIPassValue)
    {
        // The float is truncated, so 2.7 becomes downsample 2. The planar renderer's field has a
        // range of 0 to 6.
        CSingleton<C4_PostProcessManager>.Instance.SetPlanarReflectionBufferRTDownSample((int)sliderUIPassValue);
    }

    public void SetPlanarReflectionAllowAdditionalRender(bool togglePassValue)
    {
        // Only the PlanarOnly extra camera is switched here; the PlanarReRender camera keeps its
        // own flag.
        CSingleton<C4_PostProcessManager>.Instance.planarReflectionScript.planarReflectionAllowDirectAdditionalRender_PlanarOnly = togglePassValue;
    }

    public void SetPlanarReflectionLimitedBySceneSelection(bool togglePassValue)
    {
        // Switches the reflection camera's culling mask between the scene-limited mask and the
        // full reflection mask on the next render.
        CSingleton<C4_PostProcessManager>.Instance.planarReflectionScript.onlyRenderObjectWith_ContributeToPlanarReflectionBufferAlso = togglePassValue;
    }

    public void SetDistortionRenderAfterFinalBlitIgnoreDepth(bool togglePassValue)
    {
        // This and the following setters write framework fields directly, with no manager method
        // in between.
        CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.fastIgnoreDepthRenderLast = togglePassValue;
    }

    public void SetRTDiscardDepthWhenFinished(bool togglePassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.allRenderTexturesDiscardDepthWhenFinished = togglePassValue;
    }

    public void SetUseCustomBlitWithClear(bool togglePassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.useCustomBlitMethod = togglePassValue;
    }

    public void Set2DUIZPrePassOnOff(bool togglePassValue)
    {
        CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.shouldZPrePass2DUIArea = togglePassValue;
    }
}
