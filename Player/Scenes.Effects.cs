// The effects the game plays and what they carry (G5, G6, G12, G14, G15, G17): particle effects that glow (drawn on the bloom-only layer), the particle-triggered post-process callers with plain curves on the lottery reveals, the victory and the wand's impact, the lottery presentations' own curves and anchors, the weapon models' graphics controller, the sword's trail.
using UnityEngine;

public static partial class Scenes
{
    // A particle effect that glows: its particles are drawn on the bloom-only layer, so while it
    // plays the bloom renders. It plays as its object shows (play on awake), for the seconds given
    // (with as long a particle life), or looping when 0.
    static ParticleSystem GlowEffect(GameObject go, float seconds)
    {
        go.layer = BloomOnlyLayer;
        var particles = go.GetComponent<ParticleSystem>() ?? go.AddComponent<ParticleSystem>();
        go.AddComponent<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/AlphaBlendGlow"));
        if (seconds > 0)
        {
            Serialize(particles, "m_Looping", false);
            Serialize(particles, "m_Duration", seconds);
            var main = particles.main;
            main.startLifetime = seconds;
        }
        return particles;
    }

    // Curves over an effect's life: fading from 1 to 0, easing from 0 to 1, a shake's swing
    // settling back to 0.
    static AnimationCurve Fade()
    {
        return AnimationCurve.Linear(0, 1, 1, 0);
    }

    static AnimationCurve Rise()
    {
        return AnimationCurve.EaseInOut(0, 0, 1, 1);
    }

