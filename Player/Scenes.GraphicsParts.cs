// Graphics parts the scene builders add (G5, G6, G7, G21) and a sequence's timed voice: the main RT copy camera's pinned settings, the unit view's draw into the frame-buffer wrapper, the store forge's glow placed by its atlas, the culling debugger, the sword slash's shout.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The camera that draws the effects sampling the main RT copy (the heat shimmer): its settings
    // pinned each frame (off, no clear), drawing only their layer (NeedScreenRenderTexture).
    static void RelyMainRTCopyCamera(Camera camera)
    {
        var pin = camera.gameObject.AddComponent<C4EnsureRelyMainRTCopyCameraCorrectness>();
        pin.forceCullingMask = 1 << LayerMask.NameToLayer("NeedScreenRenderTexture");
    }

    // The unit view's camera: while its 3D controller has the frame buffer wrapped in a
    // multisampled texture (G7), it draws into that texture, back to its own target after.
    static void DrawIntoFrameBufferWrapper(Camera camera)
    {
        camera.gameObject.AddComponent<C4CameraTargetTextureRedirectToWrapper>();
    }

    // The store's forge (a static scene object): its fire glows in its own texture's colours
    // (G6), its mesh's texture sitting in the atlas's bottom right quarter, which the glow reads
    // to tile its texture over the whole atlas.
    static void ForgeGlow(GameObject forge)
    {
        forge.AddComponent<MeshFilter>();
        forge.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        var atlas = forge.AddComponent<C4_StaticSceneObjAtlaScaleOffset>();
        atlas.scaleInAtla = new Vector2(0.5f, 0.5f);
        atlas.offsetInAtla = new Vector2(0.5f, 0);
        var glow = forge.AddComponent<C4Bloom_AdditionalRenderToBloomBuffer>();
        glow.type = C4Bloom_AdditionalRenderToBloomBuffer.Type.OpaqueTexturreGlow;
        glow.bloomColor = new Color(1, 0.45f, 0.1f);
        glow.atlaInfo = atlas;
    }

    // The culling debugger (G21): its button just under the graphics debugger's shows the post
    // process's, bloom's and point lights' states.
    static void CullingDebugger(GameObject debugger)
    {
        debugger.AddComponent<C4_PostProcessOnOffVisualDebug>();
    }

    // The sword's slash: its caster may shout ("Hit", the code's chance) as it swings.
    static void SlashShout(CB_AnimationSequence slash)
    {
        var shout = slash.gameObject.AddComponent<C4PlayCharCVOnTargetTiming>();
        Serialize(shout, "animationSequenceScript", slash);
        shout.list = new List<CharCVPlayTiming> { new CharCVPlayTiming { CVId = "Hit" } };
    }
}
