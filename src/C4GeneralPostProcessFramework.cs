using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using System;

//還是不要追求尋找一個不能用scene object的做法
//原因是渲染的比較級是scene級，跟渲染順序是無法同步的
//但如果這個post process真的有必要的時候，用個transform也不是什麼不方便的事吧

[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(C4PostProcessMaterial))]
[RequireComponent(typeof(C4PostProcessScreenMesh))]
public class C4GeneralPostProcessFramework : MonoBehaviour
{
    /// <summary>
    /// Guards the pause entry so repeated calls from several scripts in one pause are ignored until
    /// the end call clears it.
    /// </summary>
    bool is3DRenderingPausing = false; //防止多個Script重複呼叫
    bool shouldPauseSelfCameraAfterOnPostRender = false;
    bool forceThisFramePostProcess = false;
    public RTAA RenderTextureAntiAliasing = RTAA.useQualitySetting;

    //the parent's parent's parent...critical UI
    public Camera camera2DUIClone;
    public Shader ZPrePass_DepthOnly_ReplacementShader;

    public RTReleaseTime _RTReleaseTime = RTReleaseTime.ImmdiateAfterRender;
    public enum RTReleaseTime
    {
        ImmdiateAfterRender,
        CacheUntilNextRenderStart
    }

    public enum RTAA
    {
        useQualitySetting = -1,
        x1 = 1,
        x2 = 2,
        x4 = 4,
        x8 = 8
    }

    public Camera relyMainRTCopyCamera;
    private Camera _cam;
    public enum RTDepth
    {
        None = 0,
        DepthOnly = 16,
        DepthWithStencil = 24
    }

    public RenderTexture MainRT
    {
        get
        {
            return mainRT;
        }
    }
    RenderTexture mainRT;
    public RTDepth RenderTextureDepth = RTDepth.DepthWithStencil;


    RenderTexture mainRTCopy;
    private C4DynamicResolutionManager _dynamicResolutionManager;

    bool ReallyNeed_reRenderAnyBloomOcculdersDepth_debugCheckerFlag = false;
    bool ReallyNeed_renderAnyActualBloomObject_debugCheckerFlag = false;
    bool ReallyNeed_renderBloomTexBluringFromRaw_debugCheckerFlag = false;
    bool isBloomNeededToOutputWhenFinalBlit_debugCheckerFlag = false;
    bool shouldTogglePostProcess_debugCheckerFlag = false;

    C4PostProcessMaterial _postProcessMaterialScript;
    C4PostProcessScreenMesh _postProcessScreenMeshScript;

    C4BloomDepthMainRTCopy_CullingManager _bloomCullingManagerScript;
    [HeaderAttribute("dynamic resolution")]
    //Extra setting for dynamic resolution
    public bool drawPostProcessInHalfResBufferFirst = false;

    [System.NonSerialized]
    public bool debugForceMainRTHDR = false;
    [System.NonSerialized]
    public bool debugForceAllMainRTRGBA32 = false;
    [System.NonSerialized]
    [HeaderAttribute("Top level control")]
    public bool togglePostProcess = true; //use to enable/disable

    [System.NonSerialized]
    [HeaderAttribute("2DUI ZPrePass")]
    //the parent, parent's parents, parent's parent's parents... Critical UI
    public bool shouldZPrePass2DUIArea = true;

    [System.NonSerialized]
    [HeaderAttribute("Additional optimize try")]
    public bool shouldClearNativeFrameBufferBeforeDraw = true; //in Android Nexus7 GPU maliT604 will save about 0.4ms computing time in GPU

    [System.NonSerialized]
    //clever depthOnly clear
    public bool allRenderTexturesDiscardDepthWhenFinished = true; //still not found the performance lift, consider remove it to avoid memory explosion where with this, it wont

    [HeaderAttribute("Main properties")]
    [RangeAttribute(0.01f, 1.0f)]
    public float mainRTScale = 1.0f;

    public bool allowFinalBlitUseMxNPlane = true;



    //whether to use eight triangle to replace 2224 triangle
    //should use different material cuz the uv is a little bit different
    //(x,y,0,0) and (0,0,x,y)

