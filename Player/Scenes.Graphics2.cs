// Graphics objects the 3D scenes hold and the code looks up (G11-G21), for the scene builders.
using UnityEngine;

public static partial class Scenes
{
    // The registry of extra draws (the selection outline, buff overlays; G12), on the scene's
    // graphics object in scenes with units: the outline is added to it once a unit is selected.
    public static void AdditionalRenders(GameObject graphics)
    {
        graphics.AddComponent<C4CommandBufferAdditionalRender>();
    }

    // The identity LUT every 3D LUT is blended toward (G18): a 256x16 strip of 16 slices, red
    // across a slice, blue across the slices, green from the top row (0) to the bottom (1).
    public static C4_3DLUTResources IdentityLut(C4_3DLUTResources resources)
    {
        var identity = new Texture2D(256, 16);
        var pixels = new Color[256 * 16];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = new Color(i % 16 / 15f, (15 - i / 256) / 15f, i % 256 / 16 / 15f);
        identity.SetPixels(pixels);
        Serialize(resources, "identity3DLutTex", identity);
        return resources;
    }

    // The projectile action animation (G16): "_aa_simple" plays the Sequence of the action that
    // names it; "_seq_projectile", spawned on the caster when the action starts, shoots a straight
    // projectile (10 units a second) from its right hand. A card uses them with the param
    // Animation: {AssetId: !a _aa_simple, Sequence: [!a _seq_projectile]}.
    public static void ProjectileAssets()
    {
        var simple = EngineHost.NewPrefab("_aa_simple");
        simple.AddComponent<CB_AA_Simple>();
        EngineHost.RegisterAsset(simple.name, simple);
        var projectile = EngineHost.NewPrefab("Projectile").AddComponent<C4_BasicStraightLineMovementProjectile>();
        projectile.projectileTravelSpeed = 10;
        var sequence = EngineHost.NewPrefab("_seq_projectile");
        sequence.AddComponent<CB_AnimationSequence>();
        sequence.AddComponent<C4_SpawnEffectProjectile>().projectileToSpawn = projectile;
        EngineHost.RegisterAsset(sequence.name, sequence);
    }
}
