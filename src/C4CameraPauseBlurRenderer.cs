/*
 * Blurs a frame handed in through CallStartBlurNowFromFrameworkInput once per rendered frame, for
 * totalBlurFrameNum frames, and draws the tinted result into the post-process manager's frame
 * buffer texture from OnPostRender. The blur alternates between two temporary render textures, so
 * only one cache texture is kept between frames. CallStartBlurNow and CallStartRestore pass their
 * request to the post-process manager, and RealAction_Restore starts a fade-out of the blurred
 * image. A request that arrives in the wrong phase is stored in delayMethodToCall and replayed
 * when the current phase ends. A change of screen size during a pause restarts the blur at the new
 * cache size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Camera))]
public class C4CameraPauseBlurRenderer : CSingleton<C4CameraPauseBlurRenderer>
{  
  /// <summary>
  /// Normal cycle: Disable, then BlurringBlit (one pass per frame), then BlurFinBlit (the finished
  /// image is held), then FadingOut, then back to Disable.
  /// </summary>
  public enum State
  {
    Disable,
    BlurringBlit,
    BlurFinBlit,
    FadingOut,
  }

  [Tooltip("number of frame to process blur(1 blur per frame), it is frame dependent")]
  [Range(1, 60)]
  public int totalBlurFrameNum = 10;
  [Tooltip("the lower the memory usage, the more blurry the final image, but it makes the final image blocky")]
  [Range(0.01f, 4f)]
  public float memoryMBAllocateToCache = 0.5f;
  [Tooltip("you can tint the final blurred image with a color, set it to white if you just want blur")]
  public Color finalPauseColorTint = new Color(0.88f, 0.88f, 0.88f, 1f);

  public float fadeOutDuration = 1f;

  public UnityEvent OnBlurringFullyFinalized;
  public UnityEvent OnRestoreFullyFinished;

  public Shader shader;

  Camera _Cam;
  Camera Cam
  {
    get
    {
      if (!_Cam)
        _Cam = GetComponent<Camera>();
      return _Cam;
    }
  }

  Material _blurMat;
  /// <summary>
  /// Created on first use from shader, so shader must be assigned before any blur or fade runs.
  /// _AspectFix is set to one, which applies no aspect correction.
  /// </summary>
  Material blurMat
  {
    get
    {
      if (!_blurMat)
      {
        _blurMat = new Material(shader);
        _blurMat.SetVector("_AspectFix", Vector3.one);
      }

      return _blurMat;
    }
  }

  RenderTexture blurCacheRTA;
  RenderTexture blurCacheRTB;

  /// <summary>
  /// Holds at most one pending request. OnPostRender compares it with CallStartBlurNow or
  /// CallStartRestore to decide which phase end replays it.
  /// </summary>
  System.Action delayMethodToCall;

  State _state;

  public State ProcessState { get { return _state; } private set { _state = value; } }

  int blurFrameCounter;
  bool earlyExitFadingOutFlag = false;
  /// <summary>
  /// Set when a restore is requested mid-blur; it stops further passes, so the next OnPostRender
  /// takes the blur-finished branch at once.
  /// </summary>
  bool earlyCancelBlurWarning = false;

  float fadeOutStartTime;

  RenderTexture finalBlitTexture;

  int cacheRTWidth;
  int cacheRTHeight;


  public void CallStartBlurNow()
  {
    // A blur can only start from Disable, or be queued during FadingOut; calls while blurring or
    // already blurred are ignored.
    if (ProcessState != State.Disable && ProcessState != State.FadingOut)
      return;

    if (ProcessState == State.FadingOut)
    {
      Debug.LogWarning("Still processing, override delay call when complete, so this command will start right after current process finished");
      delayMethodToCall = CallStartBlurNow;
      return;
    }

    CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.StartPauseAndPassResultToBlurRendererImmdiately_fromCameraPauseBlurRendererOnly();
  }

  public void CallStartBlurNowFromFrameworkInput(RenderTexture inputFrame)
  {
    Debug.Log("Start real action - blur now");

    // Stores the current screen size so Update's size check does not fire again straight after
    // this start.
    calculateCacheRTWidthHeight();
    previousScreenWidth = Screen.width;
    previousScreenHeight = Screen.height;

    delayMethodToCall = null;
    // Frees the cache textures of any earlier run before new ones are taken.
    ReleaseAllRT();

    blurFrameCounter = 0;

    ProcessState = State.BlurringBlit;
    blurCacheRTA = RenderTexture.GetTemporary(cacheRTWidth, cacheRTHeight);

    // The copy is made with flipping on for these graphics APIs and without it for the others,
    // such as OpenGL.
    bool shouldFlipTextureResult = SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D11 ||
                                   SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D12 ||
                                    SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D9 ||
                                    SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Metal ||
                                    SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Vulkan;

    C4GraphicsUtil.Blit(inputFrame, blurCacheRTA, shouldFlipTextureResult);
    // The camera must be enabled for OnPostRender to run each frame; the fade-out end disables it
    // again.
    Cam.enabled = true;
  }

  public void CallStartRestore()
  {
    // A restore is accepted only while blurring or after blurring; it is queued while blurring and
    // sent on once blurring is finished.
    if (ProcessState != State.BlurFinBlit && ProcessState != State.BlurringBlit)
      return;

    if (ProcessState == State.BlurringBlit)
    {
      Debug.LogWarning("Still processing bluring, override delay call when complete, so this command will start right after current process finished");
      delayMethodToCall = CallStartRestore;
      earlyCancelBlurWarning = true;
      return;
    }

    CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.EndPauseAndUnBlurImmdiately_fromCameraPauseBlurRendererOnly();
  }

  public void RealAction_Restore()
  {
    Debug.Log("Start real action - restore now");

    earlyCancelBlurWarning = false;
    delayMethodToCall = null;
    // The fade timeline is measured from this Time.time in OnPostRender.
    ProcessState = State.FadingOut;
    fadeOutStartTime = Time.time;
  }


  void Update()
  {
    detectUpdateScreenWidthHeightChange();
  }

  void OnPostRender()
  {
    // The camera and the active target are pointed at the manager's frame buffer texture before
    // any drawing this frame.
    Cam.targetTexture = CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT;
    RenderTexture.active = CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT;

    if (ProcessState == State.FadingOut)
    {
      float elapsedTime = Time.time - fadeOutStartTime;
      if (elapsedTime < fadeOutDuration && !earlyExitFadingOutFlag)
      {
        // Example: fadeOutDuration 1 and 0.25 s elapsed give t = 0.25, so the color is a quarter
        // of the way from the tint to white and alpha is 0.75.
        float t = elapsedTime / fadeOutDuration; // 0 to 1
        Color targetColor = Color.Lerp(finalPauseColorTint, Color.white, t);
        targetColor.a = Mathf.Lerp(1f, 0f, t);
        blurMat.color = targetColor;
        C4GraphicsUtil.JustDrawFullScreenQuadAtCurrentRenderTarget(finalBlitTexture, blurMat, 2);
      }
      else
      {
        Debug.Log("restore fade out fin");
        earlyExitFadingOutFlag = false;

        ReleaseAllRT();
        if (OnRestoreFullyFinished != null)
          OnRestoreFullyFinished.Invoke();
        ProcessState = State.Disable;

        // Only a queued blur is replayed here; a queued restore is replayed when blurring
        // finishes.
        if (delayMethodToCall == CallStartBlurNow)
        {
          delayMethodToCall();
          delayMethodToCall = null;
        }

        Cam.enabled = false;
      }

      return;
    }

    if (ProcessState == State.BlurringBlit 
      && blurFrameCounter < totalBlurFrameNum 
      && !earlyCancelBlurWarning)
    {
      // Ping-pong: an even counter reads A and writes B, an odd counter reads B and writes A. Each
      // pass takes the destination and frees the source, and finalBlitTexture always points at the
      // newest result.
      if (blurFrameCounter % 2 == 0)
      {
        blurCacheRTB = RenderTexture.GetTemporary(cacheRTWidth, cacheRTHeight);

        C4GraphicsUtil.Blit(blurCacheRTA, blurCacheRTB, blurMat, 0, insertClearInCustomBlitMethod: false, flipY: true);

        RenderTexture.ReleaseTemporary(blurCacheRTA);
        blurCacheRTA = null;
        finalBlitTexture = blurCacheRTB;
      }
      else
      {
        blurCacheRTA = RenderTexture.GetTemporary(cacheRTWidth, cacheRTHeight);

        C4GraphicsUtil.Blit(blurCacheRTB, blurCacheRTA, blurMat, 0, insertClearInCustomBlitMethod: false, flipY: true);

        RenderTexture.ReleaseTemporary(blurCacheRTB);
        blurCacheRTB = null;
        finalBlitTexture = blurCacheRTA;
      }
      blurFrameCounter++;

    }
    else if (ProcessState == State.BlurringBlit)
    {
      Debug.Log("Blur fin");
      earlyCancelBlurWarning = false;

      if (OnBlurringFullyFinalized != null)
        OnBlurringFullyFinalized.Invoke();
      ProcessState = State.BlurFinBlit;

      if (delayMethodToCall == CallStartRestore)
        StartCoroutine(delayCall());
    }

    // The blits above may have changed the targets, so both are set back before the final draw.
    if (Cam.targetTexture != CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT)
      Cam.targetTexture = CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT;
    if (RenderTexture.active != CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT)
      RenderTexture.active = CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT;

    // Tint ramp: with 10 frames, after 5 passes the color is halfway from white to
    // finalPauseColorTint; once all passes are done it is the full tint.
    blurMat.color = Color.Lerp(Color.white, finalPauseColorTint, (float)blurFrameCounter / totalBlurFrameNum);
    RenderTexture textureToBlit;

    textureToBlit = this.finalBlitTexture;

    // Runs in BlurFinBlit too, so the held image is redrawn every frame while paused.
    C4GraphicsUtil.Blit(textureToBlit, CSingleton<C4FrameBufferWrapperRTManager>.Instance.CorrectFrameBufferRT, blurMat, passNum: 1, insertClearInCustomBlitMethod: false, flipY: true);
  }
  protected override void OnDestroy()
  {
    ReleaseAllRT();
    base.OnDestroy();
  }

  IEnumerator delayCall()
  {
    // Waits for the end of the frame before the stored request is run.
    yield return new WaitForEndOfFrame();

    delayMethodToCall();
    delayMethodToCall = null;
  }

  /// <summary>
  /// Start at -1 so the first Update always counts as a size change.
  /// </summary>
  int previousScreenWidth = -1;
  int previousScreenHeight = -1;
  void detectUpdateScreenWidthHeightChange()
  {
    if (previousScreenWidth != Screen.width || previousScreenHeight != Screen.height)
    {
      previousScreenWidth = Screen.width;
      previousScreenHeight = Screen.height;

      calculateCacheRTWidthHeight();
      // During an active pause the state is forced to BlurFinBlit so CallStartRestore is not
      // queued, then to Disable so CallStartBlurNow is not ignored.
      if (ProcessState != State.Disable && ProcessState != State.FadingOut)
      {
        ProcessState = State.BlurFinBlit;
        CallStartRestore();
        ProcessState = State.Disable;

        CallStartBlurNow();
      }
    }
  }

  void ReleaseAllRT()
  {
    if (blurCacheRTA != null)
    {
      RenderTexture.ReleaseTemporary(blurCacheRTA);
      blurCacheRTA = null;
    }

    if (blurCacheRTB != null)
    {
      RenderTexture.ReleaseTemporary(blurCacheRTB);
      blurCacheRTB = null;
    }
  }

  void calculateCacheRTWidthHeight()
  {// hardcode R8G8B8A8 cache only
    float aspect = (float)Screen.width / Screen.height;

    // Four bytes per pixel at a fixed budget, split by aspect. Example: 0.5 MB gives 125000
    // pixels; at 16:9 the height is (int)sqrt(125000 / 1.778) = 265 and the width (int)(265 ×
    // 1.778) = 471.
    cacheRTHeight = (int)Mathf.Sqrt((memoryMBAllocateToCache * 1000000f / 4) / aspect);
    cacheRTWidth = (int)(cacheRTHeight * aspect);
  }
}