    //MarkFirstPass - Prepare Main RT
    //or copy main RT with downSampling in Unity 5 style (with RG/UV ready)
    //need to break this function anyway...
    //the overhead from small thing is not significant...
    [HeaderAttribute("Copy RT for effects to sample")]
    public bool allowRelyMainRTRendering = true;
    public bool fastIgnoreDepthRenderLast = true;
    [RangeAttribute(0.01f, 1.0f)]
    public float mainRTCopyScale = 0.5f;
    public string mainRTCopyGlobalTexName = "_C4ScreenTexture";

    List<RenderTexture> getTempRTListForReleaseAllAtOnce = new List<RenderTexture>();

    //security alert- better only use it on ios low end only on test
    [HeaderAttribute("tiled base GPU optimize - XCode Slow frameBuffer load warning")]
    public bool useCustomBlitMethod = true;
    public bool insertClearInCustomBlitMethod = true;

    public void StartPauseAndPassResultToBlurRendererImmdiately_fromCameraPauseBlurRendererOnly()
    {
        if (is3DRenderingPausing)
            return;

        //it means before or after any other activity it should enable the 3dscene renderer next OnPostRender
        //a simple timing adjuster by executing order must be better
        shouldPauseSelfCameraAfterOnPostRender = true;
        is3DRenderingPausing = true;
        // Forces shouldTogglePostProcess true for this frame so mainRT exists for the blur handoff
        // even when no effect is active; OnPostRender clears it.
        forceThisFramePostProcess = true;
    }

    /// <summary>
    /// Safe to call twice: every step just sets the running state again.
    /// </summary>
    public void EndPauseAndUnBlurImmdiately_fromCameraPauseBlurRendererOnly()
    {
        //default stopped flow, just turn all back (turn off if already turned in double call)
        is3DRenderingPausing = false;
        shouldPauseSelfCameraAfterOnPostRender = false;
        Cam.enabled = true;
        CSingleton<C4CameraPauseBlurRenderer>.Instance.RealAction_Restore();
    }

    Camera Cam
    {
        get
        {
            if (_cam == null)
            {
                _cam = GetComponent<Camera>();
            }
            return _cam;
        }
    }

    void Start()
    {
    }

    C4DynamicResolutionManager DynamicResolutionManager
    {
        get
        {
            if (!_dynamicResolutionManager)
            {
                _dynamicResolutionManager = CSingleton<C4DynamicResolutionManager>.Instance;
            }
            return _dynamicResolutionManager;
        }
    }

    //FirstPass: Prepare main RT
    void OnPreCull()
    {
        // Bloom culling state must be recalculated first, because shouldTogglePostProcess and the
        // bloom flags read later in this method depend on it.
        BloomCullingManagerScript.CallRecalculateBloomCullingState();

        //before the mainRT RenderTexture operation
        //should generate the reflectionRenderer result first
        //which is about this camera's world position


        CSingleton<C4PlanarReflectionRender>.Instance.RenderNow(allRenderTexturesDiscardDepthWhenFinished, true, camera2DUIClone, ZPrePass_DepthOnly_ReplacementShader);


        if (shouldTogglePostProcess())
        {
            int _RTAA = (int)(RenderTextureAntiAliasing);
            // QualitySettings antiAliasing of 0 means off, which maps to 1 sample for a render
            // texture.
            int _finalRTAA = _RTAA == ((int)RTAA.useQualitySetting) ? (convertQualitySettingAAToRTAA()) : (_RTAA);

            // Size follows the screen times mainRTScale, for example 1920x1080 at 0.5 gives
            // 960x540; GetTempRT raises a zero size to 4.
            mainRT = GetTempRT((int)(Screen.width * mainRTScale), (int)(Screen.height * mainRTScale), (int)(RenderTextureDepth), tryRGB565(), RenderTextureReadWrite.Default, _finalRTAA);
            mainRT.name = "mainRT";
            mainRT.wrapMode = TextureWrapMode.Clamp;
            // Point filtering only when no scaling happens at all, so a 1:1 final draw gets no
            // blur; any main or dynamic scale needs bilinear.
            if (Mathf.Approximately(mainRTScale,1.0f) && Mathf.Approximately(DynamicResolutionManager.XScale,1.0f) && Mathf.Approximately(DynamicResolutionManager.YScale,1.0f)) {
                mainRT.filterMode = FilterMode.Point;
            } else {
                mainRT.filterMode = FilterMode.Bilinear;
            }

            Cam.targetTexture = mainRT;
            RenderTexture.active = (mainRT);
        }
        else
        {
            // Without post-processing the camera draws straight into the frame buffer wrapper and
            // mainRT is not requested this frame.
            Cam.targetTexture = (CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT);
            RenderTexture.active = (CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT);
        }

        // The debug checker flags only mirror state for inspection and do not drive the render
        // flow.
        shouldTogglePostProcess_debugCheckerFlag = shouldTogglePostProcess();
        //actually mainRT's available information is useless if bloomHDR is not turned on, but...final_isBloomNeededToOutputWhenFinalBlit balance...
        //still having some information - depth and are cleared via another camera
        //use it for final_isBloomNeededToOutputWhenFinalBlit, ambiguous manager of RT is ugly
        isBloomNeededToOutputWhenFinalBlit_debugCheckerFlag = CSingleton<C4BloomDepthRTRenderer>.Instance.final_isBloomNeededToOutputWhenFinalBlit();

        ReallyNeed_reRenderAnyBloomOcculdersDepth_debugCheckerFlag = BloomCullingManagerScript.ReallyNeed_reRenderAnyBloomOcculdersDepth;
        ReallyNeed_renderAnyActualBloomObject_debugCheckerFlag = BloomCullingManagerScript.ReallyNeed_renderAnyActualBloomObject;

        ReallyNeed_renderBloomTexBluringFromRaw_debugCheckerFlag = CSingleton<C4BloomDepthRTRenderer>.Instance.ReallyNeed_renderBloomTexBluringFromRaw_IgnoreQualitySetting;
    }

