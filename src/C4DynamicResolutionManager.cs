/*
 * Computes per-axis render scale factors every frame and pushes them to scissor-rect components on
 * a list of cameras and to a global shader vector. LateUpdate saves last frame's scale, rebuilds
 * XScale and YScale from forced 60 fps, radial blur, camera speed, bloom, the scene multipliers
 * and a custom multiplier, then applies them to every camera. Start must run before the first
 * LateUpdate, because it creates the scissor components that the apply step walks. The static
 * extension methods briefly reset the CB_Camera main camera to a full-screen rect and default
 * projection, convert on the given camera, then restore both.
 */
using System.Collections.Generic;
using UnityEngine;
public static class C4CameraWorldToScreenPointDynamicResolutionSolution {
    /// <summary>
    /// Saves the main camera's projection matrix and rect, sets rect (0,0,1,1) and resets the
    /// projection, converts on cam, then restores rect and then matrix; when cam is that main
    /// camera, the conversion ignores any rect or custom projection set on it.
    /// </summary>
    public static Vector3 WorldToScreenPointUsingRawProjectionMatrix(this Camera cam, Vector3 position) {
        Matrix4x4 originalMatrix = CSingleton<CB_Camera>.Instance.mainCamera.projectionMatrix;
        Rect originalRect = CSingleton<CB_Camera>.Instance.mainCamera.rect;

        CSingleton<CB_Camera>.Instance.mainCamera.rect = new Rect(0, 0, 1, 1);
        CSingleton<CB_Camera>.Instance.mainCamera.ResetProjectionMatrix();

        Vector3 worldToScreenPosition = cam.WorldToScreenPoint(position);

        CSingleton<CB_Camera>.Instance.mainCamera.rect = originalRect;
        CSingleton<CB_Camera>.Instance.mainCamera.projectionMatrix = originalMatrix;

        return worldToScreenPosition;
    }
    /// <summary>
    /// Same save, reset, convert, restore sequence as WorldToScreenPointUsingRawProjectionMatrix,
    /// producing a ray instead of a screen point.
    /// </summary>
    public static Ray ScreenPointToRayUsingRawProjectionMatrix(this Camera cam, Vector3 position) {
        Matrix4x4 originalMatrix = CSingleton<CB_Camera>.Instance.mainCamera.projectionMatrix;
        Rect originalRect = CSingleton<CB_Camera>.Instance.mainCamera.rect;

        CSingleton<CB_Camera>.Instance.mainCamera.rect = new Rect(0, 0, 1, 1);
        CSingleton<CB_Camera>.Instance.mainCamera.ResetProjectionMatrix();

        Ray screenPointToRay = cam.ScreenPointToRay(position);

        CSingleton<CB_Camera>.Instance.mainCamera.rect = originalRect;
        CSingleton<CB_Camera>.Instance.mainCamera.projectionMatrix = originalMatrix;

        return screenPointToRay;
    }
}
public class C4DynamicResolutionManager : CSingleton<C4DynamicResolutionManager> {
    public List<Camera> cameras;
    /// <summary>
    /// One scissor component per entry in cameras, at the same index, created in Start.
    /// </summary>
    C4CameraScissorRectMask[] scissorScripts;
    /// <summary>
    /// Main camera position at the end of the previous LateUpdate, used to estimate camera speed.
    /// </summary>
    Vector3 lastCameraPos;
    /// <summary>
    /// Scale used last frame, sent as the zw part of the global shader vector.
    /// </summary>
    Vector2 lastFrameXYScale;

    public void SetCustomResolution(float resolution)
    {
        // Clamped to 0..1, so this can only lower resolution; it is applied after the 0.5 floor,
        // so 0.5 on a floored 0.5 gives 0.25.
        _customResolutionMultiplier = Mathf.Clamp01(resolution);
    }
    public void ResetCustomResolution()
    {
        _customResolutionMultiplier = 1;
    }

