/*
 * Drives screen effects on the shared material Mat: up to four vertex shock waves, one radial
 * blur, a color tint/brightness/vignette pass and two 3D LUT color corrections. The public Create
 * calls start coroutines that write per-frame values into fields or straight into the material.
 * Each effect keeps a busy flag, so a new request either aborts or stops the running one. Update
 * reads that state every frame, packs shock-wave slots for the GPU, converts 2D LUT textures to 3D
 * when needed and switches shader keywords. isPostProcessNeeded and isScreenMxNPlaneNeeded report
 * from the same state whether any effect changes the image now.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

[ExecuteInEditMode]
public class C4WSPostProcessMaterialControl : C4PostProcessMaterial
{

    //vertex shock wave
    [Header("vertex shock wave")]
    public bool toggleVertexShockWave = true;
   
	
    //3d lut
    [Header("Color correction")]
    public bool allowColorCorrection = true;
    /// <summary>
    /// Target of the special-effect correction; Create3DLUTCall replaces it, and Update converts it
    /// to 3D when its name differs from the last converted one.
    /// </summary>
    public Texture2D SpecialEffectLUT2D;
    /// <summary>
    /// While this is set and constantSceneLUTLerpPercentage is above 0, Update applies it every
    /// frame.
    /// </summary>
    public Texture2D constantSceneLUT2D;
    [NonSerialized]
    public float constantSceneLUTLerpPercentage = 1f;

    //vertex shock wave
    Coroutine[] runningShockWaves = new Coroutine[4];
    /// <summary>
    /// Slot ids in the order they were taken, so the front holds the oldest running wave when all
    /// four slots are busy.
    /// </summary>
    Queue<int> shockwaveQueueRecord = new Queue<int>(4);
    /// <summary>
    /// Busy slots are packed to the front of these arrays before upload; distortion entries past
    /// the busy count are zeroed.
    /// </summary>
    Vector4[] finalDistortionParamsArrayToGPU = new Vector4[] { Vector4.zero, Vector4.zero, Vector4.zero, Vector4.zero };
    Vector4[] finalShockWavePosArrayToGPU = new Vector4[] { Vector4.zero, Vector4.zero, Vector4.zero, Vector4.zero };

    //radial blur
    Coroutine runningRadialBlur = null;
    /// <summary>
    /// UI Z pre-pass setting captured when the current blur started, so CreateRadialBlur can
    /// restore it after stopping that run.
    /// </summary>
    bool radialBlurOriginalShouldZPrePass;
    [Header("Radial Blur")]
    public bool enableRadialBlur = true;
    /// <summary>
    /// Requested qualities above this are lowered to it by comparing the enum's underlying values:
    /// x7 with a maximum of x4 becomes x4.
    /// </summary>
    public RadialBlurQuality maximumRadialBlurQuality = RadialBlurQuality.x4;

    //color correction
    private Coroutine runningColorCorrection;

    //color tint brightness vignette
    private Coroutine runningeColorTintBrightnessVignett;
    public bool IsColorTintBrightnessVignetteUsing
    {
        get
        {
            return _isColorTintBrightnessVignetteUsing;
        }
    }

    /// <summary>
    /// If an animation is already running, this either returns unchanged or stops the old coroutine
    /// and starts the new one, which enables the keyword again at once.
    /// </summary>
    public void CreateColorTintBrightnessVignette(Gradient colorTintCurve, float brightness, AnimationCurve normalizedBrightnessCurve,
            AnimationCurve vignetteSharpnessCurve, AnimationCurve vignetteDarknessCurve , AnimationCurve effectStrength,
        Vector3 worldPos, bool useWorldPosAsVignetteCenter, float duration, bool stopAllCurrentColorTintBrightnessVignetteAndStartThis)
    {

        if (_isColorTintBrightnessVignetteUsing)
        {
            if (!stopAllCurrentColorTintBrightnessVignetteAndStartThis)
            {
                Debug.Log("ColorTintBrightnessVignett is still using, caller decided to abort. please wait until previous color correction finish");
                return;
            }
            else
            {
                StopCoroutine(runningeColorTintBrightnessVignett);
            }
        }
        runningeColorTintBrightnessVignett = StartCoroutine(goThoughOneColorTintBrightnessVignette(colorTintCurve, brightness, normalizedBrightnessCurve,
            vignetteSharpnessCurve, vignetteDarknessCurve, worldPos, useWorldPosAsVignetteCenter, effectStrength, duration));
    }

    //Radial Blur

    public float radialBlurCurrentIntensity { get; private set; }
    /// <summary>
    /// The underlying values order the qualities for the cap against maximumRadialBlurQuality;
    /// goThoughOneRadialBlur maps each to one shader keyword.
    /// </summary>
    public enum RadialBlurQuality
    {
        x2 = 2,
        x3 = 3,
        x4 = 4,
        x7 = 7,
    }

    /// <summary>
    /// NDC position per slot id 0-3, written each frame by that slot's coroutine.
    /// </summary>
    Vector4[] explosionPositions = new Vector4[] { Vector4.zero, Vector4.zero, Vector4.zero, Vector4.zero };
    /// <summary>
    /// Per slot (intensity, radius, width, aspect ratio), in the same slot order as
    /// explosionPositions.
    /// </summary>
    Vector4[] distortionParams = new Vector4[] { Vector4.zero, Vector4.zero, Vector4.zero, Vector4.zero };

    //color correction
    private Texture3D convertedConstScene3DLut;
    /// <summary>
    /// The conversion cache is keyed on the texture name only; a different name triggers a fresh
    /// conversion.
    /// </summary>
    private string previousConstScene3DLutName;
    private Texture3D convertedSpecialEffect3DLut;
    private string previousSpecialEffectTex2DName;
    /// <summary>
    /// Blend factor 0-1 written by goThoughOneColorCorrection; Update picks the lerp-ratio keyword
    /// while it is below 1.
    /// </summary>
    private float currentSpecialEffect3DLUTLerpRatio;

    private bool[] _avalibleShockWaves;
    public bool IsColorCorrectionUsing
    {
        get
        {
            return _isSpecialEffectColorCorrectionUsing;
        }
    }
    /// <summary>
    /// SpecialEffectLUT2D is set before the coroutine starts, so the next Update converts the new
    /// texture; the last argument decides whether a running correction is stopped or this call
    /// aborts.
    /// </summary>
    public void Create3DLUTCall(Texture2D target3DLUTTexture, AnimationCurve normalizedLerpCurve, float duration, bool stopAllCurrentColorCorrectionAndStartThis = true)
    {
        if (_isSpecialEffectColorCorrectionUsing)
        {
            if (!stopAllCurrentColorCorrectionAndStartThis)
            {
                Debug.Log("color correction is still using, caller decided to abort. please wait until previous color correction finish");
                return;
            }
            else
            {
                StopCoroutine(runningColorCorrection);
            }
        }
        SpecialEffectLUT2D = target3DLUTTexture;
        runningColorCorrection = StartCoroutine(goThoughOneColorCorrection(target3DLUTTexture, normalizedLerpCurve, duration));
    }
    /// <summary>
    /// WHOEVER CALLING THIS COROUTINE SHOULD TAKE OF ABOUT THE EFFECT BEHAVIOUR AFTER RADIAL BLUR COROUTINE END
    /// </summary>
    public bool IsRadialBlurCoroutineUsing
    {
        get
        {
            return _isRadialBlurCoroutineUsing;
        }
    }
    /// <summary>
    /// The blur tracks worldPos with the quality from the data set, capped by
    /// maximumRadialBlurQuality.
    /// </summary>
    public void CreateRadialBlur(Vector3 worldPos, RadialBlurDataSet radialBlurDataSet, bool stopAllRadialBlurAndStartThis = true)
    {
        if (_isRadialBlurCoroutineUsing)
        {
            if (!stopAllRadialBlurAndStartThis)
            {
                Debug.Log("radial blur is still using, caller decided to abort. please wait until previous radial blur finish");
                return;
            }
            // Stopping skips the coroutine's tail, so its keywords and the UI Z pre-pass are
            // reset here before the new run records its original.
            StopCoroutine(runningRadialBlur);
            Mat.DisableKeyword("_RadialBlur2");
            Mat.DisableKeyword("_RadialBlur3");
            Mat.DisableKeyword("_RadialBlur4");
            Mat.DisableKeyword("_RadialBlur");
            CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.shouldZPrePass2DUIArea = radialBlurOriginalShouldZPrePass;
        }
        runningRadialBlur = StartCoroutine(goThoughOneRadialBlur(worldPos, radialBlurDataSet, radialBlurDataSet.quality));
    }
    [Serializable]
    public class RadialBlurDataSet
    {
        public RadialBlurQuality quality;
        public AnimationCurve intensityCurve;
        public float duration;
        public float intensity;
    }

    /// <summary>
    /// normally, we would want to retaining some trail of shock wave, so the shockwave will fade out
    /// however, all shockwave pass through that 'point'. AKA it should be removed completely from shader, in that case, not materials are needed
    /// </summary>
    public void CreateShockWave(Vector3 worldPos, ShockWaveDataSet curveDataSet)
    {
        // Takes a free slot, stopping the oldest wave when all four are busy; the wave follows
        // worldPos reprojected to NDC every frame.
        int usableID = stopOldestShockWaveIfNoAvaiableAlready_ThenReturnUsableShockWaveID();
        runningShockWaves[usableID] = StartCoroutine(goThoughOneShockWave(worldPos, usableID, curveDataSet));
    }
    public void CreateShockWaveUsingDirectNdcPos(Vector2 ndcPos, ShockWaveDataSet curveDataSet)
    {
        int usableID = stopOldestShockWaveIfNoAvaiableAlready_ThenReturnUsableShockWaveID();
        // worldPos is ignored on this path because use3DWorldPos is false; the wave stays at
        // ndcPos, where -1..1 spans the screen.
        runningShockWaves[usableID] = StartCoroutine(goThoughOneShockWave(new Vector3(999f, 999f, 999f) ,usableID, curveDataSet, false, ndcPos));
    }
    [Serializable]
    public class ShockWaveDataSet
    {
        public AnimationCurve intensityCurve;
        public AnimationCurve radiusCurve;
        public AnimationCurve widthCurve;
        public float duration;
        public float intensity;
        public float size;
        public float width;
    }


    //common
    private int stopOldestShockWaveIfNoAvaiableAlready_ThenReturnUsableShockWaveID()
    {
        // Stopping a coroutine skips its own cleanup, so its slot is freed here. Example: waves in
        // slots 0, 1, 2, 3 and a fifth call stops slot 0 and reuses it.
        if (!stillHaveAvalibleShockWave())
        {
            int oldestTime = shockwaveQueueRecord.Dequeue();
            StopCoroutine(runningShockWaves[oldestTime]);
            avalibleShockWaves[oldestTime] = true;
        }

        // The lowest free index is taken and queued at the back, so the queue lists busy slots
        // from oldest to newest.
        int id = getAvalibleShockWaveID();
        avalibleShockWaves[id] = false;
        shockwaveQueueRecord.Enqueue(id);
        return id;
    }
    void Start()
    {
        PassNum = 0;
        // UpdateRadialBlurParam scales the blur centre by the resolution scales, so it is rerun
        // each time those scales change.
        CSingleton<C4DynamicResolutionManager>.Instance.afterUpdateScaleValue += UpdateRadialBlurParam;

    }

    // Update is called once per frame
    void Update()
    {
        //vertex shock wave
        if (toggleVertexShockWave && isShockWaveAffectingRenderingNow())
        {
            // Uploads the packed arrays; isShockWaveAffectingRenderingNow above has already done
            // the same when it returned true.
            returnCheckNeeded_ThenSetShockWaveAllParamToGPU();
            // A count of 3 uses the four-wave variant; the unused packed entry is zeroed.
            switch (shockWaveCountNeededInShader())
            {
                case 1:
                    Mat.EnableKeyword("_VertexShockWaveDistortion");
                    Mat.DisableKeyword("_VertexShockWaveDistortion2");
                    Mat.DisableKeyword("_VertexShockWaveDistortion4");
                    break;
                case 2:
                    Mat.EnableKeyword("_VertexShockWaveDistortion2");
                    Mat.DisableKeyword("_VertexShockWaveDistortion");
                    Mat.DisableKeyword("_VertexShockWaveDistortion4");
                    break;
                case 3:
                case 4:
                    Mat.EnableKeyword("_VertexShockWaveDistortion4");
                    Mat.DisableKeyword("_VertexShockWaveDistortion");
                    Mat.DisableKeyword("_VertexShockWaveDistortion2");
                    break;
            }
        }
        else
        {
            Mat.DisableKeyword("_VertexShockWaveDistortion");
            Mat.DisableKeyword("_VertexShockWaveDistortion2");
            Mat.DisableKeyword("_VertexShockWaveDistortion4");
        }

        //color correction

        if (!allowColorCorrection || !SystemInfo.supports3DTextures)
        {
            // With correction turned off or no 3D texture support, all LUT keywords are cleared
            // and the rest of Update is skipped.
            Mat.DisableKeyword("_SpecialEffect3DLUTColorCorrection_ON");
            Mat.DisableKeyword("_SpecialEffect3DLUTColorCorrectionWithLerpRatio_ON");
            Mat.DisableKeyword("_ConstScene3DLUTColorCorrection_ON");
            Mat.DisableKeyword("_ConstScene3DLUTColorCorrectionWithLerpRatio_ON");
            return;
        }


        if (isConst3DLUTAffectingRenderingNow())
        {
            // Converted again only when no 3D LUT exists yet or the source name changed since the
            // last conversion.
            if (!convertedConstScene3DLut || previousConstScene3DLutName != constantSceneLUT2D.name)
            {
                C4_3DLUTUtil.Convert(constantSceneLUT2D, ref convertedConstScene3DLut, CSingleton<C4_3DLUTResources>.Instance.Identity3DLutTex, 1f);
                previousConstScene3DLutName = constantSceneLUT2D.name;
            }
            // A failed conversion turns this keyword off and returns, so the special-effect
            // section below does not run this frame.
            if (!convertedConstScene3DLut)
            {
                Debug.LogError("const envi 3D Lut not created succesfully, abort LUT process");
                Mat.DisableKeyword("_ConstScene3DLUTColorCorrection_ON");
                return;
            }
            Mat.SetFloat("_ConstScene3DLUTScale", C4_3DLUTUtil.Calculate3DLutScale(convertedConstScene3DLut));
            Mat.SetFloat("_ConstScene3DLUTOffset", C4_3DLUTUtil.Calculate3DLutOffset(convertedConstScene3DLut));
            Mat.SetTexture("_ConstScene3DLUTClutTex", convertedConstScene3DLut);
            Mat.EnableKeyword("_ConstScene3DLUTColorCorrection_ON");
            // Below 1 the lerp-ratio keyword takes over from the plain one and receives the
            // percentage as its ratio.
            if (constantSceneLUTLerpPercentage < 1f)
            {
                Mat.SetFloat("_ConstScene3DLUTLerpRatio", constantSceneLUTLerpPercentage);
                Mat.DisableKeyword("_ConstScene3DLUTColorCorrection_ON");
                Mat.EnableKeyword("_ConstScene3DLUTColorCorrectionWithLerpRatio_ON");
            }
            else
            {
                Mat.DisableKeyword("_ConstScene3DLUTColorCorrectionWithLerpRatio_ON");
            }

        }
        else
        {
            Mat.DisableKeyword("_ConstScene3DLUTColorCorrection_ON");
            Mat.DisableKeyword("_ConstScene3DLUTColorCorrectionWithLerpRatio_ON");
        }

        if (isSpecialEffect3DLUTAffectingRenderingNow())
        {
            if (!convertedSpecialEffect3DLut || previousSpecialEffectTex2DName != SpecialEffectLUT2D.name)
            {
                C4_3DLUTUtil.Convert(SpecialEffectLUT2D, ref convertedSpecialEffect3DLut, CSingleton<C4_3DLUTResources>.Instance.Identity3DLutTex, 1f);
                previousSpecialEffectTex2DName = SpecialEffectLUT2D.name;
            }
            if (!convertedSpecialEffect3DLut)
            {
                Debug.LogError("special effect 3D Lut not created succesfully, abort LUT process");
                Mat.DisableKeyword("_SpecialEffect3DLUTColorCorrection_ON");
                return;
            }
            // The ratio itself is uploaded by goThoughOneColorCorrection each frame; here only the
            // keyword variant is chosen.
            if (currentSpecialEffect3DLUTLerpRatio < 1f)
            {
                Mat.DisableKeyword("_SpecialEffect3DLUTColorCorrection_ON");
                Mat.EnableKeyword("_SpecialEffect3DLUTColorCorrectionWithLerpRatio_ON");
            }
            else
            {
                Mat.DisableKeyword("_SpecialEffect3DLUTColorCorrectionWithLerpRatio_ON");
                Mat.EnableKeyword("_SpecialEffect3DLUTColorCorrection_ON");
            }
            Mat.SetFloat("_SpecialEffect3DLUTScale", C4_3DLUTUtil.Calculate3DLutScale(convertedSpecialEffect3DLut));
            Mat.SetFloat("_SpecialEffect3DLUTOffset", C4_3DLUTUtil.Calculate3DLutOffset(convertedSpecialEffect3DLut));
            Mat.SetTexture("_SpecialEffect3DLUTClutTex", convertedSpecialEffect3DLut);

        }
        else
        {
            Mat.DisableKeyword("_SpecialEffect3DLUTColorCorrection_ON");
            Mat.DisableKeyword("_SpecialEffect3DLUTColorCorrectionWithLerpRatio_ON");
        }
    }

    //color correction

    IEnumerator goThoughOneColorCorrection(Texture2D target3DLUTTexture, AnimationCurve normalizedLerpCurve, float duration)
    {
        _isSpecialEffectColorCorrectionUsing = true;
        float currentTime = 0f;
        // With duration 0 the loop never runs and the flag is cleared at once; otherwise the ratio
        // follows the curve at currentTime / duration, clamped to 0-1, and keeps its last value
        // after the end.
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            float normalizedTime = currentTime / duration;
            currentSpecialEffect3DLUTLerpRatio = Mathf.Clamp01(normalizedLerpCurve.Evaluate(normalizedTime));
            Debug.Log(currentSpecialEffect3DLUTLerpRatio);
            Mat.SetFloat("_SpecialEffect3DLUTLerpRatio", currentSpecialEffect3DLUTLerpRatio);
            yield return null;
        }
        _isSpecialEffectColorCorrectionUsing = false;
    }
    bool isSpecialEffect3DLUTAffectingRenderingNow()
    {
        // Once the coroutine ends the flag is false, so Update disables both special-effect
        // keywords although the ratio keeps its last value.
        return _isSpecialEffectColorCorrectionUsing && currentSpecialEffect3DLUTLerpRatio > 0f;
    }
    bool isConst3DLUTAffectingRenderingNow()
    {
        // Unity object test: false when no texture is assigned or it has been destroyed.
        return constantSceneLUT2D && constantSceneLUTLerpPercentage > 0f;
    }

    //vertex shock wave
    bool returnCheckNeeded_ThenSetShockWaveAllParamToGPU()
    {
        // Busy slots are copied in slot order to the front, and the arrays are sent only if one
        // has positive intensity and width. Example: with slots 0 and 2 busy they fill entries 0
        // and 1, and entries 2 and 3 get zero distortion.
        bool needChecking = false;
        int counter = 0;
        for (int i = 0; i < 4; ++i)
        {
            if (!avalibleShockWaves[i])
            {
                finalDistortionParamsArrayToGPU[counter] = distortionParams[i];
                finalShockWavePosArrayToGPU[counter] = explosionPositions[i];
                counter++;
                if (distortionParams[i].x > 0f && distortionParams[i].z > 0f)
                {
                    needChecking = true;
                }
            }
        }
        // Only distortion entries past the packed count are zeroed; position entries there keep
        // whatever they held.
        for (int j = counter; j < 4; ++j)
        {
            finalDistortionParamsArrayToGPU[j] = Vector4.zero;
        }
        if (!needChecking)
        {
            return false;
        }
        Mat.SetVectorArray("_ExplosionPosition", finalShockWavePosArrayToGPU);
        Mat.SetVectorArray("_distortionParam", finalDistortionParamsArrayToGPU);
        return true;

    }

    bool[] avalibleShockWaves
    {
        get
        {
            // Created on first use with all four slots free; true means free.
            if (_avalibleShockWaves == null || _avalibleShockWaves.Length != 4)
            {
                _avalibleShockWaves = new bool[4];
                for (int i = 0; i < _avalibleShockWaves.Length; i++)
                {
                    _avalibleShockWaves[i] = true;
                }
            }
            return _avalibleShockWaves;
        }
    }

    bool stillHaveAvalibleShockWave()
    {
        for (int i = 0; i < avalibleShockWaves.Length; i++)
        {
            if (avalibleShockWaves[i])
            {
                return true;
            }
        }
        return false;
    }

    int getAvalibleShockWaveID()
    {
        for (int i = 0; i < avalibleShockWaves.Length; i++)
        {
            if (avalibleShockWaves[i])
            {
                return i;
            }
        }
        // Callers reach this only after a free slot was found or one was just freed.
        throw new InvalidOperationException("Should never get to here :)");
    }

    /// <summary>
    /// The busy-slot count selects the 1-, 2- or 4-wave shader keyword in Update.
    /// </summary>
    int shockWaveCountNeededInShader()
    {
        int counter = 0;
        for (int i = 0; i < avalibleShockWaves.Length; i++)
        {
            if (!avalibleShockWaves[i])
            {
                counter++;
            }
        }
        return counter;
    }

    public bool isShockWaveAffectingRenderingNow()
    {
        // Besides answering, this uploads the packed arrays whenever it returns true, so each call
        // writes to Mat.
        return shockWaveCountNeededInShader() > 0 && returnCheckNeeded_ThenSetShockWaveAllParamToGPU();
    }
    Vector2 convertWorldPosToNdcPos(Vector3 worldPos)
    {
        // Projects with the main camera through the raw-projection helper, then maps pixels to
        // -1..1: on a 1920 by 1080 screen, (960, 540) becomes (0, 0) and (1920, 1080) becomes (1,
        // 1). The screen z is dropped.
        Vector3 screenPos = C4CameraWorldToScreenPointDynamicResolutionSolution.WorldToScreenPointUsingRawProjectionMatrix(CSingleton<CB_Camera>.Instance.mainCamera, worldPos);
        Vector2 convertedNdcPos = screenPos;
        convertedNdcPos.x /= Screen.width;
        convertedNdcPos.y /= Screen.height;
        convertedNdcPos *= 2;
        convertedNdcPos -= Vector2.one;
        return convertedNdcPos;
    }


    IEnumerator goThoughOneShockWave(Vector3 worldPos, int id, ShockWaveDataSet shockWaveDataSet, bool use3DWorldPos = true, Vector2 directNdcPos = default(Vector2))
    {
        float currentTime = 0f;
        // Aspect ratio is read once per wave and sent as w of its distortion params.
        float aspectRatio = (float)Screen.width / Screen.height;
		while (currentTime < shockWaveDataSet.duration)
		{

			currentTime += Time.deltaTime;
			Vector2 ndcPos;
			// World positions are reprojected every frame, so the wave follows camera movement; a
			// direct NDC position stays fixed.
			if (use3DWorldPos)
			{
				ndcPos = convertWorldPosToNdcPos(worldPos);
			}
			else
			{
				ndcPos = directNdcPos;
			}
			explosionPositions[id] = ndcPos;
            float normalizedTime = currentTime / shockWaveDataSet.duration;
            float currentIntensity = shockWaveDataSet.intensityCurve.Evaluate(normalizedTime) * shockWaveDataSet.intensity;
            float currentRadius = shockWaveDataSet.radiusCurve.Evaluate(normalizedTime) * shockWaveDataSet.size;
            float currentWidth = shockWaveDataSet.widthCurve.Evaluate(normalizedTime) * shockWaveDataSet.width;
            // Each curve is read at normalized time and then scaled: an intensity curve value of
            // 0.5 with intensity 2 sends 1.
            distortionParams[id] = new Vector4(currentIntensity, currentRadius, currentWidth, aspectRatio);
            yield return null;
        }
        // The last params stay in distortionParams but are skipped once the slot is free; the
        // id leaves the queue, so it holds the running waves only.
        avalibleShockWaves[id] = true;
        shockwaveQueueRecord = new Queue<int>(shockwaveQueueRecord.Where(queued => queued != id));
    }

    //Radial Blur   
    IEnumerator goThoughOneRadialBlur(Vector3 worldPos, RadialBlurDataSet radialBlurDataSet, RadialBlurQuality targetQuality)
    {
        _isRadialBlurCoroutineUsing = true;
        // Kept both locally, for this run's own restore at the end, and in the field
        // CreateRadialBlur uses after stopping this run.
        bool originalShouldZPrePass = CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.shouldZPrePass2DUIArea;
        radialBlurOriginalShouldZPrePass = originalShouldZPrePass;
        // Z pre-pass of the UI area is turned off while blurring and restored at the end of a run
        // that finishes normally, or by CreateRadialBlur when a new run replaces it.
        CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.shouldZPrePass2DUIArea = false;
        if (targetQuality > maximumRadialBlurQuality)
        {
            targetQuality = maximumRadialBlurQuality;
        }
        switch (targetQuality)
        {
            case RadialBlurQuality.x2:
                Mat.EnableKeyword("_RadialBlur2");
                break;
            case RadialBlurQuality.x3:
                Mat.EnableKeyword("_RadialBlur3");
                break;
            case RadialBlurQuality.x4:
                Mat.EnableKeyword("_RadialBlur4");
                break;
            case RadialBlurQuality.x7:
                Mat.EnableKeyword("_RadialBlur");
                break;
            // Not reached for the four defined quality values.
            default:
                Debug.LogError("Should never reach here");
                break;
        }

        float currentTime = 0f;
        // Aspect ratio is fixed for the run; UpdateRadialBlurParam sends it as w.
        radialBlurAspectRatio = (float)Screen.width / Screen.height;
        Vector2 uvSpacePos;
        while (currentTime < radialBlurDataSet.duration)
        {
            currentTime += Time.deltaTime;
            Vector2 ndcPos = convertWorldPosToNdcPos(worldPos);
            // NDC -1..1 maps to UV 0..1, so NDC (0, 0) becomes (0.5, 0.5).
            uvSpacePos = (ndcPos + Vector2.one) * 0.5f;
            radialBlur_uvSpacePos = uvSpacePos;
            float normalizedTime = currentTime / radialBlurDataSet.duration;
            radialBlurCurrentIntensity = radialBlurDataSet.intensityCurve.Evaluate(normalizedTime) * radialBlurDataSet.intensity;          
            UpdateRadialBlurParam();

            yield return null;
        }
        Mat.DisableKeyword("_RadialBlur2");
        Mat.DisableKeyword("_RadialBlur3");
        Mat.DisableKeyword("_RadialBlur4");
        Mat.DisableKeyword("_RadialBlur");
        _isRadialBlurCoroutineUsing = false;
        CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.shouldZPrePass2DUIArea = originalShouldZPrePass;
    }

	Vector2 radialBlur_uvSpacePos;
    float radialBlurAspectRatio;

    void UpdateRadialBlurParam()
    {
        // The UV centre is scaled by the dynamic resolution factors before upload; with both at
        // 0.8, (0.5, 0.5) becomes (0.4, 0.4).
        Vector2 currentRadialBlur_uvSpacePos = radialBlur_uvSpacePos;
        currentRadialBlur_uvSpacePos.Scale(new Vector2(CSingleton<C4DynamicResolutionManager>.Instance.XScale , CSingleton<C4DynamicResolutionManager>.Instance.YScale));
        Vector4 radialBlurParam = new Vector4(currentRadialBlur_uvSpacePos.x, currentRadialBlur_uvSpacePos.y, radialBlurCurrentIntensity, radialBlurAspectRatio);
        Mat.SetVector("_RadialBlurParam", radialBlurParam);
    }

   
    bool isRadialBlurAffectingRenderingNow()
    {
        // True only while the coroutine runs and the curve gives positive intensity; the last
        // intensity stays after the run ends.
        return _isRadialBlurCoroutineUsing && radialBlurCurrentIntensity > 0f;
    }

 

    bool isColorTintBrightnessVigetteAffectingRenderingNow()
    {
        // Reads the keyword, which the vignette coroutine turns off on frames where strength is 0
        // or the tint is white at brightness 1.
        return Mat.IsKeywordEnabled("_ColorTintBrightnessVignette_ON");
    }

    /// <summary>
    /// Busy flags are set when a coroutine starts and cleared only when one reaches its end, so a
    /// stopped run leaves its flag set until the replacement finishes.
    /// </summary>
    bool _isColorTintBrightnessVignetteUsing;
    private bool _isSpecialEffectColorCorrectionUsing;
    private bool _isRadialBlurCoroutineUsing;


    IEnumerator goThoughOneColorTintBrightnessVignette(
        Gradient colorTintCurve, float brightness, AnimationCurve normalizedBrightnessCurve, 
        AnimationCurve vignetteSharpnessCurve, AnimationCurve vignetteDarknessCurve, Vector3 worldPos, bool useWorldPosAsVignetteCenter,AnimationCurve effectStrength,  float duration)
    {
        Mat.EnableKeyword("_ColorTintBrightnessVignette_ON");
        _isColorTintBrightnessVignetteUsing = true;
        float currentTime = 0f;
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            float normalizedTime = currentTime / duration;
            float finalEffectStrength = Mathf.Clamp01(effectStrength.Evaluate(normalizedTime));
            float brightnessCurveReadValue = normalizedBrightnessCurve.Evaluate(normalizedTime);
            float finalBrightnessValue = brightnessCurveReadValue * brightness;
            // At strength 0 brightness is 1 and tint is white; at strength 1 they take the scaled
            // curve values, e.g. curve 0.8 times brightness 1.5 gives 1.2.
            Mat.SetFloat("_Brightness", 
                Mathf.Lerp(1f,finalBrightnessValue, finalEffectStrength)
                );
            Color colorTintReadValue = colorTintCurve.Evaluate(normalizedTime);
            Mat.SetColor("_ColorTint", 
                Color.Lerp(Color.white, colorTintReadValue, finalEffectStrength)
                );

            float vignetteSharpness = vignetteSharpnessCurve.Evaluate(normalizedTime);
            float vignetteDarkness = vignetteDarknessCurve.Evaluate(normalizedTime);
            // The centre defaults to mid-screen in UV space; with a world position it follows that
            // point's projection, mapped from NDC as in the radial blur.
            Vector2 vignetteCenter = new Vector2(0.5f, 0.5f);
            if (useWorldPosAsVignetteCenter)
            {
                Vector2 ndcPos = convertWorldPosToNdcPos(worldPos);
                vignetteCenter.x = ndcPos.x * 0.5f + 0.5f;
                vignetteCenter.y = ndcPos.y * 0.5f + 0.5f;
            }
            Mat.SetVector("_FastVignetteParams", new Vector4(vignetteCenter.x, vignetteCenter.y, vignetteSharpness * 0.01f, vignetteDarkness * 0.02f));
            // The vignette parameters are written even on frames where the keyword is turned off
            // here.
            if (finalEffectStrength == 0f || (colorTintReadValue == Color.white && finalBrightnessValue == 1f))
            {
                Mat.DisableKeyword("_ColorTintBrightnessVignette_ON");
            }
            else
            {
                Mat.EnableKeyword("_ColorTintBrightnessVignette_ON");
            }
            yield return null;
        }
        Mat.DisableKeyword("_ColorTintBrightnessVignette_ON");
        _isColorTintBrightnessVignetteUsing = false;
    }

    public override bool isPostProcessNeeded()
    {
        // The last term stays true while any converted constant-scene LUT exists, even if its
        // percentage is 0 or correction is turned off.
        bool result =
            isColorTintBrightnessVigetteAffectingRenderingNow() ||
            isRadialBlurAffectingRenderingNow() ||
            isShockWaveAffectingRenderingNow() ||
            isSpecialEffect3DLUTAffectingRenderingNow() ||
            convertedConstScene3DLut;
        return result;
    }

    public override bool isScreenMxNPlaneNeeded()
    {
        // Radial blur and the LUTs are absent here, so on their own they do not request the grid
        // plane.
        return isShockWaveAffectingRenderingNow() || isColorTintBrightnessVigetteAffectingRenderingNow();
    }
}