    void OnPreRender()
    {
        if (shouldZPrePass2DUIArea)
        {
            // With the prepass, the clone camera clears and writes UI depth into the same target,
            // so the main camera must not clear it again.
            Cam.clearFlags = CameraClearFlags.Nothing;
            camera2DUIClone.clearFlags = CameraClearFlags.SolidColor;
            camera2DUIClone.backgroundColor = Cam.backgroundColor;
            camera2DUIClone.targetTexture = Cam.targetTexture;
            // Replacing by RenderType draws the UI area depth-only, so 3D pixels hidden under
            // critical UI fail the depth test.
            camera2DUIClone.SetReplacementShader(ZPrePass_DepthOnly_ReplacementShader,"RenderType");
            camera2DUIClone.Render();
         
        }
        else
        {
            Cam.clearFlags = CameraClearFlags.SolidColor;
        }

    }

    //SecondPass - applying effects if allowed
    void OnPostRender()
    {
        // Reflection textures are released once the scene render that sampled them is done.
        CSingleton<C4PlanarReflectionRender>.Instance.ReleaseNow();

        //still should determine whether the rendering should be continue
        //should have been a easier control of the process
        CSingleton<C4BloomDepthRTRenderer>.Instance.RenderBloomRT(mainRT);



        if (shouldTogglePostProcess())
        {
            if (allRenderTexturesDiscardDepthWhenFinished)
            {
                // Only depth is discarded; color is still needed for the copy and the final draw.
                mainRT.DiscardContents(false, true);
            }

            if (isRelyMainRTRenderingNeeded())
            {
                // The copy has no depth and its size is relative to mainRT, for example 960x540 at
                // 0.5 gives 480x270.
                mainRTCopy = RenderTexture.GetTemporary((int)(mainRT.width * mainRTCopyScale), (int)(mainRT.height * mainRTCopyScale), 0, tryRGB565());

                C4GraphicsUtil.Blit(mainRT, mainRTCopy);
                Shader.SetGlobalTexture(mainRTCopyGlobalTexName, mainRTCopy);
                Shader.EnableKeyword("MainRTCopyExist");
                // In the slow path the rely camera draws into mainRT before the final draw, so its
                // output is visible this frame and the copy can be freed at once.
                if (!fastIgnoreDepthRenderLast)
                {
                    relyMainRTCopyCamera.targetTexture = mainRT;
                    relyMainRTCopyCamera.Render();
                    //mainRT will be pass and released at OnPostRender
                    RenderTexture.ReleaseTemporary(mainRTCopy);
                }

            }
            else
            {
                Shader.DisableKeyword("MainRTCopyExist");
            }

            RenderTexture finalDestinationRT = CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT;
            // A pause or the half-resolution option renders into a half-size temporary target; a
            // pause hands it to the blur renderer.
            if (drawPostProcessInHalfResBufferFirst || shouldPauseSelfCameraAfterOnPostRender)
            {
                finalDestinationRT = GetTempRT(mainRT.width / 2, mainRT.height / 2, 0);
            }

            drawScreenMeshTo3DContentFinalOutputBuffer(finalDestinationRT);

            if (isRelyMainRTRenderingNeeded())
            {
                // In the fast path the rely camera renders after the final draw, only to reset its
                // target, and the copy is released here instead.
                if (fastIgnoreDepthRenderLast)
                {
                    relyMainRTCopyCamera.targetTexture = CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT;
                    relyMainRTCopyCamera.Render(); //just to reset the targettexture, don't care about output
                    RenderTexture.ReleaseTemporary(mainRTCopy);
                }
            }

            // Bloom textures and every GetTempRT texture, mainRT included, are released after the
            // final draw, so nothing from this frame survives to the next.
            CSingleton<C4BloomDepthRTRenderer>.Instance.ReleaseAllBloomRelatedRT();

            ReleaseAllGetTempRT();



        }
        else
        {
            Shader.DisableKeyword("MainRTCopyExist");
            // Bloom still renders when it is needed, so its textures are released here too.
            CSingleton<C4BloomDepthRTRenderer>.Instance.ReleaseAllBloomRelatedRT();
        }

        // The forced frame lasts one frame only.
        this.forceThisFramePostProcess = false;
    }

