/*
 * Softens a raw bloom buffer by bouncing it between the caller's output texture and a smaller
 * temporary texture, drawing in both directions with pass 0 of a material built lazily from
 * alphaBlendGlowBlurShader. Each iteration makes two blur passes, and the sample offset grows by
 * one pixel per pass, so later passes spread wider. The blurred image ends up in the output
 * texture that was passed in, and that same texture is returned.
 */
using UnityEngine;


public class AlphaBlendGlowUtility : MonoBehaviour//This extra file make the writing logic more clear
{
    public Shader alphaBlendGlowBlurShader;
    private Material blurMaterial;//the material that actually called

    /// <summary>
    /// Convergence Blur
    /// </summary>
    public RenderTexture BlurRawBloomBuffer(RenderTexture rawBloomBufferRT, RenderTexture finalBlurredBloomBufferRT)
    {
        if (!blurMaterial)
        {
            blurMaterial = new Material(alphaBlendGlowBlurShader);
            blurMaterial.hideFlags = HideFlags.HideAndDontSave;
        }

        // Width and height are shifted right by downSample, so with downSample 2 a 1024x512 source
        // gives a 256x128 temporary; ARGB4444 is used where the GPU supports it.
        RenderTexture tempBloomRT = RenderTexture.GetTemporary(rawBloomBufferRT.width >> downSample, rawBloomBufferRT.height >> downSample, 0, tryRGBA4444());
        tempBloomRT.name = "tempBloomRTB";

        blurMaterial.SetFloat("_Intensity", 0.25f);
        // The source is copied into the output first because the loop always begins by reading the
        // output; without this copy the loop would blur whatever the output held before.
        Graphics.Blit(rawBloomBufferRT, finalBlurredBloomBufferRT);
        for (int iteration = 0; iteration < kawasePingPongBlurIteration; iteration++)
        {
            tempBloomRT.DiscardContents();
            // With pixelOffset 1, iteration 0 uses offsets 1.5 and 2.5 and iteration 1 uses 3.5
            // and 4.5.
            blurMaterial.SetFloat("_HighlightingBlurOffset", (pixelOffset + 0.5f) + 2 * iteration);
            Graphics.Blit(finalBlurredBloomBufferRT, tempBloomRT, blurMaterial, 0);

            finalBlurredBloomBufferRT.DiscardContents();
            blurMaterial.SetFloat("_HighlightingBlurOffset", (pixelOffset + 1.5f) + 2 * iteration);
            Graphics.Blit(tempBloomRT, finalBlurredBloomBufferRT, blurMaterial, 0);
        }


        RenderTexture.ReleaseTemporary(tempBloomRT);

        return finalBlurredBloomBufferRT;
    }

    public int kawasePingPongBlurIteration=1;


    /// <summary>
    /// RGB4444 is perferred, because smaller size in most GPU
    /// </summary>
    RenderTextureFormat tryRGBA4444()
    {
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB4444))
        {
            return RenderTextureFormat.ARGB4444;
        }
        else
        {
            return RenderTextureFormat.Default;
        }
    }

    public int downSample = 2;

    public int pixelOffset = 1;
}
