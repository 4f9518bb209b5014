using UnityEngine;

/// <summary>
/// Decides once per frame, first thing in the framework's OnPreCull, which bloom passes run and
/// whether the main RT copy is made. Nothing registers here; the active objects that need them are
/// looked up each time:
/// - a glow-tagged renderer (C4Bloom_AdditionalRenderToBloomBuffer, any type but the occluder)
///   stays for as long as its scene object, so it is an unlimited-time bloom object and counts
///   only when the bloom preset allows bloom for those alone;
/// - a renderer on the bloom camera's ContributeToBloomBufferOnly mask (effects that come and go)
///   always counts;
/// - a C4RelyPreDataRenderer asks for the main RT copy. It is counted whatever its layer, because
///   C4_EffectEnableDisableNeedRTCopy moves it off the NeedScreenRenderTexture layer while no copy
///   exists.
/// </summary>
public class C4BloomDepthMainRTCopy_CullingManager : CSingleton<C4BloomDepthMainRTCopy_CullingManager>
{
    bool reallyNeed_RelyMainRTRendering;
    bool reallyNeed_renderAnyActualBloomObject;

    public bool ReallyNeed_RelyMainRTRendering
    {
        get
        {
            return reallyNeed_RelyMainRTRendering;
        }
    }

    public bool ReallyNeed_renderAnyActualBloomObject
    {
        get
        {
            return reallyNeed_renderAnyActualBloomObject;
        }
    }

    /// <summary>
    /// The occluders' depth only matters when something glows behind them.
    /// </summary>
    public bool ReallyNeed_reRenderAnyBloomOcculdersDepth
    {
        get
        {
            return reallyNeed_renderAnyActualBloomObject;
        }
    }

    /// <summary>
    /// No effect in the project reads view-space depth from the bloom RT's alpha, so the plain
    /// depth pass is always enough.
    /// </summary>
    public bool ReallyNeed_renderViewSpaceDepthInBloomRTAlpha
    {
        get
        {
            return false;
        }
    }

    public void CallRecalculateBloomCullingState()
    {
        C4BloomDepthRTRenderer bloomDepthRenderer = CSingleton<C4BloomDepthRTRenderer>.Instance;

        bool anyUnlimitedTimeBloomObject = false;
        foreach (C4Bloom_AdditionalRenderToBloomBuffer bloomObject in FindObjectsOfType<C4Bloom_AdditionalRenderToBloomBuffer>())
        {
            if (bloomObject.isActiveAndEnabled && bloomObject.type != C4Bloom_AdditionalRenderToBloomBuffer.Type.TransparentOcculder && bloomObject.GetComponent<Renderer>().enabled)
            {
                anyUnlimitedTimeBloomObject = true;
                break;
            }
        }

        bool anyLimitedTimeBloomObject = false;
        int bloomOnlyLayerMask = bloomDepthRenderer.contributeTobloomBufferOnlyObjectsLayerMask;
        foreach (Renderer renderer in FindObjectsOfType<Renderer>())
        {
            if (renderer.enabled && (bloomOnlyLayerMask & (1 << renderer.gameObject.layer)) != 0)
            {
                anyLimitedTimeBloomObject = true;
                break;
            }
        }

        reallyNeed_renderAnyActualBloomObject = anyLimitedTimeBloomObject ||
            (anyUnlimitedTimeBloomObject && bloomDepthRenderer.allowBloomRenderEvenOnlyUnlimitedTimeBloomObjectExist);

        reallyNeed_RelyMainRTRendering = false;
        foreach (C4RelyPreDataRenderer relyPreDataRenderer in FindObjectsOfType<C4RelyPreDataRenderer>())
        {
            if (relyPreDataRenderer.isActiveAndEnabled)
            {
                reallyNeed_RelyMainRTRendering = true;
                break;
            }
        }
    }
}
