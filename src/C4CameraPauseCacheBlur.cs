/*
 * Turns this camera into its own pause screen. On the first frame after a pause request it renders
 * the scene into a reduced-size cache texture. It then blurs that cache once per frame while its
 * culling mask is 0 and it clears to a solid color, so it only redraws the cached image to the
 * screen. Cameras drawn before it can be disabled during the pause. A restore puts back the saved
 * culling mask, clear flags and cameras and fades the blurred image out. SetBlurCacheEnable is the
 * public entry point. Requests that arrive mid-phase are queued in delayMethodToCall, and a screen
 * resize during a pause restarts the process.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public class C4CameraPauseCacheBlur : MonoBehaviour
{
  /// <summary>
  /// FirstFrameCache is the single frame in which the camera's normal render goes into the cache
  /// texture instead of the screen.
  /// </summary>
  public enum State
  {
    Disable,
    FirstFrameCache,
    BlurringBlit,
    BlurFinBlit,
    FadingOut,
  }

  /// <summary>
  /// The values are depth-buffer bit counts passed to RenderTexture.GetTemporary; Auto is resolved
  /// in determineCacheRTDepth.
  /// </summary>
  public enum Depth
  {
    Auto = -1,
    NoDepth = 0,
    DepthOnly = 16,
    DepthAndStencil = 24,
  }

  [Tooltip("should log cache events in console?")]
  public bool shouldLogDebugMessage;

  [Tooltip("pick the least depth option for this camera's cache, NoDepth(0bit) -> DepthOnly(16bit) -> DepthAndStencil(24bit)")]
  public Depth cacheRenderingDepth = Depth.Auto;

  [Tooltip("number of frame to process blur(1 blur per frame), it is frame dependent")]
  [Range(1, 60)]
  public int totalBlurFrameNum = 10;
  [Tooltip("the lower the memory usage, the more blurry the final image, but it makes the final image blocky")]
  [Range(0.01f, 4f)]
  public float memoryMBAllocateToCache = 0.5f;
  [Tooltip("you can tint the final blurred image with a color, set it to white if you just want blur")]
  public Color finalPauseColorTint = new Color(0.88f, 0.88f, 0.88f, 1f);
  [Tooltip("cameras earlier than this will not affect final result when pausing, so enable this toggle can save battery")]
  public bool autoDisableEarlyCameraWhenPausing = true;
  [Tooltip("will make Blit sample correct portion of the screen")]
  public bool correctToTargetAspect;
  public float targetAspect = 16f / 9f;
  public float fadeOutDuration = 1f;

  public UnityEvent OnBlurringFullyFinalized;
  public UnityEvent OnRestoreFullyFinished;

#pragma warning disable 0414
  /// <summary>
  /// Serialized but hidden. If it is empty, blurMat looks the shader up by name when first used.
  /// </summary>
  [SerializeField]
  [HideInInspector]
  Shader blurCacheShader;
#pragma warning restore 0414

  State _state;

  public State ProcessState { get { return _state; } private set { _state = value; } }

  Material _blurMat;
  Material blurMat
  {
    get
    {
      if (_blurMat == null)
      {
        if (blurCacheShader == null)
        {
          blurCacheShader = Shader.Find("Hidden/C4CameraPauseCacheBlur");
        }

        _blurMat = new Material(blurCacheShader)
        {
          hideFlags = HideFlags.DontSave
        };
      }

      return _blurMat;
    }
  }

  Camera _cam;
  Camera Cam
  {
    get
    {
      if (_cam == null)
        _cam = GetComponent<Camera>();
      return _cam;
    }
  }

  RenderTexture blurCacheRTA;
  RenderTexture blurCacheRTB;

  /// <summary>
  /// Stay -1 until calculateCacheRTWidthHeight runs, which CallStartBlurNow and the resize check
  /// both do.
  /// </summary>
  int cacheRTWidth = -1;
  int cacheRTHeight = -1;

  int blurFrameCounter;
  /// <summary>
  /// Saved when a blur starts, and written back on restore or when the component is destroyed
  /// mid-pause.
  /// </summary>
  LayerMask originalLayerMask;
  CameraClearFlags originalClearFlags;

  float fadeOutStartTime;

  System.Action delayMethodToCall;


  public void SetBlurCacheEnable(bool shouldEnable)
  {
    if (shouldEnable)
      CallStartBlurNow();
    else
      CallStartRestore();
  }

  void Update()
  {
    detectUpdateScreenWidthHeightChange();
  }

  void OnPreRender()
  {
    if (ProcessState == State.Disable)
      return;

    if (ProcessState == State.FirstFrameCache)
    {
      // Only this first cache texture gets a depth buffer, because the scene is rendered into it;
      // the ping-pong textures are only blitted to.
      blurCacheRTA = RenderTexture.GetTemporary(cacheRTWidth, cacheRTHeight, determineCacheRTDepth());
      Cam.targetTexture = blurCacheRTA;
      // With Depth or Nothing clear flags the camera would draw over whatever the reused temporary
      // texture holds, so two shader passes prepare it before the render.
      if (originalClearFlags == CameraClearFlags.Depth || originalClearFlags == CameraClearFlags.Nothing)
      {
        Graphics.Blit(null, null as RenderTexture, blurMat, 3);  // reset rt not only color but also depth
        Graphics.Blit(null, blurCacheRTA, blurMat, 4);
      }
    }

    // Sends the fading camera back to the screen.
    if (ProcessState == State.FadingOut)
      Cam.targetTexture = null;
  }

  void OnPostRender()
  {
    if (ProcessState == State.Disable)
      return;

    if (ProcessState == State.FirstFrameCache)
    {
      if (autoDisableEarlyCameraWhenPausing)
      {
        // Each camera with a lower depth than this one is disabled and recorded, so it can be
        // turned back on at restore or destroy.
        Camera[] cams = Camera.allCameras;
        for (int i = 0; i < cams.Length; i++)
        {
          if (cams[i].depth < Cam.depth)
          {
            EarlyCamRestore camRestoreData = new EarlyCamRestore();
            camRestoreData.cam = cams[i];
            camRestoreData.camDepth = cams[i].depth;
            earlyCamList.Add(camRestoreData);
            cams[i].enabled = false;
          }
        }
      }

      // The first blur pass below runs in this same frame, on the cache just rendered.
      ProcessState = State.BlurringBlit;

      // From now on the camera renders no scene objects; the visible image comes only from the
      // final blit.
      Cam.cullingMask = 0;
      Cam.clearFlags = CameraClearFlags.SolidColor;
    }

    if (ProcessState == State.FadingOut)
    {
      float elapsedTime = Time.time - fadeOutStartTime;
      if (elapsedTime < fadeOutDuration)
      {
        float t = elapsedTime / fadeOutDuration; // 0 to 1
        Color targetColor = Color.Lerp(finalPauseColorTint, Color.white, t);
        targetColor.a = Mathf.Lerp(1f, 0f, t);
        blurMat.color = targetColor;
        // After totalBlurFrameNum passes, an even count ends with a write to A and an odd count
        // with a write to B. For example, 10 passes end on counter 9, which writes A.
        if (totalBlurFrameNum % 2 == 0)
          Graphics.Blit(blurCacheRTA, null, blurMat, 2);
        else
          Graphics.Blit(blurCacheRTB, null, blurMat, 2);
      }
      else
      {
        DebugLog("restore fade out fin");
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
      }

      return;
    }

    // No state check is needed here. In BlurFinBlit the counter already equals totalBlurFrameNum,
    // so only the BlurringBlit frames do passes.
    if (blurFrameCounter < totalBlurFrameNum)
    {
      if (blurFrameCounter % 2 == 0)
      {
        blurCacheRTB = RenderTexture.GetTemporary(cacheRTWidth, cacheRTHeight);
        Cam.targetTexture = blurCacheRTB;
        Graphics.Blit(blurCacheRTA, blurCacheRTB, blurMat, 0);

        RenderTexture.ReleaseTemporary(blurCacheRTA);
        blurCacheRTA = null;
      }
      else
      {
        blurCacheRTA = RenderTexture.GetTemporary(cacheRTWidth, cacheRTHeight);
        Cam.targetTexture = blurCacheRTA;
        Graphics.Blit(blurCacheRTB, blurCacheRTA, blurMat, 0);

        RenderTexture.ReleaseTemporary(blurCacheRTB);
        blurCacheRTB = null;
      }
      blurFrameCounter++;
    }
    else if (ProcessState == State.BlurringBlit)
    {
      DebugLog("Blur fin");
      if (OnBlurringFullyFinalized != null)
        OnBlurringFullyFinalized.Invoke();
      ProcessState = State.BlurFinBlit;

      if (delayMethodToCall == CallStartRestore)
        StartCoroutine(delayCall());
    }

    // Both targets are cleared so the final blit goes to the screen.
    Cam.targetTexture = null;
    RenderTexture.active = null;

    blurMat.color = Color.Lerp(Color.white, finalPauseColorTint, (float)blurFrameCounter / totalBlurFrameNum);
    RenderTexture finalBlitTexture;
    // Uses the same parity rule as the fade-out to pick whichever texture the last pass wrote.
    if (blurFrameCounter % 2 == 0)
      finalBlitTexture = blurCacheRTA;
    else
      finalBlitTexture = blurCacheRTB;

    Graphics.Blit(finalBlitTexture, null, blurMat, 1);  // set targetRT to null
  }

  void OnDestroy()
  {
    ReleaseAllRT();

    // If the component is destroyed during a pause, the camera's saved mask and clear flags are
    // written back.
    if (ProcessState != State.Disable)
    {
      Cam.cullingMask = (int)originalLayerMask;
      Cam.clearFlags = originalClearFlags;
    }

    for (int i = 0; i < earlyCamList.Count; i++)
    {
      earlyCamList[i].cam.enabled = true;
    }
  }

  IEnumerator delayCall()
  {
    yield return new WaitForEndOfFrame();

    delayMethodToCall();
    delayMethodToCall = null;
  }

  /// <summary>
  /// Size and screen size are updated before the state check, so even a queued request refreshes
  /// them.
  /// </summary>
  void CallStartBlurNow()
  {
    calculateCacheRTWidthHeight();
    previousScreenWidth = Screen.width;
    previousScreenHeight = Screen.height;

    // Any state other than Disable queues the request. A queued blur is replayed only when a
    // fade-out finishes.
    if (ProcessState != State.Disable)
    {
      DebugLogWarning("Still processing, override delay call when complete, so this command will start right after current process finished");
      delayMethodToCall = CallStartBlurNow;
      return;
    }

    DebugLog("Start blur now");
    delayMethodToCall = null;

    ReleaseAllRT();

    blurFrameCounter = 0;
    originalLayerMask = (LayerMask)Cam.cullingMask;
    originalClearFlags = Cam.clearFlags;

    ProcessState = State.FirstFrameCache;

    // Example: a 2560×1080 screen (2.370) against 16:9 (1.778) gives x = 0.75; a 4:3 screen gives
    // y = 1.333 / 1.778 = 0.75.
    Vector2 aspectFix = Vector2.one;
    float currentAspect = (float)Screen.width / (float)Screen.height;
    if (currentAspect > targetAspect)
      aspectFix.x = targetAspect / currentAspect;
    else if (currentAspect < targetAspect)
      aspectFix.y = currentAspect / targetAspect;

    if (correctToTargetAspect)
      blurMat.SetVector("_AspectFix", aspectFix);
    else
      blurMat.SetVector("_AspectFix", new Vector2(1f, 1f));
  }

  void CallStartRestore()
  {
    // A restore needs a finished blur; otherwise it is queued and started by the coroutine when
    // blurring ends.
    if (ProcessState != State.BlurFinBlit)
    {
      DebugLogWarning("Still processing, override delay call when complete, so this command will start right after current process finished");
      delayMethodToCall = CallStartRestore;
      return;
    }

    for (int i = 0; i < earlyCamList.Count; i++)
    {
      earlyCamList[i].cam.enabled = true;
    }
    // Emptying the list lets the next pause record the cameras again.
    earlyCamList.Clear();

    DebugLog("Start restore now");
    delayMethodToCall = null;

    Cam.cullingMask = (int)originalLayerMask;  // without this, it stays pausing forever
    ProcessState = State.FadingOut;
    fadeOutStartTime = Time.time;

    Cam.clearFlags = originalClearFlags;
  }

  int previousScreenWidth = -1;
  int previousScreenHeight = -1;
  void detectUpdateScreenWidthHeightChange()
  {
    if (previousScreenWidth != Screen.width || previousScreenHeight != Screen.height)
    {
      previousScreenWidth = Screen.width;
      previousScreenHeight = Screen.height;

      calculateCacheRTWidthHeight();
      if (ProcessState != State.Disable && ProcessState != State.FadingOut)
      {
        // Forcing BlurFinBlit lets the restore run now; Disable then lets CallStartBlurNow start a
        // fresh cache at the new size.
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

    cacheRTHeight = (int)Mathf.Sqrt((memoryMBAllocateToCache * 1000000f / 4) / aspect);
    cacheRTWidth = (int)(cacheRTHeight * aspect);
  }

  int determineCacheRTDepth()
  {
    if (cacheRenderingDepth != Depth.Auto)
      return (int)cacheRenderingDepth;

    // Auto: a camera drawing to the screen gets 24 bits; otherwise the cache matches its current
    // target texture's depth.
    if (Cam.targetTexture == null)
      return 24;
    return Cam.targetTexture.depth;
  }

  void DebugLog(string message)
  {
    if (shouldLogDebugMessage)
      Debug.Log(message);
  }

  void DebugLogWarning(string message)
  {
    if (shouldLogDebugMessage)
      Debug.LogWarning(message);
  }


  /// <summary>
  /// Remembers a camera disabled for the pause, so it can be enabled again.
  /// </summary>
  struct EarlyCamRestore
  {
    public Camera cam;
    public float camDepth;
  }
  List<EarlyCamRestore> earlyCamList = new List<EarlyCamRestore>();
}
