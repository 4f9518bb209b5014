/*
 * Renders a planar reflection into a temporary render texture and publishes it to shaders as a
 * global texture and keyword. RenderNow picks the buffer size from the screen or the post-process
 * scale. It builds one oblique projection that clips at a world-Y plane and shares it across three
 * cameras, then renders the main reflection camera and, optionally, two extra cameras into the
 * same buffer. ReleaseNow is paired with it and returns the temporary texture. The skip-frame
 * flags let one rendered buffer serve two frames, so the reflection is drawn only on alternate
 * frames.
 */
using UnityEngine;

[ExecuteInEditMode]
public class C4PlanarReflectionRender : CSingleton<C4PlanarReflectionRender>{
    [Header("Planar reflection")]
    public bool allowRenderPlanarReflection = true;
    [Range(0, 6)]
    public int planarReflectionDownSample = 2;
    public C4_MSAA_Manager.MSAAQuality planarRTMSAA = C4_MSAA_Manager.MSAAQuality.Off;
    public bool planarReflectionUseReplacementShader = true;
    public bool planarReflectionAllowDirectAdditionalRender_PlanarOnly = true;
    public bool planarReflectionAllowDirectAdditionalRender_PlanarReRender = true;
    public Color planarReflectionHeightFadeColor = Color.black;
    public float planarReflectionheightFadeMaxHeight = 3;
    public Color planarReflectionLightProbeDynamicTintColor = new Color(0.65f, 0.75f, 0.85f);
    public float planarReflectionStaticEnviWorldYStretchPowerCoeff = 1.5f;
    /// <summary>
    /// Multiplied into both the height-fade color and the reflection camera's clear color, so one
    /// value tints both.
    /// </summary>
    [System.NonSerialized]
    public Color planarReflectionCameraClearColorExtraTintForEnviTint = Color.white;
    [System.NonSerialized]
    public bool presetAllowSkipFrame = true;
    /// <summary>
    /// Together with presetAllowSkipFrame, decides whether a rendered frame arms isFrameToSkip for
    /// the next call.
    /// </summary>
    [System.NonSerialized]
    public bool shouldSkipFrameNow = true;

    public C4CameraSyncView planarWorldYSetting;
    public float planarReflectionWorldY = -0.012f;
    public float cameraObliqueMatrixClipWorldY = 0.01f;

    public C4GeneralPostProcessFramework postProcessFrameworkScript;
    public bool sceneNeedPlanarReflection;
    public bool planarReflectionAddStencilBuffer;

    public Shader planarReflectionReplacementShader;
    public Camera planarReflectionCamera;
    public Camera planarReflectionCamera_directRenderToBuffer_PlanarOnly;
    public Camera planarReflectionCamera_directRenderToBuffer_PlanarReRender;

    public LayerMask standardFullReflection;
    public LayerMask limitedBySceneSelection;
    public bool onlyRenderObjectWith_ContributeToPlanarReflectionBufferAlso;

    [System.NonSerialized]
    public Color planarReflectionCameraClearColor;
    [System.NonSerialized]
    public bool allowRefractSurfaceColor;

    /// <summary>
    /// Set by RenderNow and returned to the pool by ReleaseNow; isUsingTempRT marks whether a
    /// texture is currently held.
    /// </summary>
    RenderTexture planarReflectionBufferRT;
    bool isUsingTempRT;
    /// <summary>
    /// True between a rendered frame and the skipped frame after it; it makes RenderNow return
    /// early once and makes ReleaseNow keep the texture.
    /// </summary>
    bool isFrameToSkip;

    /// <summary>
    /// Both the user switch and the scene's need must hold; either one false sends RenderNow to its
    /// fallback branch.
    /// </summary>
    public bool shouldRenderPlanarReflection
    {
        get
        {
            return allowRenderPlanarReflection && sceneNeedPlanarReflection;
        }
    }