    static AnimationCurve Swing(float phase)
    {
        return new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, phase), new Keyframe(0.4f, -phase), new Keyframe(0.6f, 0.5f * phase),
            new Keyframe(0.8f, -0.25f * phase), new Keyframe(1, 0));
    }

    // A shock wave's ring: it widens from the centre while it fades and thins.
    static void ShockWave(CB_VictorySpawnShockWave wave)
    {
        wave.intensityCurve = Fade();
        wave.radiusCurve = Rise();
        wave.widthCurve = AnimationCurve.Linear(0, 1, 1, 0.3f);
    }

    // A camera shake (lottery camera units: its orthographic half height is 5).
    static void Shake(CB_VictoryCameraShack shake, float seconds, float intensity)
    {
        shake.duration = seconds;
        shake.intensity = intensity;
        shake.cameraDisplacementX_OverTime = Swing(1);
        shake.cameraDisplacementY_OverTime = Swing(-0.5f);
    }

    // A reveal's effect, shown by the presentation as the result shows: glowing particles for a
    // second, a bloom burst, and for the higher rarities a camera shake.
    static void RevealEffect(GameObject go, int rarity)
    {
        GlowEffect(go, 1);
        go.AddComponent<C4BloomParamCaller>();
        if (rarity > 0)
        {
            var shake = go.AddComponent<C4CameraShackCaller>();
            shake.duration = 0.3f;
            shake.intensity = 0.1f * rarity;
            shake.cameraDisplacementX_OverTime = Swing(1);
            shake.cameraDisplacementY_OverTime = Swing(-0.5f);
        }
    }

    // The character reveal (G14): its screen effects' curves; the slips' and the camera's paths
    // (a slip rises out of the machine while the camera pushes up; to be read it slides up from
    // below the screen to the middle) with the slow motion easing back; the carriage's run under
    // the keys and a key's press; the rarity effects; the top rarity's stars glow in gold.
    static void CharacterLotteryEffects(C4CharacterLotteryMasterController show, C4CharacterLotteryTypingButtonManager keys)
    {
        ShockWave(show.ShockWaveCaller);
        ShockWave(show.ShockWaveCallerFlatten);
        show.ShockWaveCallerFlatten.intensity = 0.5f;
        show.ShockWaveCallerFlatten.width = 2;
        Shake(show.CameraShackCaller, 0.3f, 0.2f);
        show.CVEjectUpwardAnimation = show.CVEjectCameraPosTimeCurve = show.CVEjectCameraSizeDiffTimeCurve = show.CVToClickMoveCurve = Rise();
        show.CVEjectHighRareTimeSlowTimeCurve = AnimationCurve.Linear(0, 0, 1, 0.2f);
        show.CVStartPos.position = new Vector3(0, -1, 0);
        show.CVEndPos.position = new Vector3(0, 3, 0);
        show.CVToClickStartPos.position = new Vector3(0, -8, 0);
        show.CVToClickStopPos.position = Vector3.zero;
        show.typeMachineSlider.position = show.typeMachineSliderOriginalPos.position = new Vector3(0, -2, 0);
        show.typeMachineSliderLeftPos.position = new Vector3(-2, -2, 0);
        show.typeMachineSliderRightPos.position = new Vector3(2, -2, 0);
        keys.typeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        RevealEffect(show.onShowCharParticle_3Star, 0);
        RevealEffect(show.onShowCharParticle_4Star, 1);
        RevealEffect(show.onShowCharParticle_5Star, 2);
        var stars = show.Rarity5Star.gameObject.AddComponent<C4Bloom_AdditionalRenderToBloomBuffer>();
        stars.type = C4Bloom_AdditionalRenderToBloomBuffer.Type.TransparentGlow;
        stars.bloomColor = new Color(1, 0.8f, 0.3f);
        show.Rarity5Star.sharedMaterial = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/SpriteGlow"));
        var fallback = stars.gameObject.AddComponent<C4_BloomMatFallback>();
        fallback.fallbackShader = Shader.Find("IxriTro/_WeaponStoreCore/Effect/Sprite");
    }

    // The weapon reveal (G15): its screen effects' curves, the hammer's sparks (each hit plays
    // them once, for 0.3 s) and the rarity effects.
    static void WeaponLotteryEffects(C4WeaponLotteryMasterController show)
    {
        ShockWave(show.ShockWaveCaller);
        Shake(show.CameraShackCaller, 0.3f, 0.2f);
        Serialize(show.hammerOnHitParticle, "m_PlayOnAwake", false);
        Serialize(show.hammerOnHitParticle, "m_Looping", false);
        Serialize(show.hammerOnHitParticle, "m_Duration", 0.3f);
        var main = show.hammerOnHitParticle.main;
        main.startLifetime = 0.3f;
        RevealEffect(show.onShowWeaponParticle_3Star, 0);
        RevealEffect(show.onShowWeaponParticle_4Star, 1);
        RevealEffect(show.onShowWeaponParticle_5Star, 2);
    }

    // The battle's victory banner (G5, G6): as it shows, a burst that glows, brightens the screen
    // with a vignette, runs the environment tint, raises the bloom and grades the colours warm;
    // a heat shimmer samples the screen copy (drawn plain while no copy exists).
    static void VictoryEffect(GameObject victory)
    {
        var burst = Child(victory, "Burst");
        GlowEffect(burst, 1.5f);
        var tint = burst.AddComponent<C4ColorTintBrightnessVignetteCaller>();
        tint.colorTintCurve = new Gradient();
        tint.duration = 1;
        burst.AddComponent<C4EnviTintOverTimeCalller>().colorOverTime = new Gradient();
        burst.AddComponent<C4BloomParamCaller>();
        burst.AddComponent<C43DLUTColorCorrectionCaller>().colorCorrection3DLUTTex = WarmLut();
        var shimmer = Child(victory, "Shimmer");
        shimmer.AddComponent<MeshFilter>();
        shimmer.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/HeatDistortion"));
        shimmer.AddComponent<C4RelyPreDataRenderer>();
        shimmer.AddComponent<C4_EffectEnableDisableNeedRTCopy>().fallbackShader = Shader.Find("IxriTro/_WeaponStoreCore/Effect/AlphaBlend");
    }

    // A particle system that plays once for the seconds given (with as long a particle life),
    // then destroys its object.
    static ParticleSystem OneShot(GameObject go, float seconds)
    {
        var particles = go.AddComponent<ParticleSystem>();
        Serialize(particles, "m_Looping", false);
        Serialize(particles, "m_Duration", seconds);
        Serialize(particles, "m_StopAction", ParticleSystemStopAction.Destroy);
        var main = particles.main;
        main.startLifetime = seconds;
        return particles;
    }

    // The damage number's backing glows (G6) while it floats, in the glow's own shader while the
    // bloom renders, in a plain one otherwise; the number goes when its particles have played out
    // (2 s: its rise and fade).
    static GameObject HitEffectGlow(CBUI_HitDamageEffect hit)
    {
        OneShot(hit.gameObject, 1);
        SpriteRenderer glow = hit.spriteRendererBG;
        glow.gameObject.layer = BloomOnlyLayer;
        glow.sharedMaterial = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/SpriteGlow"));
        glow.gameObject.AddComponent<C4_BloomMatFallback>().fallbackShader = Shader.Find("IxriTro/_WeaponStoreCore/Effect/Sprite");
        return hit.gameObject;
    }

    // A weapon model's graphics controller (G12): its tint, glow and outline, and the particles it
    // sends off its mesh when it is put in a hand (the shared graphics resources' switch effect).
    static void WeaponGraphics(GameObject model)
    {
        model.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        var controller = model.AddComponent<C4_WeaponGraphicsController>();
        Serialize(controller, "selectionOutlineShader", Shader.Find("Hidden/IxriTro/ScriptingUse/SelectionEdge"));
        controller.spawnWeaponParticle = C4_GeneralSharedGraphicsResources.ResorucesLoadSelf().spawnWeaponParticleEffect;
    }

    // The cards' own sequences (G5, G17). The wand's impact on its target at the hit: a glowing
    // flash, a radial blur, a short slow motion and a shock wave. The sword's slash on the caster,
    // beside the hit's cast: a glowing trail ribbon in an arc before it (a Bezier, 1 up, from its
    // left to its right) that the sword animator sweeps once over the cast's 0.5 s (the ribbon
    // grows from the arc's start to its end, its tip leading), so the hit (0.25 s) comes at the
    // sweep's middle; the slash goes just after.
    static void CardEffectAssets()
    {
        var impact = EngineHost.NewPrefab("Impact");
        GlowEffect(impact, 0.5f);
        var blur = impact.AddComponent<C4RadialBlurCaller>();
        blur.duration = 0.4f;
        var slow = impact.AddComponent<C4TimeScaleCaller>();
        slow.targetTimeScale = 0.5f;
        slow.unscaledDuration = 0.15f;
        slow.unscaledFadeOutDuration = 0.1f;
        var wave = impact.AddComponent<C4MobileShockWaveCaller>();
        wave.intensityCurve = Fade();
        wave.radiusCurve = Rise();
        wave.widthCurve = AnimationCurve.Linear(0, 1, 1, 0.3f);
        wave.duration = 0.6f;
        var effect = Sequence("_seq_impact", "HIT_TARGET", EAA_Position.ALL_TARGETS).gameObject.AddComponent<CB_AnimationSequence_Effect>();
        effect.m_seqence = effect.GetComponent<CB_AnimationSequence>();
        effect.effectShowMethod = CB_AnimationSequence_Effect.EffectShowMethod.InstaniateGO;
        effect.m_effectGameObject = impact;
        effect.m_LifeTime = 1;

        var slash = Sequence("_seq_slash", "START", EAA_Position.SELF);
        slash.gameObject.AddComponent<CB_AnimationSequence_Delete>().m_seqence = slash;
        slash.GetComponent<CB_AnimationSequence_Delete>().delayTime = 0.55f;
        var ribbon = Child(slash.gameObject, "Trail").AddComponent<C4SplineTester>();
        Transform[] points = new Transform[4];
        Vector3[] at = { new Vector3(-1, 1, 0.5f), new Vector3(-1, 1, 1.5f), new Vector3(1, 1, 1.5f), new Vector3(1, 1, 0.5f) };
        for (int i = 0; i < 4; i++)
        {
            points[i] = Child(ribbon.gameObject, "Point" + i).transform;
            points[i].localPosition = at[i];
        }
        ribbon.startPoint = points[0];
        ribbon.startPointHandle = points[1];
        ribbon.endPointHandle = points[2];
        ribbon.endPoint = points[3];
        ribbon.gameObject.layer = BloomOnlyLayer;
        ribbon.segmentCount = 8;
        ribbon.startT = ribbon.endT = 0;
        ribbon.colorCurve = new Gradient();
        ribbon.material = new Material(Shader.Find("IxriTro/_WeaponStoreCore/Effect/AlphaBlendGlow"));
        ribbon.additionalGOFollow = Child(ribbon.gameObject, "Tip");
        ribbon.additionalGOFollow.SetActive(false);
        var sword = slash.gameObject.AddComponent<C4SwordEffectAnimator>();
        sword.target = ribbon;
        sword.debugLoop = false;
        sword.waitPerCycle = 0;
        sword.color = new Gradient();
        sword.width = 0.4f;
        sword.startT = AnimationCurve.Linear(0, 0, 1, 0);
        sword.endT = AnimationCurve.Linear(0, 0, 1, 1);
        sword.widthCurve = AnimationCurve.Linear(0, 0.5f, 1, 1);
        sword.additionalGOFollowCurve = AnimationCurve.Linear(0, 0, 1, 1);
        SlashShout(slash);
    }
}