    public float XScale { get; private set; }
    public float YScale { get; private set; }
    float _customResolutionMultiplier = 1;
    bool shouldApplyAutoDynamicResolution = true;
    public float dynamicResolutionFinalMultiplierX = 1f;
    public float dynamicResolutionFinalMultiplierY = 1f;
    public bool shouldReduceResolutionWhenBloomEnable = true;
    /// <summary>
    /// About 0.707 per axis, so applying it to both axes halves the pixel area.
    /// </summary>
    readonly float sqrt_50Percent = Mathf.Sqrt(.5f);
    readonly float restoreEventTickTime = 0.1f;
    /// <summary>
    /// Counted down in LateUpdate and set back to restoreEventTickTime by Restore.
    /// </summary>
    float reStoreEventTimeRemain = 0.1f;
    public bool ShouldApplyAutoDynamicResolution {
        get {
            // On Metal, auto scaling reads as off whatever the stored flag holds.
            if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Metal)
            {
                return false;
            }
            return shouldApplyAutoDynamicResolution;
        }
        set {
            shouldApplyAutoDynamicResolution = value;
        }
    }
    // Use this for initialization
    void Start() {
        scissorScripts = new C4CameraScissorRectMask[cameras.Count];
        for (int i = 0; i < cameras.Count; i++) {
            scissorScripts[i] = cameras[i].gameObject.AddComponent<C4CameraScissorRectMask>();
            scissorScripts[i].autoRunOnPreRender = false;//we will set this using c4dynamicresolution manager
            scissorScripts[i].ReturnDefaultSize_butNowBottomLeftIsAtScissorRectBottomLeftInsteadOfScreenBottomLeft = false;
        }
    }
    void FullDisableResetXYScaleToOne()
    {
        XScale = YScale = 1;
        lastFrameXYScale = new Vector2(1, 1);
    }
    public event System.Action afterUpdateScaleValue;
    void UpdateScaleValueNow()
    {
        // With auto scaling off or post processing off, the scale goes to full (1,1) and
        // afterUpdateScaleValue does not fire.
        if (!ShouldApplyAutoDynamicResolution || !CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.shouldTogglePostProcess())
        {
            FullDisableResetXYScaleToOne();
            return;
        }

        float x = 1; float y = 1;
        if (CSingleton<C4_GraphicsSettingForPlayer>.Instance.ShouldForce60Fps)
        {
            x *= sqrt_50Percent;
            y *= sqrt_50Percent;
        }
        if (CSingleton<C4_PostProcessManager>.Instance.postprocessMaterialScript.IsRadialBlurCoroutineUsing)
        {
            // Example: intensity 0.01 gives 1/(1+1) = 0.5; intensity 0 gives 1.
            float radialBlurInvertedScale = 1 / (1 + CSingleton<C4_PostProcessManager>.Instance.postprocessMaterialScript.radialBlurCurrentIntensity * 100);
            x *= radialBlurInvertedScale;
            y *= radialBlurInvertedScale;
        }


        // Camera speed in units per second; the next line ignores the first 0.5 units per second.
        float camMoveOffset = (Vector3.Distance(CSingleton<CB_Camera>.Instance.mainCamera.transform.position, lastCameraPos) / Time.deltaTime);
        camMoveOffset = Mathf.Max(camMoveOffset - 0.5f, 0f);
        // Example: speed 3.5 gives offset 3, then sqrt(1/1.99) ≈ 0.71 per axis.
        float cameraMoveScaleFactor = Mathf.Sqrt(1f / (1 + (camMoveOffset) * 0.33f));//reduce size most for about 50%
        x *= cameraMoveScaleFactor;
        y *= cameraMoveScaleFactor;


        if (shouldReduceResolutionWhenBloomEnable && CSingleton<C4BloomDepthRTRenderer>.Instance.final_isAnyBloomPartNeeded())
        {
            x *= 0.88f;
            y *= 0.88f;
        }
        x *= dynamicResolutionFinalMultiplierX;
        y *= dynamicResolutionFinalMultiplierY;
        // Floor of 0.5 per axis before the custom multiplier; forced 60 fps (0.707) with bloom
        // (0.88) gives about 0.62, above the floor.
        XScale = Mathf.Max(x, 0.5f);
        YScale = Mathf.Max(y, 0.5f);


        XScale *= _customResolutionMultiplier;
        YScale *= _customResolutionMultiplier;

        if (afterUpdateScaleValue != null)
            afterUpdateScaleValue();
    }
    void Restore() {
        // Moves each scale toward 1: sqrt raises values below 1 (0.25 becomes 0.5), then 0.01 is
        // added and the result is capped at 1.
        XScale = Mathf.Sqrt(XScale);
        XScale += 0.01f;
        XScale = Mathf.Clamp01(XScale);

        YScale = Mathf.Sqrt(YScale);
        YScale += 0.01f;
        YScale = Mathf.Clamp01(YScale);

        reStoreEventTimeRemain = restoreEventTickTime;

        Debug.Log("Restore!");
    }
    void LateUpdate() {
        if (ShouldApplyAutoDynamicResolution)
        {
            // Captured before the recompute, so the shader gets both the previous and the new
            // scale.
            lastFrameXYScale = new Vector2(XScale, YScale);

            UpdateScaleValueNow();
            reStoreEventTimeRemain -= Time.deltaTime;

            // Stored after the scale update, so next frame's speed covers one frame of motion.
            lastCameraPos = CSingleton<CB_Camera>.Instance.mainCamera.transform.position;
        }
        else
        {
            FullDisableResetXYScaleToOne();
        }
        // Runs in both branches, so turning auto scaling off still pushes (1,1) to every camera.
        SetAllCameraToCorrectDynamicResolution();
	}
    public void SetAllCameraToCorrectDynamicResolution()
    {
        foreach (var targetScript in scissorScripts)
        {
            targetScript.scissorRect = new Rect(0, 0, XScale, YScale);
            targetScript.UpdateScissorRect();
        }

        // xy is the current scale and zw the previous frame's scale.
        Shader.SetGlobalVector("_globalDynamicResolutionUVScale", new Vector4(XScale, YScale, lastFrameXYScale.x, lastFrameXYScale.y));
    }

}
