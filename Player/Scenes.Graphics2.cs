// Graphics objects the scenes hold and the code looks up (G11-G21); the scene builders call these.
using CALDAREX;
using UnityEngine;

public static partial class Scenes
{
    // The environment and character shading managers (G11). The environment one reads CB_Camera's
    // zoom each frame, so only scenes with a CB_Camera (Lobby, battle) hold them.
    public static void ShadingManagers(GameObject parent)
    {
        Child(parent, "EnviromentGraphicsManager").AddComponent<C4_EnviromentGraphicsManager>();
        Child(parent, "CharGraphicsManager").AddComponent<C4_CharGraphicsManager>();
    }

    // The registry of extra draws (selection outline, buff overlays; G12), in scenes with units.
    public static void AdditionalRenders(GameObject parent)
    {
        Child(parent, "CommandBufferAdditionalRender").AddComponent<C4CommandBufferAdditionalRender>();
    }

    // The identity LUT the 3D LUT conversion blends toward (G18): a 256x16 strip of 16 slices,
    // red across a slice, blue across the slices, green from the top row (0) to the bottom (1).
    public static void LutResources(GameObject parent)
    {
        var identity = new Texture2D(256, 16);
        var pixels = new Color[256 * 16];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = new Color(i % 16 / 15f, (15 - i / 256) / 15f, i % 256 / 16 / 15f);
        identity.SetPixels(pixels);
        Serialize(Child(parent, "3DLUTResources").AddComponent<C4_3DLUTResources>(), "identity3DLutTex", identity);
    }
}