    C4PostProcessMaterial PostProcessMaterialScript
    {
        get
        {
            if (!_postProcessMaterialScript)
            {
                _postProcessMaterialScript = GetComponent<C4PostProcessMaterial>();
            }
            return _postProcessMaterialScript;
        }
    }

    C4PostProcessScreenMesh PostProcessScreenMeshScript
    {
        get
        {
            if (!_postProcessScreenMeshScript)
            {
                _postProcessScreenMeshScript = GetComponent<C4PostProcessScreenMesh>();
            }
            return _postProcessScreenMeshScript;
        }

    }

    public C4BloomDepthMainRTCopy_CullingManager BloomCullingManagerScript
    {
        get
        {
            if (!_bloomCullingManagerScript)
            {
                _bloomCullingManagerScript = CSingleton<C4BloomDepthMainRTCopy_CullingManager>.Instance;
            }
            return _bloomCullingManagerScript;
        }

    }

    void drawScreenMeshTo3DContentFinalOutputBuffer(RenderTexture postProcessDest)
    {

        // Rect and projection are reset so the full-screen mesh covers the whole target whatever
        // the camera used for the scene.
        this.Cam.rect = new Rect(0, 0, 1, 1);
        //still some information left - perspective is not updated and cause some glitch
        this.Cam.ResetProjectionMatrix();
        //set back
        this.Cam.targetTexture = postProcessDest;
        RenderTexture.active = postProcessDest;

        PostProcessMaterialScript.Mat.mainTexture = mainRT;

        //final check - whether final blit should contains bloom
        bool _isBloomNeededToOutputWhenFinalBlit = CSingleton<C4BloomDepthRTRenderer>.Instance.final_isBloomNeededToOutputWhenFinalBlit(); //use this for performance lift in this flow since bloom texture will be clear at the same time.
        if (_isBloomNeededToOutputWhenFinalBlit)
        {
            PostProcessMaterialScript.Mat.EnableKeyword("_ScreenBlendBloom");
        }
        else
        {
            PostProcessMaterialScript.Mat.DisableKeyword("_ScreenBlendBloom");
        }

        // Textures and keywords must be set before SetPass; changes made after it may not take
        // effect.
        PostProcessMaterialScript.Mat.SetPass(PostProcessMaterialScript.PassNum); //Now OpenGL renderer can't change texture after SetPass?? It's definitely Unity5...
        //Send screenMesh

        Mesh usingMesh;
        //Temp Test - turn off for low dynamic resolution
        if (PostProcessMaterialScript.isScreenMxNPlaneNeeded() && allowFinalBlitUseMxNPlane)
        {
            usingMesh = PostProcessScreenMeshScript.Mesh;
        }
        else
        {
            usingMesh = PostProcessScreenMeshScript.MinimumMesh;
        }

        if (shouldClearNativeFrameBufferBeforeDraw)
        {
            // Clearing first lets tiled GPUs skip loading the previous frame buffer contents.
            GL.Clear(true, true, new Color(0f, 0f, 0f, 0f)); //since no opaque rendering, it doest matter on blending clear vs color compare.
        }
        Graphics.DrawMeshNow(usingMesh, Vector3.zero, Quaternion.identity);

        if (shouldPauseSelfCameraAfterOnPostRender || drawPostProcessInHalfResBufferFirst)
        {
            // These APIs use a top-left origin for render textures, so the copy to the frame
            // buffer is flipped.
            bool useReverseBlit = SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D11 ||
                SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D12 ||
                SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D9 ||
                SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Metal ||
                SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Vulkan;
            //get result first

            Cam.targetTexture = CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT;
            RenderTexture.active = CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT;
            C4GraphicsUtil.Blit(postProcessDest, CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT, useReverseBlit);

            if (shouldPauseSelfCameraAfterOnPostRender)
            {
                //tell result to blur
                CSingleton<C4CameraPauseBlurRenderer>.Instance.CallStartBlurNowFromFrameworkInput(postProcessDest);

                // The camera stops rendering until EndPause turns it back on; the blur renderer shows
                // the captured frame meanwhile.
                this.Cam.enabled = false;
                is3DRenderingPausing = true;
            }

        }

    }
    //////////////////////----------------------------------------------
    //inline functions

