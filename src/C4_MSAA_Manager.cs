using UnityEngine;
/// <summary>
/// Reference:
/// https://community.playstarbound.com/threads/tutorial-anti-aliasing-a-full-comprehensive-guide.146528/
/// 
/// </summary>
public class C4_MSAA_Manager : CSingleton<C4_MSAA_Manager>
{
    /// <summary>
    /// Values match the sample counts passed to the frame buffer, with Off as 1 sample; the frame
    /// buffer path itself uses 0 to mean no MSAA.
    /// </summary>
    public enum MSAAQuality { X8 = 8, X4 = 4, X2 = 2, Off = 1 };
    private MSAAQuality _msaaQuality;
    private bool _shouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess;
    private bool _ShouldForceAtLeast4XMSAA;
    C4GeneralPostProcessFramework postProcessFrameworkScript;

    public MSAAQuality MSAAQualitySetting
    {
        get
        {
            return _msaaQuality;
        }
        set
        {
            // Setting the same value returns early, so updateMSAA only runs on a real change.
            if (_msaaQuality == value) return;
            _msaaQuality = value;
            updateMSAA();
        }
    }
    public bool ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess
    {
        get
        {
            return _shouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess;
        }
        set
        {
            if (_shouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess == value) return;
            _shouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess = value;
            updateMSAA();
        }
    }
    public bool ShouldForceAtLeast4XMSAA
    {
        get
        {
            return _ShouldForceAtLeast4XMSAA;
        }
        set
        {
            if (_ShouldForceAtLeast4XMSAA == value) return;
            _ShouldForceAtLeast4XMSAA = value;
            updateMSAA();
        }
    }
    /// <summary>
    /// Splits anti-aliasing between the post process render texture and the default frame buffer.
    /// QualitySettings.antiAliasing is always left at 0 on the normal path.
    /// </summary>
    void updateMSAA()
    {

        // The reference is fetched lazily because the post process manager may not be ready when
        // this singleton is created.
        if (!postProcessFrameworkScript)
        {
            postProcessFrameworkScript = CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript;
        }
        int targetMSAA = -1;
        C4GeneralPostProcessFramework.RTAA rTAA_setToPostProcessFrameWork;
        // With post process on, the render texture carries the MSAA. The frame buffer only gets
        // samples when the force flag is set, otherwise 0.
        if(postProcessFrameworkScript.shouldTogglePostProcess())
        {//we want post process and will resolver to screen
            switch (MSAAQualitySetting)
            {
                case MSAAQuality.X8:
                    rTAA_setToPostProcessFrameWork = C4GeneralPostProcessFramework.RTAA.x8;
                    targetMSAA = ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess ? 8 : 0;
                    break;
                case MSAAQuality.X4:
                    rTAA_setToPostProcessFrameWork = C4GeneralPostProcessFramework.RTAA.x4;
                    targetMSAA = ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess ? 4 : 0;
                    break;
                case MSAAQuality.X2:
                    //x4 or x2
                    rTAA_setToPostProcessFrameWork = ShouldForceAtLeast4XMSAA ? C4GeneralPostProcessFramework.RTAA.x4 : C4GeneralPostProcessFramework.RTAA.x2;
                    targetMSAA = ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess ? (ShouldForceAtLeast4XMSAA ? 4 : 2) : 0;
                    break;
                case MSAAQuality.Off:
                    //x4 or x1
                    rTAA_setToPostProcessFrameWork = ShouldForceAtLeast4XMSAA ? C4GeneralPostProcessFramework.RTAA.x4 : C4GeneralPostProcessFramework.RTAA.x1;
                    // Off with the force flag still yields 4 samples; without it the frame buffer
                    // gets 0.
                    targetMSAA = ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess ? (ShouldForceAtLeast4XMSAA ? 4 : 0) : 0;
                    break;
                // Reached only if an enum value was cast in from outside the four defined ones;
                // MSAA is then switched fully off and the frame buffer wrapper is left as it was.
                default:
                    {
                        Debug.LogError("Not valid MSAA, MSAA is "+ MSAAQualitySetting+"-"+ MSAAQualitySetting.ToString() +"-> abort Set MSAA call");
                        QualitySettings.antiAliasing = 0;
                        postProcessFrameworkScript.RenderTextureAntiAliasing = C4GeneralPostProcessFramework.RTAA.x1;
                        return;
                    }
            }
        }
        else
        {//no post process, turn off post process MSAA

            switch (MSAAQualitySetting)
            {
                case MSAAQuality.X8:
                    targetMSAA = 8;//use default frameBuffer MSAA
                    break;
                case MSAAQuality.X4:
                    targetMSAA = 4;//use default frameBuffer MSAA
                    break;
                case MSAAQuality.X2:
                    //x4 or x2
                    targetMSAA = ShouldForceAtLeast4XMSAA ? 4 : 2;//use default frameBuffer MSAA
                    break;
                case MSAAQuality.Off:
                    //x4 or x1
                    targetMSAA = ShouldForceAtLeast4XMSAA ? 4 : 0;//use default frameBuffer MSAA
                    break;
                default:
                    {
                        Debug.LogError("Not valid MSAA, MSAA is " + MSAAQualitySetting + "-" + MSAAQualitySetting.ToString() + "-> abort Set MSAA call");
                        QualitySettings.antiAliasing = 0;
                        postProcessFrameworkScript.RenderTextureAntiAliasing = C4GeneralPostProcessFramework.RTAA.x1;
                        return;
                    }
            }
            // Without post process the render texture gets no MSAA, so samples are not paid for
            // twice.
            rTAA_setToPostProcessFrameWork = C4GeneralPostProcessFramework.RTAA.x1;
        }

        postProcessFrameworkScript.RenderTextureAntiAliasing = rTAA_setToPostProcessFrameWork;
        // The frame buffer wrapper is on when the force flag is set or post process is off, so
        // targetMSAA is always applied through the wrapper when the frame buffer carries the MSAA.
        if (ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess || !postProcessFrameworkScript.shouldTogglePostProcess())
        {
            CSingleton<C4FrameBufferWrapperRTManager>.Instance.TurnOn(targetMSAA);//render frame buffer by x N msaa, and resolve to postprocess
        }
        else
        {
            CSingleton<C4FrameBufferWrapperRTManager>.Instance.TurnOff();//render frame buffer by no msaa, and render to post process with x N msaa
        }
        // Checked before writing so the Unity setting is only touched when it is not already 0.
        if (UnityEngine.QualitySettings.antiAliasing != 0) QualitySettings.antiAliasing = 0;
    }
}
