/*
 * A singleton that builds a bloom buffer for the post-process pass using a dedicated camera.
 * RenderBloomRT clears the buffer, can draw occluder depth with a replacement shader, then draws
 * bloom-tagged objects and contribute-only layer objects. It can also add a thresholded extraction
 * of the main image. It then runs a downsample/upsample blur chain and binds the result as
 * _BlurryGlowTex on the C4PostProcessMaterial material. Every temporary render texture comes from
 * GetTempRT and is tracked in one list, so ReleaseAllBloomRelatedRT must run once per frame, after
 * the final blit has read the bound texture. The need predicates decide which stages run, and
 * while the application is not playing most of them report true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class C4BloomDepthRTRenderer : CSingleton<C4BloomDepthRTRenderer>
{
    [Space(5)]
    public bool sceneNeedExtractFromMainRTIntoBloomBuffer;
    public bool forceCurrentSceneToAlwaysRenderLDRExtractionIfBloomIsAllowed;


    [NonSerialized]
    [Space(10)]
    [Tooltip("render all depth again before mainRT starts render, currently only [RenderType = Opaque] 's depth is written, [RenderType = alphaTest]'s depth is NOT written")]
    public bool allowReRenderAllBloomOcculdersDepth = true;
    [Space(10)]
    [Tooltip("render all depth again before mainRT starts render, currently only [RenderType = Opaque] 's depth is written, [RenderType = alphaTest]'s depth is NOT written")]
    public bool allowBloomRenderEvenOnlyUnlimitedTimeBloomObjectExist;


    [Space(20)]
    [Header("Debug RT format performance relationship")]
    [Tooltip("untick to improve performance in mobile, in editor it will always treat as RGBA32 because morden GPU don't have 16bit RT, so always untick it unless rendering is wrong in mobile")]
    public bool debugForceAllRTRGBA32;
    [Tooltip("untick to improve performance in mobile, currently no use, so always untick it")]
    public bool debugForceHDR;

    [Header("Bloom perf setting")]
    public bool rawBloomRTForceRGBA32;

    public bool debugUE4_justPassInputToOutputRTWithoutBlur;
    public bool UE4Bloom_NoBlurFastPath;
    public int UE4BloomFilterTreeHeightOffset;

    [Range(0,2)]
    public int rawBloomBufferDownScale;

    public float realBloomIntensityOffset;
    public float realBloomSoftnessOffset;


    public Shader BloomProShader;

    Material _BloomProMat;
    /// <summary>
    /// The material is created lazily on first use and marked HideAndDontSave, so it is neither
    /// saved with the scene nor shown in the hierarchy. It is rebuilt if it has been destroyed.
    /// </summary>
    Material BloomProMat
    {
        get
        {
            if (!_BloomProMat)
            {
                _BloomProMat = new Material(BloomProShader);
                _BloomProMat.hideFlags = HideFlags.HideAndDontSave;
            }

            return _BloomProMat;
        }
    }

    RenderTexture _rawBloomBufferRT;


    public RenderTexture RawBloomBufferRT
    {
        get
        {
            return _rawBloomBufferRT;
        }

        set
        {
            _rawBloomBufferRT = value;
        }
    }



    public Shader UE4BloomShader;

    Material _UE4BloomMat;
    Material UE4BloomMat
    {
        get
        {
            if (!_UE4BloomMat)
            {
                _UE4BloomMat = new Material(UE4BloomShader);
                _UE4BloomMat.hideFlags = HideFlags.HideAndDontSave;
            }

            return _UE4BloomMat;
        }
    }


    public Camera bloomCamera;

    public Shader bloomReplacementShader;
    public Shader ZWriteOnly_ReplacementShader;
    public Shader ZWrite_ViewSpaceDepthInAlpha_ReplacementShader;

    public LayerMask contributeTobloomBufferOnlyObjectsLayerMask;
    float aspectFix;


    /// <summary>
    /// Does nothing unless final_isAnyBloomPartNeeded. bloomCamera must be assigned, and
    /// LDRExtractionSrc is read only when FinalShouldRenderLDRExtraction is true.
    /// </summary>
    public void RenderBloomRT(RenderTexture LDRExtractionSrc)
    {
        if (final_isAnyBloomPartNeeded())
        {
            // The aspect ratio relative to 16:9. For example, a 2400x1080 screen gives 2.222 /
            // 1.778 = 1.25, so the buffer width becomes 1600 while the height stays 720.
            aspectFix = (float)Screen.width / (float)Screen.height / (1.7777778f);

            int width = (int)(1280 * aspectFix);//name it 16:9
            int height = 720;//name it 16:9

            // Scale first, then halve once per downscale step. With scale 1 and
            // rawBloomBufferDownScale 1, the 1280x720 size becomes 640x360.
            width = (int)(width * rawBloomBufferScale);
            height = (int)(height * rawBloomBufferScale);
            width >>= rawBloomBufferDownScale;
            height >>= rawBloomBufferDownScale;

            // A 16-bit depth buffer is requested only when the occluder depth pass may run,
            // because that pass needs depth to hide bloom behind opaque geometry.
            RawBloomBufferRT = GetTempRT(width, height, (allowReRenderAllBloomOcculdersDepth ? 16 : 0), (rawBloomRTForceRGBA32 ? (RenderTextureFormat.ARGB32) : tryRGBA4444()), RenderTextureReadWrite.Default, 1);
            RawBloomBufferRT.name = "rawBloomBufferRT";
            Color bloomB = new Color(0, 0, 0, 1);

            bloomCamera.targetTexture = RawBloomBufferRT;
            // The render target is also made active so that the GL.Clear and the full-screen quad
            // below land in this buffer.
            RenderTexture.active = RawBloomBufferRT;


            bloomCamera.clearFlags = CameraClearFlags.SolidColor;
            bloomCamera.backgroundColor = bloomB;


            // After the depth pass, clearFlags is set to Nothing so that the later camera renders
            // draw on top of this depth and colour instead of wiping them.
            if (allowReRenderAllBloomOcculdersDepth && BloomCullingManagerScript.ReallyNeed_reRenderAnyBloomOcculdersDepth)
            {
                if (BloomCullingManagerScript.ReallyNeed_renderViewSpaceDepthInBloomRTAlpha)
                {
                    bloomCamera.SetReplacementShader(ZWrite_ViewSpaceDepthInAlpha_ReplacementShader, "RenderType");
                }
                else
                {
                    bloomCamera.SetReplacementShader(ZWriteOnly_ReplacementShader, "RenderType");
                }



                bloomCamera.Render();

                bloomCamera.clearFlags = CameraClearFlags.Nothing;
            }
            else
            {
                //force clear here
                GL.Clear(true, true, bloomB);
                bloomCamera.clearFlags = CameraClearFlags.Nothing;
            }


            if (BloomCullingManagerScript.ReallyNeed_renderAnyActualBloomObject)
            {
                if (allowRenderBloomObjectWithReplacementShaderCamera)
                {
                    bloomCamera.SetReplacementShader(bloomReplacementShader, bloomReplacementTag);
                    bloomCamera.Render();
                }

                if (allowRenderContributeToBloomBufferObjects)
                {
                    // The culling mask is saved and restored around this render so that only this
                    // pass uses the contribute-only layers. Resetting the replacement shader makes
                    // these objects draw with their own shaders.
                    LayerMask cam1CullingMask = bloomCamera.cullingMask;


                    bloomCamera.ResetReplacementShader();
                    bloomCamera.cullingMask = contributeTobloomBufferOnlyObjectsLayerMask;
                    bloomCamera.Render();
                    bloomCamera.cullingMask = cam1CullingMask;
                }
            }


            if (FinalShouldRenderLDRExtraction)
            {
                BloomProMat.SetFloat("_ExtractFromMainRTBloomThreshold", extractFromLDRBloomThreshold);
                BloomProMat.SetFloat("_ExtractFromMainRTBloomIntensity", extractFromLDRBloomIntensity);

                // The value tells the extraction pass whether bloom objects are already in the
                // buffer. It is 1 when they were drawn and 0 when the extraction is the only
                // content; the shader's destination blend reads it.
                if (BloomCullingManagerScript.ReallyNeed_renderAnyActualBloomObject)
                {
                    BloomProMat.SetInt("_ExtractThresholdPassDestBlend", 1);
                }
                else
                {
                    BloomProMat.SetInt("_ExtractThresholdPassDestBlend", 0);
                }

                C4GraphicsUtil.JustDrawFullScreenQuadAtCurrentRenderTarget(LDRExtractionSrc, BloomProMat, 0);
            }

            if (allRenderTexturesDiscardDepthWhenFinished)
            {
                // Only depth is discarded, once every pass that tests against it has finished; the
                // colour stays for the blur.
                RawBloomBufferRT.DiscardContents(false, true);
            }

            if (Final_shouldRenderBloomTexBluringFromRaw)
            {
                renderUE4_FinalCombinedBloomTex();
            }


        }


    }

    /// <summary>
    /// NonSerialized runtime toggles that always start at their field defaults and are not kept in
    /// the scene.
    /// </summary>
    [NonSerialized]
    public bool allowRenderBloomObjectWithReplacementShaderCamera = true;
    [NonSerialized]
    public bool allowRenderContributeToBloomBufferObjects = true;
    [NonSerialized]
    public bool allowRenderBloomFinalBlitApply = true;

    [Range(0, 1)]
    public float extractFromLDRBloomThreshold = 0.7f;

    [Range(0, 8)]
    public float extractFromLDRBloomIntensity = 0.1f;
    [NonSerialized]
    public bool allowBloomRender = true;
    [NonSerialized]
    public bool allowRenderLDRExtraction = true;


    [Space(5)]
    public bool useUE4BloomBlur = true;
    public float UE4UpSampleIntensityCorrectionMul = 1f;
    [Range(0.1f, 1f)]
    public float rawBloomBufferScale = 1;
    [Space(20)]
    [Header("Bloom visual setting (no perf. diff)")]
    [Range(0.001f, 3)]
    public float bloomIntensity = 1.5f;
    [Range(0.001f, 10)]
    public float bloomSoftness = 2;

    [Header("UE4 visual setting (no perf. diff")]
    public Color UE4_upsampleAddFactorColorFromLessBlurrySource = Color.gray;
    public Color UE4_upsampleAddFactorColorFromMoreBlurrySource = Color.gray;
    public float UE4_upsampleBlurSizeMultiplierOfLessBlurrySource = 2;
    public float UE4_upsampleBlurSizeMultiplierOfMoreBlurrySource = 0.6666666f;

    [Header("Additional optimize try")]
    public bool allRenderTexturesDiscardDepthWhenFinished = true;


    public string bloomReplacementTag = "C4Bloom";
    public string depthTexName = "_C4DepthTexture";



    /// <summary>
    /// Each array holds one texture per blur level in four slots. Because the chain indexes up to 3
    /// + UE4BloomFilterTreeHeightOffset, that offset must stay between -3 and 0.
    /// </summary>
    RenderTexture[] downSampleBloomBufferRTs = new RenderTexture[4];
    RenderTexture[] upSampleBloomBufferRTs = new RenderTexture[4];

    [Range(45,1080)]
    public int UE4BloomBlurPipelineStartWidth = 90;

    void renderUE4_FinalCombinedBloomTex()
    {
        if (debugUE4_justPassInputToOutputRTWithoutBlur)
        {
            // The debug path copies the raw buffer into a half-size texture with no blur and binds
            // it directly.
            RenderTexture tempB = GetTempRT(RawBloomBufferRT.width / 2, RawBloomBufferRT.height / 2, 0, RenderTextureFormat.Default);

            C4GraphicsUtil.Blit(RawBloomBufferRT, tempB);
            PostProcessMaterialScript.Mat.SetTexture("_BlurryGlowTex", tempB);

            return;
        }

        if (UE4Bloom_NoBlurFastPath)
        {
            UE4BloomMat.DisableKeyword("FullUE4Blur");
        }
        else
        {
            UE4BloomMat.EnableKeyword("FullUE4Blur");
        }

        int baseWidth = UE4BloomBlurPipelineStartWidth;
        // The first downsample texture is created baseHeight wide and baseWidth tall. For example,
        // a start width of 90 at 16:9 gives baseHeight 160 and a 160x90 texture.
        int baseHeight = Mathf.CeilToInt(baseWidth * 16f / 9f * aspectFix);


        // This factor scales the blur radius to the start width: 90 / 270 = 0.333.
        float countSmallThenItShouldBe = (((float)baseWidth) / 270f);


        // This factor equals the raw buffer height divided by 720, so a 360-high buffer gives 0.5.
        // It is used only for the first downsample.
        float screenScaleFixThenMobileGLowItems = (1f / (720f / ((float)RawBloomBufferRT.height)));

        float realBlurSoftness = bloomSoftness + realBloomSoftnessOffset * 0.25f;

        // With softness 2, offset 0, and the numbers above, the first pass uses 2 x 0.5 x 0.333 =
        // 0.333.
        UE4BloomMat.SetFloat("BloomDownScale", realBlurSoftness * screenScaleFixThenMobileGLowItems * countSmallThenItShouldBe);


        RenderTexture firstDownSample = GetTempRT(baseHeight, baseWidth, 0, RenderTextureFormat.ARGB32);


        int downSamplePass = 0;
        C4GraphicsUtil.Blit(RawBloomBufferRT, firstDownSample, UE4BloomMat, downSamplePass, false, true, true);


        // Later downsamples read textures that already have the fixed pipeline size, so the screen
        // factor is dropped.
        UE4BloomMat.SetFloat("BloomDownScale", realBlurSoftness * countSmallThenItShouldBe);


        RenderTexture lastDownSampleBufferRT = firstDownSample;

        // Each level halves the size, rounding up. From 160x90 with offset 0, the levels are
        // 80x45, 40x23, 20x12 and 10x6.
        for (int i = 0; i < 4 + UE4BloomFilterTreeHeightOffset; i++)
        {
            downSampleBloomBufferRTs[i] = GetTempRT(Mathf.CeilToInt(lastDownSampleBufferRT.width / 2f), Mathf.CeilToInt(lastDownSampleBufferRT.height / 2f), 0, RenderTextureFormat.ARGB32);


            C4GraphicsUtil.Blit(lastDownSampleBufferRT, downSampleBloomBufferRTs[i], UE4BloomMat, downSamplePass, false, true, true);

            lastDownSampleBufferRT = downSampleBloomBufferRTs[i];
        }

        Vector2 upScaleMul = new Vector2(UE4_upsampleBlurSizeMultiplierOfLessBlurrySource, UE4_upsampleBlurSizeMultiplierOfMoreBlurrySource);

        UE4BloomMat.SetVector("BloomUpScales", upScaleMul * realBlurSoftness * countSmallThenItShouldBe);



        Color upsampleAddLessBlurryFactor = UE4_upsampleAddFactorColorFromLessBlurrySource;
        Color upsampleAddMoreBlurryFactorGray = UE4_upsampleAddFactorColorFromMoreBlurrySource;

        // Multiplying by 7 cancels the division by 7 in the tints below, so the fast path adds
        // each source at its full factor.
        if (UE4Bloom_NoBlurFastPath)
        {
            upsampleAddLessBlurryFactor *= 7;
            upsampleAddMoreBlurryFactorGray *= 7;
        }


        upsampleAddLessBlurryFactor *= UE4UpSampleIntensityCorrectionMul;
        upsampleAddMoreBlurryFactorGray *= UE4UpSampleIntensityCorrectionMul;


        UE4BloomMat.SetColor("BloomTintA", Color.white / 7 * upsampleAddLessBlurryFactor);
        UE4BloomMat.SetColor("BloomTintB", Color.white / 7 * upsampleAddMoreBlurryFactorGray);



        // The smallest downsample seeds the upsample chain. Each loop step doubles the previous
        // upsample and blends in the downsample one level larger, bound as _SecondTex. From 10x6
        // the steps give 20x12, 40x24 and 80x48.
        upSampleBloomBufferRTs[3 + UE4BloomFilterTreeHeightOffset] = downSampleBloomBufferRTs[3 + UE4BloomFilterTreeHeightOffset];

        RenderTexture lastSmallerUpSampleBufferRT = upSampleBloomBufferRTs[3 + UE4BloomFilterTreeHeightOffset];


        for (int i = 3 + UE4BloomFilterTreeHeightOffset; i >= 1; i--)
        {
            int currentBlit_i = i;

            // bloomIntensity is applied only on the last step, which writes slot 0. With intensity
            // 1.5 and offset 0, both tints are multiplied by 1.5.
            if (currentBlit_i == 1)
            {
                //apply the bigger BloomIntensity factor when upsample to the last upsample buffer
                float bloomIntensityOffsetFactor = realBloomIntensityOffset * 0.33f;

                UE4BloomMat.SetColor("BloomTintA", Color.white / 7 * upsampleAddLessBlurryFactor * (bloomIntensity + bloomIntensityOffsetFactor));
                UE4BloomMat.SetColor("BloomTintB", Color.white / 7 * upsampleAddMoreBlurryFactorGray * (bloomIntensity + bloomIntensityOffsetFactor));
            }


            RenderTexture currentLargerUpSampleBufferRT = GetTempRT(lastSmallerUpSampleBufferRT.width * 2, lastSmallerUpSampleBufferRT.height * 2, 0, RenderTextureFormat.ARGB32);

            UE4BloomMat.SetTexture("_SecondTex", downSampleBloomBufferRTs[currentBlit_i - 1]);
            int upSamplePass = 1;
            C4GraphicsUtil.Blit(lastSmallerUpSampleBufferRT, currentLargerUpSampleBufferRT, UE4BloomMat, upSamplePass, false, true, true);

            lastSmallerUpSampleBufferRT = currentLargerUpSampleBufferRT;

            upSampleBloomBufferRTs[currentBlit_i - 1] = currentLargerUpSampleBufferRT;
        }

        // Slot 0 is bound but not released here. It stays valid only until
        // ReleaseAllBloomRelatedRT runs.
        PostProcessMaterialScript.Mat.SetTexture("_BlurryGlowTex", upSampleBloomBufferRTs[0]);

    }


    List<RenderTexture> getTempRTListForReleaseAllAtOnce = new List<RenderTexture>();
    /// <summary>
    /// Releases every texture handed out by GetTempRT since the last call, including the one bound
    /// as _BlurryGlowTex, and empties the tracking list.
    /// </summary>
    public void ReleaseAllBloomRelatedRT()
    {
        ReleaseAllGetTempRT();
    }

    C4PostProcessMaterial _postProcessMaterialScript;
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


    C4BloomDepthMainRTCopy_CullingManager _bloomCullingManagerScript;
    public C4BloomDepthMainRTCopy_CullingManager BloomCullingManagerScript
    {
        get
        {
            if (!_bloomCullingManagerScript)
            {
                _bloomCullingManagerScript = C4BloomDepthMainRTCopy_CullingManager.Instance;
            }

            return _bloomCullingManagerScript;
        }
    }


    /// <summary>
    /// Uses ARGB32 when the debug flag forces it. Otherwise it uses ARGB4444 where the device
    /// supports it, and the platform default format where it does not.
    /// </summary>
    RenderTextureFormat tryRGBA4444()
    {
        if (debugForceAllRTRGBA32)
        {
            return RenderTextureFormat.ARGB32;
        }

        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB4444))
        {
            return RenderTextureFormat.ARGB4444;
        }
        else
        {
            return RenderTextureFormat.Default;
        }
    }

    /// <summary>
    /// Non-positive sizes are raised to 4 so that the chain's integer halving cannot ask for an
    /// empty texture. Every returned texture is recorded for bulk release.
    /// </summary>
    public RenderTexture GetTempRT(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite RTRW = RenderTextureReadWrite.Default, int AA = 1)
    {
        if (width <= 0)
        {
            width = 4;
        }

        if (height <= 0)
        {
            height = 4;
        }

        RenderTexture returnRT = RenderTexture.GetTemporary(width, height, depth, format, RTRW, AA);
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

    /// <summary>
    /// The texture is removed from the tracking list before release, so a later bulk release does
    /// not release it a second time.
    /// </summary>
    void ReleaseSingleGetTempRT(RenderTexture rt)
    {
        getTempRTListForReleaseAllAtOnce.Remove(rt);

        RenderTexture.ReleaseTemporary(rt);
    }

    RenderTexture discardRTContent(RenderTexture input)
    {
        input.DiscardContents();

        return input;
    }

    public bool final_isAnyBloomPartNeeded()
    {
        if (!Application.isPlaying)
        {
            return true;
        }

        return allowBloomRender && Really_NeedRawBloomRT; //(LDR extraction will turn rawDepth  to rawBloomRT)
    }

    public bool final_isAnyBloomObjectRenderingNeeded()
    {
        if (!Application.isPlaying)
        {
            return true;
        }

        return allowBloomRender && Final_shouldRenderBloomTexBluringFromRaw;
    }

    public bool final_isBloomNeededToOutputWhenFinalBlit()
    {
        if (!Application.isPlaying)
        {
            return true;
        }

        // The final blit needs bloom when a blurred bloom texture is made or extraction runs, and
        // only while both global toggles allow it.
        bool a = allowBloomRender && allowRenderBloomFinalBlitApply &&
                (final_isAnyBloomObjectRenderingNeeded() || FinalShouldRenderLDRExtraction);

        return a;
    }

    public bool Really_NeedRawBloomRT
    {
        get
        {
            if (!Application.isPlaying)
            {
                return true;
            }

            // The raw buffer is needed if any stage writes into it or reads from it: depth, bloom
            // objects, extraction or blur.
            if ( BloomCullingManagerScript.ReallyNeed_reRenderAnyBloomOcculdersDepth ||
                 BloomCullingManagerScript.ReallyNeed_renderAnyActualBloomObject ||
                 Final_shouldRenderBloomTexBluringFromRaw ||
                 FinalShouldRenderLDRExtraction ||
                 BloomCullingManagerScript.ReallyNeed_renderViewSpaceDepthInBloomRTAlpha
                )
            {
                return true;
            }

            return false;
        }
    }

    public bool ReallyNeed_renderBloomTexBluringFromRaw_IgnoreQualitySetting
    {
        get
        {
            if (!Application.isPlaying)
            {
                return true;
            }

            // This matches Final_shouldRenderBloomTexBluringFromRaw, except that it ignores the
            // allowRenderLDRExtraction toggle.
            if (BloomCullingManagerScript.ReallyNeed_renderAnyActualBloomObject ||
                shouldRenderLDR_Extraction_IgnoreQualitySetting)
            {
                return true;
            }


            return false;
        }
    }

    public bool Final_shouldRenderBloomTexBluringFromRaw
    {
        get
        {
            if (!Application.isPlaying)
            {
                return true;
            }

            if (BloomCullingManagerScript.ReallyNeed_renderAnyActualBloomObject ||
                FinalShouldRenderLDRExtraction)
            {
                return true;
            }


            return false;
        }
    }

    public bool FinalShouldRenderLDRExtraction
    {
        get
        {
            // This getter has no play-mode check. Bloom objects drawn through the replacement
            // camera force extraction on. Because && binds tighter than ||, the force flag alone
            // is also enough.
            if (BloomCullingManagerScript.ReallyNeed_renderAnyActualBloomObject &&
                allowRenderBloomObjectWithReplacementShaderCamera)
            {
                return true;
            }

            return allowRenderLDRExtraction && shouldRenderLDR_Extraction_IgnoreQualitySetting
                || forceCurrentSceneToAlwaysRenderLDRExtractionIfBloomIsAllowed;
        }
    }

    public bool shouldRenderLDR_Extraction_IgnoreQualitySetting
    {
        get
        {
            // Extraction is pointless when intensity is 0 or the threshold is 1. For example, a
            // threshold of 1 returns false even when the scene flag is set.
            return sceneNeedExtractFromMainRTIntoBloomBuffer &&
                   extractFromLDRBloomIntensity > 0 && extractFromLDRBloomThreshold < 1;
        }
    }
}