    /// <summary>
    /// Only the first parameter is read here; it decides whether the buffer's depth is discarded
    /// after rendering.
    /// </summary>
    public void RenderNow(bool allRenderTexturesDiscardDepthWhenFinished = true, bool shouldZPrePass2DUIArea = true, Camera camera2DUIClone = null, Shader ZPrePass_DepthOnly_ReplacementShader = null)
    {
        // Written on every call before the on/off check, so the synced view follows
        // planarReflectionWorldY even when no reflection is drawn.
        planarWorldYSetting.flipAlongTargetWorldYHeight = planarReflectionWorldY;

        if (shouldRenderPlanarReflection)
        {
            // Skip trace: frame A renders, arms the flag, and ReleaseNow keeps the texture; frame
            // B clears the flag and returns here, and ReleaseNow then frees A's texture, which
            // shaders still sampled in B.
            if (isFrameToSkip)
            {
                isFrameToSkip = false;
                return;
            }
            else if (shouldSkipFrameNow && presetAllowSkipFrame)
            {
                isFrameToSkip = true;
            }

            int currentWidth;
            int currentHeight;
            // With post-processing on, the buffer follows the scaled main target. For example,
            // width 1920 with mainRTScale 0.75 gives 1440, and downsample 2 then gives 360.
            if (postProcessFrameworkScript && postProcessFrameworkScript.shouldTogglePostProcess())
            {
                currentWidth = (int)(Screen.width * postProcessFrameworkScript.mainRTScale);
                currentHeight = (int)(Screen.height * postProcessFrameworkScript.mainRTScale);
            }
            else
            {
                currentWidth = Screen.width;
                currentHeight = Screen.height;
            }

            // The MSAA enum's integer value is passed directly as GetTemporary's antiAliasing
            // argument.
            int antiAlias = -1;
            antiAlias = (int)planarRTMSAA;
            // Each shift halves a dimension, so 1920x1080 at downsample 2 gives 480x270. Stencil
            // needs a 24-bit depth buffer; 16 bits hold depth only.
            planarReflectionBufferRT = RenderTexture.GetTemporary(currentWidth >> planarReflectionDownSample, currentHeight >> planarReflectionDownSample, planarReflectionAddStencilBuffer ? 24 : 16, postProcessFrameworkScript.tryRGB565(), RenderTextureReadWrite.Default, antiAlias);
            planarReflectionBufferRT.name = "planarReflectionBufferRT";
            isUsingTempRT = true;

            // The three cameras below all target this one texture, so their renders accumulate in
            // it.
            RenderTexture.active = planarReflectionBufferRT;

            planarReflectionCamera.targetTexture = planarReflectionBufferRT;
            planarReflectionCamera_directRenderToBuffer_PlanarOnly.targetTexture = planarReflectionBufferRT;
            planarReflectionCamera_directRenderToBuffer_PlanarReRender.targetTexture = planarReflectionBufferRT;

            // Fog is turned off for the reflection renders and turned back on afterwards only if
            // it was on before, which leaves the global keyword state as it was found.
            bool has_globalKeyWord_fog = Shader.IsKeywordEnabled("globalFog_ON");
            Shader.DisableKeyword("globalFog_ON");

            if (planarReflectionUseReplacementShader)
            {
                planarReflectionCamera.SetReplacementShader(planarReflectionReplacementShader, "C4PlanarReflectionReplacement");
                Shader.SetGlobalColor("_GlobalPlanarReflectionLightProbeDynamicTintColor", planarReflectionLightProbeDynamicTintColor);
                Shader.SetGlobalColor("_GlobalPlanarReflectionHeightFadeColor", planarReflectionHeightFadeColor * planarReflectionCameraClearColorExtraTintForEnviTint);
                float workingPlanarReflectionheightFadeMaxHeight = planarReflectionheightFadeMaxHeight;
                // Sent as an inverse so shaders can multiply instead of divide. For example, a max
                // height of 3 gives about 0.333.
                float workingPlanarReflectionheightFadeMaxHeightInverse = 1 / workingPlanarReflectionheightFadeMaxHeight;
                Shader.SetGlobalFloat("_GlobalPlanarReflectionHeightFadeMaxHeightInverse", workingPlanarReflectionheightFadeMaxHeightInverse);
                planarReflectionCamera.backgroundColor = planarReflectionCameraClearColor * planarReflectionCameraClearColorExtraTintForEnviTint;
                Shader.SetGlobalFloat("_GlobalPlanarReflectionStaticEnviWorldYStretchPowerCoeff", planarReflectionStaticEnviWorldYStretchPowerCoeff);
            }
            else
            {
                // Without the replacement shader, objects render with their own shaders and none
                // of the globals above are refreshed.
                planarReflectionCamera.ResetReplacementShader();
            }

            Vector4 oblique_clipPlane;
            // The plane point is shifted by planarReflectionWorldY inside CameraSpacePlane. With
            // the defaults 0.01 and -0.012, the plane lies at world Y 0.022, facing up.
            oblique_clipPlane = CameraSpacePlane(planarReflectionCamera, new Vector3(0, cameraObliqueMatrixClipWorldY, 0), Vector3.up, 1);
            Matrix4x4 projectionMatrix_obliqueChanged;
            // The plane is expressed in the reflection camera's space, but the projection it
            // modifies comes from the main camera. The result is shared by all three cameras so
            // they clip identically.
            projectionMatrix_obliqueChanged = CSingleton<CB_Camera>.Instance.mainCamera.CalculateObliqueMatrix(oblique_clipPlane);
            planarReflectionCamera.projectionMatrix = projectionMatrix_obliqueChanged;
            planarReflectionCamera_directRenderToBuffer_PlanarOnly.projectionMatrix = projectionMatrix_obliqueChanged;
            planarReflectionCamera_directRenderToBuffer_PlanarReRender.projectionMatrix = projectionMatrix_obliqueChanged;

            if (onlyRenderObjectWith_ContributeToPlanarReflectionBufferAlso)
            {
                planarReflectionCamera.cullingMask = limitedBySceneSelection;
            }
            else
            {
                planarReflectionCamera.cullingMask = standardFullReflection;
            }

            // Only the main reflection camera is set to clear here. The two extra cameras render
            // afterwards into the same buffer on top of its result.
            planarReflectionCamera.clearFlags = CameraClearFlags.Color;
            planarReflectionCamera.Render();

            if (planarReflectionAllowDirectAdditionalRender_PlanarOnly)
            {
                planarReflectionCamera_directRenderToBuffer_PlanarOnly.Render();
            }

            if (planarReflectionAllowDirectAdditionalRender_PlanarReRender)
            {
                planarReflectionCamera_directRenderToBuffer_PlanarReRender.Render();
            }

            if (has_globalKeyWord_fog)
            {
                Shader.EnableKeyword("globalFog_ON");
            }

            // Only depth is discarded; the color stays, because shaders sample it through the
            // global texture set next.
            if (allRenderTexturesDiscardDepthWhenFinished)
            {
                planarReflectionBufferRT.DiscardContents(false, true);
            }

            Shader.SetGlobalTexture("_GloabalPlanarReflectionBufferTexture", planarReflectionBufferRT);

            if (allowRefractSurfaceColor)
            {
                Shader.EnableKeyword("planarReflectionRefractSurfaceColor");
            }
            else
            {
                Shader.DisableKeyword("planarReflectionRefractSurfaceColor");
            }
            // Enabled only after the texture is bound, so any shader using the keyword in this
            // frame sees a valid buffer.
            Shader.EnableKeyword("globalRenderPlanarReflection");
        }
        else
        {
            Shader.DisableKeyword("globalRenderPlanarReflection");
            // Half of the camera's background color, alpha included. For example, (0.6, 0.4, 0.2,
            // 1) gives (0.3, 0.2, 0.1, 0.5). The background may still hold the tinted value from
            // an earlier rendered frame.
            Shader.SetGlobalColor("_globalPlanarReflectionFallbackColor", planarReflectionCamera.backgroundColor * 0.5f);
        }
    }

    /// <summary>
    /// Must run after RenderNow and after the buffer has been used. While isFrameToSkip is set, the
    /// texture is kept so the next, skipped frame can keep sampling it.
    /// </summary>
    public void ReleaseNow()
    {
        if (isUsingTempRT)
        {
            if (isFrameToSkip)
            {
                return;
            }
            else
            {
                RenderTexture.ReleaseTemporary(planarReflectionBufferRT);

                isUsingTempRT = false;
            }
        }
    }

    // Given position/normal of the plane, calculates plane in camera space.
    Vector4 CameraSpacePlane(Camera cam, Vector3 pos, Vector3 normal, float sideSign)
    {
        // The plane point is moved along the normal by the negated reflection height before the
        // transform.
        Vector3 offsetPos = pos + normal * -planarReflectionWorldY;
        Matrix4x4 m = cam.worldToCameraMatrix;
        Vector3 cpos = m.MultiplyPoint(offsetPos);
        Vector3 cnormal = m.MultiplyVector(normal).normalized * sideSign;
        // Plane equation (n, d) with d = -dot(p, n), so points on the plane evaluate to zero.
        return new Vector4(cnormal.x, cnormal.y, cnormal.z, -Vector3.Dot(cpos, cnormal));
    }
}
