/*
 * Draws a texture onto a render texture with a material pass, either through Graphics.Blit or by
 * drawing a full-screen quad with immediate-mode GL calls. The shorter overloads funnel into the
 * first Blit. Its custom path ends in JustDrawFullScreenQuadAtCurrentRenderTarget, which draws
 * into whatever target is active.
 */
using UnityEngine;

public static class C4GraphicsUtil
{
    #region Custom Blit

    static Material _internalBlitCopyMat;
    /// <summary>
    /// Created on first use from the Hidden/C4JustCopyBlit shader and then kept for the program's
    /// lifetime.
    /// </summary>
    static Material internalBlitCopyMat
    {
        get
        {
            if (!_internalBlitCopyMat)
            {
                Shader blitShader = Shader.Find("Hidden/C4JustCopyBlit");
                _internalBlitCopyMat = new Material(blitShader);
                Debug.Log("Create single non-releaseable Material - _internalBlitCopyMat");
            }
            return _internalBlitCopyMat;
        }
    }

    /// <summary>
    /// must set passNum to shader SetPass Function
    /// </summary>
    public static void Blit(Texture input, RenderTexture target, Material mat, int passNum
        , bool flipY = false, bool useCustomBlitMethod = true, bool insertClearInCustomBlitMethod = true)
    {
        if (!useCustomBlitMethod)
        {
            Graphics.Blit(input, target, mat, passNum);
            return;
        }

        // Custom path: makes target active, optionally clears colour and depth to transparent
        // black, then draws the quad.
        if (RenderTexture.active != target)
            RenderTexture.active = target;
        if (insertClearInCustomBlitMethod)
        {
            GL.Clear(true, true, new Color(0, 0, 0, 0));
        }

        if (flipY)
        {
            // The keyword goes on the copy material, so flipY changes the result only when mat is
            // that material, as in the two-argument overload; it is switched off again so later
            // draws are unflipped.
            internalBlitCopyMat.EnableKeyword("FlipVertical");
        }

        JustDrawFullScreenQuadAtCurrentRenderTarget(input, mat, passNum);

        if (flipY)
        {
            internalBlitCopyMat.DisableKeyword("FlipVertical");
        }
    }

    public static void Blit(Texture input, RenderTexture dest, bool flipY = false)
    {
        Blit(input, dest, internalBlitCopyMat, 0, flipY);
    }

    public static void Blit(Texture input, Material mat, int passNum)
    {
        // Draws into the currently active render texture, clearing it first by default.
        Blit(input, RenderTexture.active, mat, passNum);
    }

    public static void JustDrawFullScreenQuadAtCurrentRenderTarget(Texture input, Material mat, int passNum)
    {
        mat.mainTexture = input;
        mat.SetPass(passNum);

        GL.PushMatrix();
        // LoadOrtho maps 0..1 to the whole viewport, so this quad with matching 0..1 texture
        // coordinates covers the target exactly once.
        GL.LoadOrtho();

        GL.Begin(GL.QUADS);

        GL.TexCoord2(0.0f, 0.0f);
        GL.Vertex3(0.0f, 0.0f, 0.0f);

        GL.TexCoord2(0.0f, 1.0f);
        GL.Vertex3(0.0f, 1.0f, 0.0f);

        GL.TexCoord2(1.0f, 1.0f);
        GL.Vertex3(1.0f, 1.0f, 0.0f);

        GL.TexCoord2(1.0f, 0.0f);
        GL.Vertex3(1.0f, 0.0f, 0.0f);

        GL.End();
        GL.PopMatrix();
    }

    #endregion
}
