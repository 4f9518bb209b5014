/*
 * Renders each camera frame into a scaled temporary texture, builds a bloom from it and composites
 * the result to the screen. OnPreRender redirects the camera into that texture. OnPostRender first
 * makes a thresholded downsample at a fixed small size. It then builds three smaller levels, each
 * blurred separably, and merges them with weights into the bloom texture used by the composite
 * material. Every temporary texture is tracked and released together at the end of OnPostRender,
 * so none lives across frames. Materials are created from the assigned shaders on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
// Makes the render callbacks run in the editor as well, so the effect shows outside play mode.
[ExecuteInEditMode]
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class MinimumFxPro : MonoBehaviour {
    [Range(0.5f, 1f)] public float resolutionScale = 1f;

    [Range(0, 5f)] public float bloomSoftness = 1f;
    /// <summary>
    /// Extra right-shift for bloom levels after the first: with 1, each of those levels is a
    /// quarter of the previous width and height.
    /// </summary>
    [Range(0, 2f)] public int bloomResolutionOffset = 1;
    [Range(0, 16f)] public float intensity = 0.5f;
    public MSAA msaa = MSAA.None;
    public bool HDR = true;

    [Tooltip("if enable, render will be slower.")]
    public bool smoothDownSample = false;

    public bool useToneMapping = false;
    [Range(0, 1f)] public float bloomThreshold = 1f;

    [Tooltip("no performance difference, just edit 4tap offset from 1 to 1.5")]
    public bool useCustom4TapOffsets = true;
    float[] separableBlurOffsets = { 1 * 2, 1.35f * 2, 1.65f * 2 };
    [Range(0.5f, 1.5f)] public float custom4TapBlurOffsets = 1.5f;

    [Header("Debug")]
    public DebugOption debugOption;

    [Header("Internal")]
    public Shader FxProShader;
    public Shader BloomProShader;
    public Shader FxProTapShader;
    RenderTexture mainTexture;
    RenderTexture finalBloomTex;
    RenderTexture[] bloomTexCollection = new RenderTexture[3];
    /// <summary>
    /// The bloom base size does not depend on the screen; the first downsample target is half of
    /// it, 320x180.
    /// </summary>
    int bloomStandardWidth = 640;
    int bloomStandardHeight = 360;
    List<RenderTexture> tempRTList = new List<RenderTexture>();
    float[] bloomTexFactors = new float[3];
    float[] res = new float[3];
    Camera _Cam;
    Material _FxProMat;
    Material _BloomProMat;
    Material _FxProTapMat;

    #region User API

    public enum DebugOption { None, ViewFinalBloomTex, ViewBloomTexA, ViewBloomTexB, ViewBloonTexC };
    /// <summary>
    /// The values are sample counts, passed straight to GetTemporary as the antialiasing level.
    /// </summary>
    public enum MSAA { None = 1, x2 = 2, x4 = 4, x8 = 8 };

    public void setResolutionScale(float input) {
        this.resolutionScale = input;
    }

    public void setBloomResolutionOffset(float input) {
        this.bloomResolutionOffset = (int)input;
    }

    public void setHDR(bool input) {
        this.HDR = input;
    }

    public void setSmoothDownSample(bool input) {
        this.smoothDownSample = input;
    }

    #endregion

    Camera Cam {
        get {
            if (!_Cam) {
                _Cam = GetComponent<Camera>();
            }

            return _Cam;
        }
    }

    /// <summary>
    /// Created on first use with HideAndDontSave, so the material is neither saved with the scene
    /// nor shown in the hierarchy.
    /// </summary>
    Material FxProMat {
        get {
            if (!_FxProMat) {
                _FxProMat = new Material(FxProShader);
                _FxProMat.hideFlags = HideFlags.HideAndDontSave;
            }
            return _FxProMat;
        }
    }
    Material BloomProMat {
        get {
            if (!_BloomProMat) {
                _BloomProMat = new Material(BloomProShader);
                _BloomProMat.hideFlags = HideFlags.HideAndDontSave;
            }
            return _BloomProMat;
        }
    }
    Material FxProTapMat {
        get {
            if (!_FxProTapMat) {
                _FxProTapMat = new Material(FxProTapShader);
                _FxProTapMat.hideFlags = HideFlags.HideAndDontSave;
            }
            return _FxProTapMat;
        }
    }

    // Start is called before the first frame update
    void Start() {

    }

    void OnPreRender() {
        // A new temporary texture each frame, sized to the screen times resolutionScale: 1920x1080
        // at 0.5 gives 960x540. It is released in OnPostRender.
        mainTexture = GetTempRT((int)(Screen.width * resolutionScale), (int)(Screen.height * resolutionScale), 24, RTFormat, RenderTextureReadWrite.Default, (int)msaa);
        mainTexture.anisoLevel = 0;
        mainTexture.filterMode = FilterMode.Bilinear;
        mainTexture.wrapMode = TextureWrapMode.Clamp;

        Cam.targetTexture = mainTexture;
    }

    void OnPostRender() {
        RenderBloomTex();

        // The target must be cleared before the blit to null so that the composite goes to the
        // screen.
        this.GetComponent<Camera>().targetTexture = null;
        // Pass 1 of the composite material is used when tone mapping is on, pass 0 otherwise.
        int passIndex = useToneMapping ? 1 : 0;

        switch (debugOption) {
            case DebugOption.None:
                Graphics.Blit(mainTexture, null, FxProMat, passIndex);
                break;

            case DebugOption.ViewFinalBloomTex:
                Graphics.Blit(finalBloomTex, null as RenderTexture);
                break;

            case DebugOption.ViewBloomTexA:
                Graphics.Blit(bloomTexCollection[0], null as RenderTexture);
                break;

            case DebugOption.ViewBloomTexB:
                Graphics.Blit(bloomTexCollection[1], null as RenderTexture);
                break;

            case DebugOption.ViewBloonTexC:
                Graphics.Blit(bloomTexCollection[2], null as RenderTexture);
                break;
        }

        // This must come after every blit, because all of this frame's textures, mainTexture
        // included, return to the pool here.
        ReleaseAllRT();
    }

    void RenderBloomTex() {
        RenderTexture renderTexture = GetTempRT(bloomStandardWidth >> 1, bloomStandardHeight >> 1, 0, RTFormat, RenderTextureReadWrite.Default, 1);

        FxProTapMat.SetFloat("_BloomThreshold", this.bloomThreshold);

        if (useCustom4TapOffsets) {
            FxProTapMat.SetVector("_BlurOffsets", new Vector4(custom4TapBlurOffsets, custom4TapBlurOffsets));
        } else {
            FxProTapMat.SetVector("_BlurOffsets", new Vector4(1, 1));
        }

        //when smooth, we use a extra temp rt
        if (smoothDownSample) {
            // The smooth path first blits to 640x360 before the keyword is enabled, then
            // downsamples again to 320x180 with it enabled. That is one blit more than the direct
            // path.
            RenderTexture extraTempRT = GetTempRT(bloomStandardWidth, bloomStandardHeight, 0, RTFormat, RenderTextureReadWrite.Default, 1);
            Graphics.Blit(mainTexture, extraTempRT, FxProTapMat, 0);
            FxProTapMat.EnableKeyword("FOO_ON");
            Graphics.Blit(extraTempRT, renderTexture, FxProTapMat, 0);
        } else {
            FxProTapMat.EnableKeyword("FOO_ON");
            Graphics.Blit(mainTexture, renderTexture, FxProTapMat, 0);

        }
        // The keyword is turned off again so the level loop's pass-0 blits run without it.
        FxProTapMat.DisableKeyword("FOO_ON");

        RenderTexture renderTexture3 = renderTexture;
        for (int i = 0; i < 3; i++) {
            // From 320x180, level 0 is 160x90; with offset 1, levels 1 and 2 are 40x22 and 10x5.
            RenderTexture renderTexture4 = GetTempRT(renderTexture3.width >> ((i == 0) ? 1 : (1 + bloomResolutionOffset)), renderTexture3.height >> ((i == 0) ? 1 : (1 + bloomResolutionOffset)), 0, RTFormat, RenderTextureReadWrite.Default, 1);

            // This scratch texture receives the horizontal blur; level 0's scratch also serves as
            // the final bloom target.
            RenderTexture tempRt = GetTempRT(renderTexture4.width, renderTexture4.height, 0, RTFormat, RenderTextureReadWrite.Default, 1);

            if (i == 0) {
                finalBloomTex = tempRt;
            }

            Graphics.Blit(renderTexture3, renderTexture4, FxProTapMat, 0);


            // Separable blur: horizontal into the scratch texture, then vertical back into the
            // level texture, whose old content is discarded first.
            BloomProMat.SetVector("_SeparableBlurOffsets", new Vector4(separableBlurOffsets[i], 0));
            Graphics.Blit(renderTexture4, tempRt, BloomProMat, 2);
            BloomProMat.SetVector("_SeparableBlurOffsets", new Vector4(0, separableBlurOffsets[i]));
            Graphics.Blit(tempRt, discardRTContent(renderTexture4), BloomProMat, 2);

            bloomTexCollection[i] = renderTexture4;
            renderTexture3 = renderTexture4;
        }


        BloomProMat.SetTexture("_DsTex1", bloomTexCollection[0]);
        BloomProMat.SetTexture("_DsTex2", bloomTexCollection[1]);
        BloomProMat.SetTexture("_DsTex3", bloomTexCollection[2]);
        // exp(intensity)-1 maps 0 to no bloom; 0.5 gives about 0.65 and 2 about 6.39.
        BloomProMat.SetFloat("_BloomIntensity", Mathf.Exp(this.intensity) - 1);
        BloomProMat.SetVector("_BloomTexFactors1", calculateBloomComBineWeight());

        // The source is null because the three levels are bound as material textures just above.
        // The merge writes into level 0's scratch texture at 160x90.
        Graphics.Blit(null as RenderTexture, discardRTContent(finalBloomTex), BloomProMat, 1);

        FxProMat.SetTexture("_BloomTex", finalBloomTex);

    }

    Vector4 calculateBloomComBineWeight() {
        float[] weight = CalculateBloomTexFactors(this.bloomSoftness);
        return new Vector4(weight[0], weight[1], weight[2], 0);
    }

    #region RT Management
    /// <summary>
    /// Every texture taken here is tracked and freed by ReleaseAllRT, so callers never release one
    /// directly.
    /// </summary>
    RenderTexture GetTempRT(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite RTRW = RenderTextureReadWrite.Default, int AA = 1) {
        RenderTexture rt = RenderTexture.GetTemporary(width, height, depth, format, RTRW, AA);

        tempRTList.Add(rt);

        return rt;
    }

    void ReleaseAllRT() {
        for (int i = 0; i < tempRTList.Count; i++) {
            RenderTexture.ReleaseTemporary(tempRTList[i]);
        }
        tempRTList.Clear();
    }

    /// <summary>
    /// Returns the same texture after DiscardContents, so blits that fully overwrite it skip
    /// keeping the old content.
    /// </summary>
    RenderTexture discardRTContent(RenderTexture input) {
        input.DiscardContents();

        return input;
    }
    #endregion

    RenderTextureFormat RTFormat {
        get {
            return HDR ? RenderTextureFormat.DefaultHDR : RenderTextureFormat.Default;
        }
    }

    public void SetDisable(bool input) {
        this.enabled = !input;
    }

    #region section with private method
    float[] CalculateBloomTexFactors(float softness) {
        // Softness becomes exp(s)-1, and the weights run linearly from 1 at level 0 to that value
        // at level 2 before being normalized. Softness 1 gives 1, 1.36, 1.72, or about 0.24, 0.33,
        // 0.42; softness 0 gives 0.67, 0.33, 0.
        softness = Mathf.Exp(softness) - 1;

        for (int i = 0; i < bloomTexFactors.Length; ++i) {
            float factor = (float)i / (bloomTexFactors.Length - 1);
            bloomTexFactors[i] = Mathf.Lerp(1, softness, factor);
        }
        bloomTexFactors = MakeSumOne(bloomTexFactors);
        return bloomTexFactors;
    }

    /// <summary>
    /// After the first call, bloomTexFactors and res are the same array. Normalizing in place still
    /// works because the sum is computed before any element is divided.
    /// </summary>
    float[] MakeSumOne(IList<float> _in) {
        float sum = 0;
        for (int i = 0; i < _in.Count; i++) {
            sum += _in[i];
        }
        for (int i = 0; i < _in.Count; i++) {
            res[i] = _in[i] / sum;
        }
        return res;
    }
    #endregion
}
