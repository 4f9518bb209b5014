// The lottery reveal scenes ("LotteryCharacterPage", "LotteryWeaponPage") and the assets of the draw pool's rows, with blank art.
using UnityEngine;

public static partial class Scenes
{
    static GameObject s_UnitThumbView, s_WeaponView;

    // The pool's unit assets (_ua_<unit>) and weapon models (_wp_<class>), and the result cells' views.
    static void LotteryAssets()
    {
        foreach (string unit in new[] { "c0007", "c0008", "c0009", "c0010", "c0011", "c0012", "c0014", "c0017", "c0018", "c0020", "c0021", "c0029" })
        {
            var asset = ScriptableObject.CreateInstance<CB_UnitAsset>();
            asset.QuadThumb = asset.CircleThumb = asset.TallThumb = asset.ShortThumb = asset.LargeThumb = new Sprite();
            asset.FullImageAssetId = "_full_" + unit;
            // Packaged, as the thumbnail's asynchronous load asks for a package.
            var package = ScriptableObject.CreateInstance<CAssetPackage>();
            package.m_object = asset;
            EngineHost.RegisterAsset("_ua_" + unit, package);
            EngineHost.RegisterAsset(asset.FullImageAssetId, new Sprite());
        }
        // Each model one unit tall, so the reveal's fit scale is 30 / (2 x 1) = 15.
        foreach (string weapon in new[] { "sword", "bow", "book", "wand" })
        {
            var model = EngineHost.NewPrefab("_wp_" + weapon);
            model.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up } };
            model.AddComponent<MeshRenderer>();
            EngineHost.RegisterAsset(model.name, model);
        }

        s_UnitThumbView = EngineHost.NewPrefab("UnitThumbView");
        var thumb = s_UnitThumbView.AddComponent<CUnitThumbView>();
        thumb.IconRenderer = Child(s_UnitThumbView, "Icon").AddComponent<SpriteRenderer>();
        thumb.RarityBase = new GameObject[6];
        for (int i = 3; i <= 5; i++)
            thumb.RarityBase[i] = Child(s_UnitThumbView, "Rarity" + i);
        thumb.ClassShieldPerfab = EngineHost.NewPrefab("ClassShield");
        var shield = thumb.ClassShieldPerfab.AddComponent<CClassShield>();
        shield.Base = shield.gameObject.AddComponent<SpriteRenderer>();
        shield.ClassIcon = new SpriteRenderer[4];
        for (int i = 0; i < 4; i++)
            shield.ClassIcon[i] = Child(shield.gameObject, "Class" + i).AddComponent<SpriteRenderer>();
        shield.Rarity3Broad = Child(shield.gameObject, "Rarity3");
        shield.Rarity4Broad = Child(shield.gameObject, "Rarity4");
        shield.Rarity5Broad = Child(shield.gameObject, "Rarity5");
        thumb.ClassShieldTrs = s_UnitThumbView.transform;

        s_WeaponView = EngineHost.NewPrefab("WeaponView");
        var view = s_WeaponView.AddComponent<CB_WeaponView_Sprite>();
        foreach (string field in new[] { "baseSp", "FrameBaseSp", "SwordFrameSp", "BookFrameSp", "BowFrameSp", "WandFrameSp" })
            Serialize(view, field, Sprites(6));
        foreach (string field in new[] { "baseSpRender", "weaponSpRender", "frameBaseSpRender", "frameSpRender" })
            Serialize(view, field, Child(s_WeaponView, field).AddComponent<SpriteRenderer>());
        Serialize(view, "CostViewTrs", Child(s_WeaponView, "Cost").transform);
        var damage = Child(s_WeaponView, "Damage");
        Serialize(view, "DamageNumberTrs", damage.transform);
        Serialize(view, "DamageText", TextView(damage));
        var costView = EngineHost.NewPrefab("CostView");
        var cost = costView.AddComponent<CB_CostView>();
        var bar = Child(costView, "Bar");
        bar.AddComponent<MeshFilter>();
        cost.barMesh = bar.AddComponent<MeshRenderer>();
        cost.circle = bar.AddComponent<CGeo2D_Cricle>();
        cost.pointer = Child(costView, "Pointer").transform;
        cost.pointerSpriteRenderer = cost.pointer.gameObject.AddComponent<SpriteRenderer>();
        cost.cost = TextView(costView);
        cost.BaseRender = Child(costView, "Base").AddComponent<SpriteRenderer>();
        cost.FrontRender = Child(costView, "Front").AddComponent<SpriteRenderer>();
        cost.BlackRender = Child(costView, "Black").AddComponent<SpriteRenderer>();
        cost.DelayFlag = Child(costView, "Delay").AddComponent<SpriteRenderer>();
        cost.BarMaterial = new[] { new Material((Shader)null), new Material((Shader)null) };
        cost.Base = Sprites(2);
        cost.Front = Sprites(2);
        Serialize(view, "CostViewPerfab", costView);
    }

    static Sprite[] Sprites(int n)
    {
        var sprites = new Sprite[n];
        for (int i = 0; i < n; i++)
            sprites[i] = new Sprite();
        return sprites;
    }

    // A sprite-digit text (CUI_TextView) with no digit sprites: its text is kept, nothing shows.
    static CUI_TextView TextView(GameObject parent)
    {
        var text = Child(parent, "Text").AddComponent<CUI_TextView>();
        text.TextAsset = ScriptableObject.CreateInstance<CUI_TextViewAsset>();
        text.Digit.Add(Child(text.gameObject, "Digit").AddComponent<SpriteRenderer>());
        return text;
    }

    // What both reveal scenes hold besides the presentation: the camera, the global manager, the
    // per-scene cache and the graphics singletons the presentations set.
    static Camera LotteryCommon()
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5;
        var rig = camera.gameObject.AddComponent<CB_Camera>();
        rig.mainCamera = camera;
        rig.shouldUpdate = false;
        GlobalManager(CGlobalManager.Page.Menu);
        new GameObject("PerSceneCache").AddComponent<CPerSceneCache>();

        var post = new GameObject("PostProcess");
        post.AddComponent<C4GeneralPostProcessFramework>();
        post.AddComponent<C4WSPostProcessMaterialControl>();
        post.AddComponent<C4_PostProcessManager>();
        // The singletons whose frames need the whole graphics rig (not built here) are kept
        // inactive: the values the presentations set stay on them.
        var graphics = new GameObject("Graphics");
        graphics.SetActive(false);
        graphics.AddComponent<C4DynamicResolutionManager>();
        graphics.AddComponent<C4_Force60FpsWhenNeeded>();
        graphics.AddComponent<Camera>();
        graphics.AddComponent<C4CameraPauseBlurRenderer>();
        return camera;
    }

    // A full-size button taking clicks (CUI_Button on a collider).
    static CUI_Button LotteryButton(GameObject parent, string name, string text)
    {
        var go = text == null ? Child(parent, name) : Label(parent, name, text);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<CUI_Button>();
    }

    // The four screen effects both presentations fire.
    static T Effect<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    // The result list: the first cell (more are cloned from it), the header and the exit button.
    static GameObject LotteryResults(out CUI_Button exit, out Transform header)
    {
        var results = new GameObject("Results");
        exit = LotteryButton(results, "Exit", "EXIT");
        header = Label(results, "Header", "RESULTS").transform;
        return Child(results, "Item");
    }

    static void LotteryCharacterPage()
    {
        Camera camera = LotteryCommon();
        var manager = new GameObject("LotteryScene").AddComponent<CLotterySceneManager>();
        var character = manager.Character;
        var item = LotteryResults(out character.ExitButton, out character.Header).AddComponent<CLotteryScene_UnitItem>();
        item.UnitThumbViewPrefab = s_UnitThumbView;
        item.UnitThumbViewTrs = item.transform;
        character.UnitsItems.Add(item);

        var show = new GameObject("CharacterLottery");
        var c = show.AddComponent<C4CharacterLotteryMasterController>();
        c.mainCamera = camera;
        c.fullScreenClickReceiver = LotteryButton(show, "ClickReceiver", null);
        c.earlyExitButton = LotteryButton(show, "EarlyExit", "SKIP");
        c.ShockWaveCaller = Effect<CB_VictorySpawnShockWave>(show, "ShockWave");
        c.ShockWaveCallerFlatten = Effect<CB_VictorySpawnShockWave>(show, "ShockWaveFlatten");
        c.RadialBlurCaller = Effect<CB_VictorySpawnRadialBlur>(show, "RadialBlur");
        c.BrightnessVignetteCaller = Effect<CB_VictoryColorTintBrightnessVignetteCaller>(show, "BrightnessVignette");
        c.CameraShackCaller = Effect<CB_VictoryCameraShack>(show, "CameraShake");
        c.darken2DLayer = Effect<SpriteRenderer>(show, "Darken");
        c.onShowCharParticle_3Star = Child(show, "Particle3Star");
        c.onShowCharParticle_4Star = Child(show, "Particle4Star");
        c.onShowCharParticle_5Star = Child(show, "Particle5Star");
        c.pullLeverAnimator = Effect<Animator>(show, "Lever");
        c.CVGO3Star = EngineHost.NewPrefab("CV3Star");
        c.CVGO4Star = EngineHost.NewPrefab("CV4Star");
        c.CVGO5Star = EngineHost.NewPrefab("CV5Star");
        c.CVStartPos = Child(show, "CVStart").transform;
        c.CVEndPos = Child(show, "CVEnd").transform;
        c.CVToClickStartPos = Child(show, "CVToClickStart").transform;
        c.CVToClickStopPos = Child(show, "CVToClickStop").transform;
        c.typeMachineSlider = Child(show, "Slider").transform;
        c.typeMachineSliderLeftPos = Child(show, "SliderLeft").transform;
        c.typeMachineSliderRightPos = Child(show, "SliderRight").transform;
        c.typeMachineSliderOriginalPos = Child(show, "SliderOriginal").transform;
        c.charSpriteRenderer = Effect<SpriteRenderer>(show, "Character");
        c.Rarity3Star = Effect<SpriteRenderer>(show, "Rarity3Star");
        c.Rarity4Star = Effect<SpriteRenderer>(show, "Rarity4Star");
        c.Rarity5Star = Effect<SpriteRenderer>(show, "Rarity5Star");
        c.charSpritePopOutAnimator = Effect<Animator>(show, "CharacterPopOut");
        c.charRarityPopOutAnimator = Effect<Animator>(show, "RarityPopOut");
        c.newUnitNotice = Effect<SpriteRenderer>(show, "New");
        c.ClickNoticeGO = Label(show, "ClickNotice", "TOUCH TO DRAW");
        c.clickCVNoticeGO = Label(show, "ClickCVNotice", "TOUCH");
        c.machineStopParticle = Effect<ParticleSystem>(show, "MachineStop");
        c.audioSourcePlayer = Effect<AudioSource>(show, "Typing");
        foreach (var go in new[] { c.onShowCharParticle_3Star, c.onShowCharParticle_4Star, c.onShowCharParticle_5Star, c.Rarity3Star.gameObject, c.Rarity4Star.gameObject, c.Rarity5Star.gameObject, c.ClickNoticeGO, c.clickCVNoticeGO })
            go.SetActive(false);
        var aspect = show.AddComponent<C4CharacterLotteryAspectControl>();
        aspect.topRightGroup = c.earlyExitButton.transform;

        var keys = Child(show, "TypingKeys");
        keys.AddComponent<C4CharacterLotteryTypingButtonManager>();
        Child(keys, "Key").AddComponent<C4CharacterLotteryTypingButton>();
        // The darken fade tints the car of the weapon presentation, whose effect controller this
        // scene holds too.
        new GameObject("GraphicsEffect").AddComponent<C4WeaponLotteryGraphicsEffectController>();
    }

    static void LotteryWeaponPage()
    {
        LotteryCommon();
        var manager = new GameObject("LotteryScene").AddComponent<CLotterySceneManager>();
        var weapon = manager.Weapon;
        var item = LotteryResults(out weapon.ExitButton, out weapon.Header).AddComponent<CLotteryScene_WeaponItem>();
        item.WeaponViewPrefab = s_WeaponView;
        item.WeaponViewTrs = item.transform;
        weapon.UnitsItems.Add(item);

        var show = new GameObject("WeaponLottery");
        var w = show.AddComponent<C4WeaponLotteryMasterController>();
        w.fullScreenClickReceiver = LotteryButton(show, "ClickReceiver", null);
        w.earlyExitButton = LotteryButton(show, "EarlyExit", "SKIP");
        w.ShockWaveCaller = Effect<CB_VictorySpawnShockWave>(show, "ShockWave");
        w.RadialBlurCaller = Effect<CB_VictorySpawnRadialBlur>(show, "RadialBlur");
        w.BrightnessVignetteCaller = Effect<CB_VictoryColorTintBrightnessVignetteCaller>(show, "BrightnessVignette");
        w.CameraShackCaller = Effect<CB_VictoryCameraShack>(show, "CameraShake");
        w.darken2DLayer = Effect<SpriteRenderer>(show, "Darken");
        w.carSpawnPos = Child(show, "CarSpawn").transform;
        w.carStopPos = Child(show, "CarStop").transform;
        w.carExitPos = Child(show, "CarExit").transform;
        w.carSpawnPos.position = new Vector3(10, 0, 0);
        w.carExitPos.position = new Vector3(-10, 0, 0);
        w.hammerGameObject = Child(show, "Hammer");
        w.hammerAnimation = w.hammerGameObject.AddComponent<Animation>();
        foreach (string clip in new[] { "WeaponLotteryHammerFirstPrepareLoop", "WeaponLotteryHammerFirstSwing" })
            w.hammerAnimation.AddClip(new AnimationClip(), clip);
        w.hammerOnHitParticle = Effect<ParticleSystem>(show, "HammerHit");
        w.hammer_3_4_5_hitSfxArray = new AudioClip[3];
        w.weaponSpawnPos = Child(show, "WeaponSpawn").transform;
        w.onShowWeaponParticle_3Star = Child(show, "Particle3Star");
        w.onShowWeaponParticle_4Star = Child(show, "Particle4Star");
        w.onShowWeaponParticle_5Star = Child(show, "Particle5Star");
        foreach (var go in new[] { w.onShowWeaponParticle_3Star, w.onShowWeaponParticle_4Star, w.onShowWeaponParticle_5Star })
            go.SetActive(false);

        // The car: the rock on it (one sprite per state: whole, cracked, broken) and a wheel.
        w.carPrefab = EngineHost.NewPrefab("Car");
        var rock = w.carPrefab.AddComponent<C4WeaponLottery_RockOnCarController>();
        rock.rock = Child(w.carPrefab, "Rock").AddComponent<SpriteRenderer>();
        rock.allRockState.AddRange(Sprites(3));
        Child(w.carPrefab, "Wheel").AddComponent<C4WeaponLottery_WheelRotator>();
        w.carPrefab.AddComponent<C4WeaponLottery_CarColorController>();

        // The effect controller and what follows its tension level.
        var effects = new GameObject("GraphicsEffect");
        effects.AddComponent<C4WeaponLotteryGraphicsEffectController>();
        var environment = Child(effects, "Environment");
        environment.AddComponent<SpriteRenderer>();
        environment.AddComponent<C4WeapomLottery_EnviDarkenByTensionLevel>();
        Child(effects, "Sparks").AddComponent<C4WeaponLottery_EnableAfterTensionThreshold>();
    }
}
