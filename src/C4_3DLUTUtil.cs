/*
 * Turns a 2D strip LUT into a Texture3D and computes the scale and offset for sampling it. The
 * strip is dim slices of dim x dim laid side by side, so its height equals the square root of its
 * width. The result can optionally be blended toward an identity strip with the same layout.
 */
using UnityEngine;

public static class C4_3DLUTUtil
{
    public static void Convert(Texture2D temp2DTex, ref Texture3D converted3DTex, Texture2D identityLUT, float usePercentage = 1.0f) 
    {
        if (temp2DTex)
        {
            int dim = temp2DTex.width * temp2DTex.height;
            dim = temp2DTex.height;

            if (!ValidDimensions(temp2DTex))
            {
                Debug.LogWarning("The given 2D texture " + temp2DTex.name + " cannot be used as a 3D LUT.");
                return;
            }

            Color[] c = temp2DTex.GetPixels();
            Color[] ic = identityLUT.GetPixels();

            Color[] col = new Color[c.Length];
            for (int i = 0; i < dim; i++)
            {
                for (int j = 0; j < dim; j++)
                {
                    for (int k = 0; k < dim; k++)
                    {
                        int j_ = dim - j - 1;
                        // GetPixels returns rows from the bottom up. Row j_ = dim - j - 1 flips
                        // the vertical axis, and k * dim + i selects slice k, column i. For dim
                        // 16, i=2, j=0, k=1 reads row 15, column 18.
                        int index = (k * dim + i) + j_ * dim * dim;
                        Color end = c[index];
                        if (usePercentage < 1.0f) {
                            end = Color.Lerp(ic[index], end, usePercentage);
                        }
                        col[i + (j * dim) + (k * dim * dim)] = end;
                    }
                }
            }

            // Any previous texture passed in by ref is destroyed before it is replaced, so
            // repeated conversions do not accumulate textures.
            if (converted3DTex) {
                Texture3D.DestroyImmediate(converted3DTex);
            }
            converted3DTex = new Texture3D(dim, dim, dim, TextureFormat.ARGB32, false);
            converted3DTex.SetPixels(col);
            converted3DTex.Apply();

            converted3DTex.wrapMode = TextureWrapMode.Clamp;
        }
        else {
            Debug.LogError("Couldn't color correct with 3D LUT texture. Image Effect will be disabled.");
        }
    }

    public static bool ValidDimensions(Texture2D tex2d) {
        if (!tex2d)
            return false;
        int h = tex2d.height;
        // For example, a 256x16 strip passes because floor(sqrt(256)) = 16.
        if (h != Mathf.FloorToInt(Mathf.Sqrt(tex2d.width)))
        {
            return false;
        }
        return true;
    }


    public static float Calculate3DLutScale(Texture3D convertedTex3D) {
        int dim = convertedTex3D.width;
        // Scale and offset map 0..1 onto texel centres. For dim 16, the scale is 15/16 = 0.9375
        // and the offset is 1/32 = 0.03125.
        return (dim - 1f) / (1f * dim);
    }

    public static float Calculate3DLutOffset(Texture3D convertedTex3D)
    {
        int dim = convertedTex3D.width;
        return 1f / (2f * dim);
    }
}
