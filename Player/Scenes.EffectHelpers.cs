// The effect helpers the action and buff animations use (F6, F14): the bow's armour break on the unit it holds (its shell and crack, its overlay draw, the shards off the unit's mesh recoloured for it, their sound, the mark that breaks, bobs and scrolls), the book's blink leaving an after-image, the wand's flask showing itself as it comes into the hand.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The armour break (_Buff_ArmorBreak, its row _aa_armorbreak), on the unit it weakens: a
    // shell that grows in as the buff attaches and swells and goes as it detaches, and a crack
    // that stays until it detaches. Each sets END at once, so the buff's effects go on.
    static void ArmorBreakSequences()
    {
        var shell = EngineHost.NewPrefab("_seq_shell").AddComponent<CB_AnimationSequence_MagicShield>();
        shell.OnAttach = BuffSequence(shell.gameObject, "ON_BUFF_ATTACH");
        shell.OnDetach = BuffSequence(shell.gameObject, "ON_BUFF_DETACH");
        shell.rawEffectToSpawn = EngineHost.NewPrefab("Shell");
        EngineHost.RegisterAsset(shell.name, shell.gameObject);

        var crack = EngineHost.NewPrefab("_seq_crack");
        var attach = BuffSequence(crack, "ON_BUFF_ATTACH");
        var detach = BuffSequence(crack, "ON_BUFF_DETACH");
        var effect = Effect<CB_AnimationSequence_Effect_DestroySelfOnBuffDetach>(attach, EngineHost.NewPrefab("Crack"));
        effect.OnBuffDetachSeq = detach;
        EngineHost.RegisterAsset(crack.name, crack);
    }

    // The armour break (_db_buff's _Buff_ArmorBreak names "_seq_armorbreak"), on the unit under its
    // sequences while the buff holds. As it attaches, the unit is drawn once more in a glowing
    // material (the battle camera's additional-render buffer) that fades in over 0.5 s, and out
    // over 0.5 s as it detaches, the overlay then going; the buff's animation ends at once each
    // time, so the queue goes on. The overlay holds the shards: a particle effect that emits from
    // the unit's own mesh (the sequence sent to it), recoloured red by the sequence, with its
    // sound as it shows, and a mark 2.2 over the unit that plays its "Break" state (0.5 s, then
    // Idle) as the shards start, bobs 0.1 up and back each second and scrolls its texture up.
    static void ArmorBreakAssets()
    {
        var armorBreak = EngineHost.NewPrefab("_seq_armorbreak");
        EngineHost.RegisterAsset(armorBreak.name, armorBreak);
        var attach = BuffSequence(armorBreak, "ON_BUFF_ATTACH");
        var detach = BuffSequence(armorBreak, "ON_BUFF_DETACH");
        var overlay = attach.gameObject.AddComponent<CB_AnimationSequence_CharBuffCommandBufferAdditionalRender>();
        overlay.commandBufferMaterial = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/AlphaBlendGlow"));
        overlay.onAttachSeq = attach;
        overlay.onDetachSeq = detach;
        overlay.materialAnimationDefineList = new List<CB_AnimationSequence_CharBuffCommandBufferAdditionalRender.MaterialAnimationDefine>
        {
            new CB_AnimationSequence_CharBuffCommandBufferAdditionalRender.MaterialAnimationDefine
            {
                fadeMode = CB_AnimationSequence_CharBuffCommandBufferAdditionalRender.FadeMode.FadeInOut,
                fadeInColorAnimation = new Gradient(),
                fadeOutColorAnimation = new Gradient()
            }
        };

        var shards = EngineHost.NewPrefab("Shards");
        var particles = shards.AddComponent<ParticleSystem>();
        shards.AddComponent<CB_AnimationSequenceReceiver>();
        shards.AddComponent<C4_SetAnimSeqUnitRendererToParticleSystem>().targetParticleSystemsNeedRendererForEmissionShape = new List<ParticleSystem> { particles };
        shards.AddComponent<C4EffectMaterialColorOverrideReceiver>().allParticleOverridePackages = new[]
        {
            new C4EffectMaterialColorOverrideReceiver.ParticleSystemOverrideReceiver { overrideID = "Shards", materialOverrideTargetPS = particles }
        };
        shards.AddComponent<C4PlaySFXOnEnable>().audioToPlay = Named(new AudioClip(), "_sfx_armorbreak");
        var mark = Child(shards, "Mark");
        mark.transform.localPosition = new Vector3(0, 2.2f, 0);
        mark.AddComponent<MeshFilter>();
        mark.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/AlphaBlend"));
        var animator = mark.AddComponent<Animator>();
        animator.runtimeAnimatorController = EngineHost.NewAnimatorController("_ac_armorbreak");
        EngineHost.AddAnimatorState(animator.runtimeAnimatorController, "Idle", null);
        EngineHost.AddAnimatorState(animator.runtimeAnimatorController, "Break", EngineHost.NewAnimationClip("_anim_armorbreak", 0.5f));
        EngineHost.AddAnimatorTransition(animator.runtimeAnimatorController, "Break", "Idle", null);
        mark.AddComponent<C4LocalTransformAnimationLoop>().localPosYOffset = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.1f), new Keyframe(1, 0));
        mark.AddComponent<C4AnimateStandardShaderUV>().mainUVOffsetSpeed = new Vector2(0, 0.5f);
        var play = shards.AddComponent<C4PlayAnimationWhenParticleStart>();
        play.targetAnimator = animator;
        play.StateName = "Break";

        Effect<CB_AnimationSequence_Effect>(attach, shards).m_LifeTime = 0;
        attach.gameObject.AddComponent<CB_AnimationSequence_SendSequenceToSpawnedGO>();
        Serialize(attach.gameObject.AddComponent<CB_AnimationSequence_MaterialColorOverrider>(), "allOverrideRequests", new[]
        {
            new C4EffectMaterialColorOverrideReceiver.ParticleSystemOverrideRequest { overrideID = "Shards", shouldOverrideColor = true, overrideColor = new Color(1, 0.2f, 0.2f) }
        });
    }

    // The book's blink (_aa_bk020 names "_seq_afterimage" beside its orb): as it starts, a frozen
    // copy of the caster's model (weapons hidden, in a plain effect material over its own texture)
    // stays where the caster stood for 0.5 s, then goes.
    static void AfterImageAssets()
    {
        var afterImage = Sequence("_seq_afterimage", CB_AnimationSequence.TimePhase.START, EAA_Position.SELF).gameObject
            .AddComponent<CB_AnimationSequence_CharIllusionShadowMeshAdditionalRender>();
        afterImage.seqEffect = afterImage.GetComponent<CB_AnimationSequence>();
        afterImage.illusionShadowRequests = new[]
        {
            new CB_AnimationSequence_CharIllusionShadowMeshAdditionalRender.illusionShadowRequest
            {
                material = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/AlphaBlend")),
                colorOverLifeTime = new Gradient()
            }
        };
    }

    // The wand's flask (the throw puts it in the left hand): as it comes into the hand its mesh
    // shows out to 0.6 over 0.3 s, then the shared weapon switch particles burst off it (they go
    // with the flask).
    static GameObject Flask()
    {
        var flask = EngineHost.NewPrefab("_weapon_flask");
        var effect = flask.AddComponent<C4SwitchWeaponTriggerEffect>();
        effect.WeaponRenderer = flask.AddComponent<MeshRenderer>();
        effect.WeaponRenderer.sharedMaterial = new Material((Shader)null);
        effect.particleGOToSpawn = C4_GeneralSharedGraphicsResources.ResorucesLoadSelf().spawnWeaponParticleEffect;
        return flask;
    }
}
