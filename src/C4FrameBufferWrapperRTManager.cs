using UnityEngine;


[RequireComponent(typeof(Camera))]
public class C4FrameBufferWrapperRTManager : CSingleton<C4FrameBufferWrapperRTManager> {

    /// <summary>
    /// Keeps an MSAA render texture the size of the screen and copies it to the screen after this
    /// camera renders.
    /// </summary>
    bool ShouldWrapFrameBuffer = false;
    Camera lastCamera;
    RenderTexture _wrapperRT;

    int WrapperRtMSAA = 4;

    public RenderTexture CorrectFrameBufferRT{
        get{
            return _wrapperRT;
        }
    }
    /// <summary>
    /// The new sample count only applies the next time the texture is taken.
    /// </summary>
    public void TurnOn(int targetMSAA) {
        ShouldWrapFrameBuffer = true;
        this.WrapperRtMSAA = targetMSAA;
    }
    public void TurnOff() {
        ShouldWrapFrameBuffer = false;
    }

    void Start() {
        lastCamera = GetComponent<Camera>();
    }

    void LateUpdate() {
        // A texture is taken only when wrapping is on and none is held; the else branch releases
        // one still held (OnPostRender didn't run: the camera was off) and drops it.
        if(ShouldWrapFrameBuffer && !_wrapperRT) {
            _wrapperRT = RenderTexture.GetTemporary(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, WrapperRtMSAA);
            _wrapperRT.name = "FrameBufferWrapperRT";
        }else {
            //we must release it before script execution, because if execute after, then it can't be bit in last frame 
            RenderTexture.ReleaseTemporary(_wrapperRT);
            _wrapperRT = null;
        }
    }

    void OnPostRender() {
        if(ShouldWrapFrameBuffer) {
            // Copies the wrapped frame to the screen, then returns the temporary texture so it
            // never lives past one frame.
            C4GraphicsUtil.Blit(_wrapperRT, null as RenderTexture);
            RenderTexture.ReleaseTemporary(_wrapperRT);
        }
        _wrapperRT = null;
    }
}