    int convertQualitySettingAAToRTAA()
    {
        int agentNum = QualitySettings.antiAliasing;
        if (agentNum == 0)
            return 1;
        else
            return agentNum;

    }

    public RenderTextureFormat tryRGB565()
    {
        if (debugForceMainRTHDR && SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB111110Float))
        {
            return RenderTextureFormat.RGB111110Float;
        }

        if (debugForceAllMainRTRGBA32)
        {
            return RenderTextureFormat.ARGB32;
        }

        //bug on iOS?
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565))
        {
            return RenderTextureFormat.RGB565;
        }
        else
        {
            return RenderTextureFormat.Default;
        }
    }

    public RenderTexture GetTempRT(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite RTRW = RenderTextureReadWrite.Default, int AA = 1)
    {
        // A zero or negative size, such as a tiny scale that rounds down, becomes 4 so
        // GetTemporary always gets a valid size.
        if (width <= 0)
            width = 4;
        if (height <= 0)
            height = 4;

        //if anyone is using MSAA besides main RT, it should be default 1
        RenderTexture returnRT = RenderTexture.GetTemporary(width, height, depth, format, RTRW, AA);
        // Every texture from here is tracked so ReleaseAllGetTempRT frees it; texture from
        // GetTemporary directly must be released by hand.
        getTempRTListForReleaseAllAtOnce.Add(returnRT);


        return returnRT;
    }

    void ReleaseAllGetTempRT()
    {
        for (int i = 0; i < getTempRTListForReleaseAllAtOnce.Count; i++)
        {
            RenderTexture.ReleaseTemporary(getTempRTListForReleaseAllAtOnce[i]);
        }
        getTempRTListForReleaseAllAtOnce.Clear();
    }

    void ReleaseSingleGetTempRT(RenderTexture rt)
    {
        // Removing from the list first stops the later release-all pass from freeing the same
        // texture a second time.
        getTempRTListForReleaseAllAtOnce.Remove(rt);
        RenderTexture.ReleaseTemporary(rt);

    }

    RenderTexture discardRTContent(RenderTexture input)
    {
        input.DiscardContents();
        return input;
    }

    public bool isRelyMainRTRenderingNeeded()
    {
        // Outside play mode every effect path runs, so the editor shows the full pipeline.
        if (!Application.isPlaying)
        {
            return true;
        }

        return allowRelyMainRTRendering && BloomCullingManagerScript.ReallyNeed_RelyMainRTRendering;
    }

    public bool shouldTogglePostProcess()
    {
        if (!Application.isPlaying)
        {
            return true;
        }
        bool debugFinalResult = togglePostProcess && (PostProcessMaterialScript.isPostProcessNeeded() || CSingleton<C4BloomDepthRTRenderer>.Instance.final_isAnyBloomPartNeeded());

        //MSAA Feature - go
        debugFinalResult |= !(CSingleton<C4_MSAA_Manager>.Instance.MSAAQualitySetting == C4_MSAA_Manager.MSAAQuality.Off);

        debugFinalResult |= forceThisFramePostProcess;

        return debugFinalResult;
    }

    public void SetDisable(bool input)
    {
        enabled = !input;
    }
}
