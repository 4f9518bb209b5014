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

    // The projectile action animations (G16): "_aa_simple" plays the Sequence of the action that
    // names it; each projectile sequence, spawned on the caster when the action starts, shoots its
    // projectile from the caster's right hand. "_seq_projectile" flies straight (10 units a
    // second; the wand's bolt with its trail, _Card_wd001v1); "_seq_curveshot" is lobbed on an arc
    // (8 a second; the book's orb, _Card_bk001v1); "_seq_teleport" flies straight (12 a second),
    // then the caster slides after it to where it moves (the book's blink, _Card_bk020v1);
    // "_seq_ropepull" shoots a hook on a rope (10 a second) that pulls the target in (the wand's
    // hook, _Card_wd020v1).
    public static void ProjectileAssets()
    {
        var simple = EngineHost.NewPrefab("_aa_simple");
        simple.AddComponent<CB_AA_Simple>();
        EngineHost.RegisterAsset(simple.name, simple);
        var bolt = EngineHost.NewPrefab("Projectile").AddComponent<C4_BasicStraightLineMovementProjectile>();
        bolt.projectileVisual = BoltTrail();
        ProjectileSequence("_seq_projectile", bolt, 10);
        ProjectileSequence("_seq_curveshot", EngineHost.NewPrefab("CurveShot").AddComponent<C4_CurveShootMovementProjectile>(), 8);
        ProjectileSequence("_seq_teleport", EngineHost.NewPrefab("Teleport").AddComponent<C4_TeleportStraightLineMovementProjectile>(), 12);
        var rope = EngineHost.NewPrefab("RopePull").AddComponent<C4_RopePullStraightLineMovementProjectile>();
        rope.lineRenererMaterial = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/AlphaBlend"));
        rope.lineRenererWidth = 0.05f;
        ProjectileSequence("_seq_ropepull", rope, 10);
    }

    static void ProjectileSequence(string id, C4_TravelDurationScaleWithDistanceProjectile projectile, float speed)
    {
        projectile.projectileTravelSpeed = speed;
        var sequence = EngineHost.NewPrefab(id);
        sequence.AddComponent<CB_AnimationSequence>();
        sequence.AddComponent<C4_SpawnEffectProjectile>().projectileToSpawn = projectile;
        EngineHost.RegisterAsset(id, sequence);
    }
}
