// The lottery reveal scenes ("LotteryCharacterPage", "LotteryWeaponPage") and the assets of the draw pool's rows, with blank art.
using UnityEngine;

public static partial class Scenes
{
    // The pool's unit prefabs and assets (as the battle's: _unit_<unit>, _ua_<unit> with the full
    // image the reveal shows) and weapon models (_wp_<class>).
    static void LotteryAssets()
    {
        foreach (string unit in new[] { "c0007", "c0008", "c0009", "c0010", "c0011", "c0012", "c0014", "c0017", "c0018", "c0020", "c0021", "c0029" })
        {
            EngineHost.RegisterAsset("_unit_" + unit, UnitPrefab("_unit_" + unit));
            var asset = ScriptableObject.CreateInstance<CB_UnitAsset>();
            asset.QuadThumb = asset.CircleThumb = asset.TallThumb = asset.ShortThumb = asset.LargeThumb = new Sprite();
            asset.UnitNameSprite = ScriptableObject.CreateInstance<CLocalizationSprite>();
            asset.SoundBoard = ScriptableObject.CreateInstance<CB_UnitSoundboard>();
            asset.FullImageAssetId = "_full_" + unit;
            Sounds(asset.SoundBoard);
            EngineHost.RegisterAsset(asset.FullImageAssetId, new Sprite());
            NameSprites(asset.UnitNameSprite, unit);
            // Packaged, as the thumbnail's asynchronous load asks for a package.
            var package = ScriptableObject.CreateInstance<CAssetPackage>();
            package.m_object = asset;
            EngineHost.RegisterAsset("_ua_" + unit, package);
        }
        // Each model one unit tall (the reveal scales it to fit), with its graphics controller (the
        // team's units hold them in battle, the unit detail and the result too).
        foreach (string weapon in new[] { "sword", "bow", "book", "wand" })
        {
            var model = EngineHost.NewPrefab("_wp_" + weapon);
            model.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up } };
            model.AddComponent<MeshRenderer>();
            WeaponGraphics(model);
            WeaponParts(model);
            EngineHost.RegisterAsset(model.name, model);
        }
    }

    // What both reveal scenes hold besides the presentation: the camera (a CB_Camera that stays
    // put), the global manager, the per-scene cache, the graphics objects (with the page's own
    // setting) and the pause blur, the UI camera, and the result list's manager with its first
    // cell (more are cloned from it).
    static Camera LotteryScene(C4PerSceneSettingScriptableObject setting, out CLotterySceneManager manager, out GameObject cell)
    {
        // At local zero under its root, where the camera shakes leave it.
        var camera = Child(new GameObject("CameraRoot"), "Main Camera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.transform.parent.position = new Vector3(0, 0, -10);
        camera.cullingMask = ~(1 << UILayer);
        var rig = camera.gameObject.AddComponent<CB_Camera>();
        rig.mainCamera = camera;
        rig.shouldUpdate = false;
        GlobalManager(CGlobalManager.Page.Menu);
        new GameObject("PerSceneCache").AddComponent<CPerSceneCache>();
        Graphics(camera, setting);
        var blur = new GameObject("PauseBlur");
        blur.AddComponent<Camera>().enabled = false;
        blur.AddComponent<C4CameraPauseBlurRenderer>();
        UICamera();

        manager = new GameObject("LotteryScene").AddComponent<CLotterySceneManager>();
        cell = Child(manager.gameObject, "Item");
        return camera;
    }

    // The reveal's click receiver takes a press anywhere on the screen, behind the rest; the early
    // exit sits at the top.
    static void Receiver(CUI_Button receiver, CUI_Button earlyExit)
    {
        receiver.GetComponent<BoxCollider>().size = new Vector3(20, 12, 1);
        receiver.transform.localPosition = new Vector3(0, 0, 1);
        earlyExit.transform.localPosition = new Vector3(0, 4, 0);
    }

    static void LotteryCharacterPage()
    {
        CLotterySceneManager manager;
        GameObject cell;
        Camera camera = LotteryScene(SceneSetting("_ss_LotteryCharacter", Color.black, 40, new Color(0.9f, 0.9f, 1), true, false, 1, 0.9f), out manager, out cell);
        var character = manager.Character;
        character.ExitButton = Part<CUI_Button>(manager.gameObject, "ExitButton");
        character.ExitButton.gameObject.AddComponent<BoxCollider>();
        character.Header = Child(manager.gameObject, "Header").transform;
        var item = cell.AddComponent<CLotteryScene_UnitItem>();
        item.UnitThumbViewPrefab = s_Thumb;
        item.UnitThumbViewTrs = cell.transform;
        character.UnitsItems.Add(item);
        OnUILayer(manager.gameObject);

        var show = new GameObject("CharacterLottery").AddComponent<C4CharacterLotteryMasterController>();
        show.mainCamera = camera;
        Fill(show, "fullScreenClickReceiver", "earlyExitButton", "ShockWaveCaller", "ShockWaveCallerFlatten", "RadialBlurCaller", "BrightnessVignetteCaller",
            "CameraShackCaller", "darken2DLayer", "onShowCharParticle_5Star", "onShowCharParticle_4Star", "onShowCharParticle_3Star", "pullLeverAnimator",
            "CVStartPos", "CVEndPos", "typeMachineSlider", "typeMachineSliderLeftPos", "typeMachineSliderRightPos", "typeMachineSliderOriginalPos",
            "CVToClickStartPos", "CVToClickStopPos", "charSpriteRenderer", "Rarity3Star", "Rarity4Star", "Rarity5Star", "charSpritePopOutAnimator",
            "charRarityPopOutAnimator", "newUnitNotice", "ClickNoticeGO", "clickCVNoticeGO", "machineStopParticle", "audioSourcePlayer");
        Receiver(show.fullScreenClickReceiver, show.earlyExitButton);
        foreach (var go in new[] { show.onShowCharParticle_3Star, show.onShowCharParticle_4Star, show.onShowCharParticle_5Star, show.Rarity3Star.gameObject,
            show.Rarity4Star.gameObject, show.Rarity5Star.gameObject, show.ClickNoticeGO, show.clickCVNoticeGO })
            go.SetActive(false);
        // The paper slips, one per rarity.
        show.CVGO3Star = EngineHost.NewPrefab("CV3Star");
        show.CVGO4Star = EngineHost.NewPrefab("CV4Star");
        show.CVGO5Star = EngineHost.NewPrefab("CV5Star");
        show.gameObject.AddComponent<C4CharacterLotteryAspectControl>().topRightGroup = show.earlyExitButton.transform;
        var keys = Part<C4CharacterLotteryTypingButtonManager>(show.gameObject, "TypingKeys");
        Part<C4CharacterLotteryTypingButton>(keys.gameObject, "Key");
        CharacterLotteryEffects(show, keys);
        // The darken fade also tints the car through the weapon presentation's effect controller.
        new GameObject("GraphicsEffect").AddComponent<C4WeaponLotteryGraphicsEffectController>();
    }

    static void LotteryWeaponPage()
    {
        CLotterySceneManager manager;
        GameObject cell;
        Camera camera = LotteryScene(SceneSetting("_ss_LotteryWeapon", new Color(0.1f, 0.08f, 0.06f), 40, new Color(1, 0.8f, 0.6f), true, false, 1, 0.9f), out manager, out cell);
        var weapon = manager.Weapon;
        weapon.ExitButton = Part<CUI_Button>(manager.gameObject, "ExitButton");
        weapon.ExitButton.gameObject.AddComponent<BoxCollider>();
        weapon.Header = Child(manager.gameObject, "Header").transform;
        // Holding a cell shows the weapon's description (the lobby's and battle's panel).
        weapon.WeaponDiscPrefab = s_WeaponDiscription;
        weapon.WeaponDiscTrs = Child(manager.gameObject, "WeaponDiscTrs").transform;
        cell.AddComponent<BoxCollider>();
        var item = cell.AddComponent<CLotteryScene_WeaponItem>();
        item.WeaponViewPrefab = s_Card;
        item.WeaponViewTrs = cell.transform;
        weapon.UnitsItems.Add(item);
        OnUILayer(manager.gameObject);

        var show = new GameObject("WeaponLottery").AddComponent<C4WeaponLotteryMasterController>();
        Fill(show, "fullScreenClickReceiver", "earlyExitButton", "ShockWaveCaller", "RadialBlurCaller", "BrightnessVignetteCaller", "CameraShackCaller",
            "darken2DLayer", "carSpawnPos", "carStopPos", "carExitPos", "hammerGameObject", "hammerOnHitParticle", "weaponSpawnPos",
            "onShowWeaponParticle_5Star", "onShowWeaponParticle_4Star", "onShowWeaponParticle_3Star");
        Receiver(show.fullScreenClickReceiver, show.earlyExitButton);
        foreach (var go in new[] { show.onShowWeaponParticle_3Star, show.onShowWeaponParticle_4Star, show.onShowWeaponParticle_5Star })
            go.SetActive(false);
        // Each hammer hit flashes a light (its particles start it: G10).
        var flash = show.hammerOnHitParticle.gameObject.AddComponent<C4PointLightAnimator>();
        flash.colorAnimation = new Gradient();
        flash.color = new Color(1, 0.7f, 0.4f);
        flash.fullIntensityRadius = 2;
        flash.duration = 0.3f;
        show.carSpawnPos.position = new Vector3(10, 0, 0);
        show.carExitPos.position = new Vector3(-10, 0, 0);
        show.hammerAnimation = show.hammerGameObject.AddComponent<Animation>();
        foreach (string clip in new[] { "WeaponLotteryHammerFirstPrepareLoop", "WeaponLotteryHammerFirstSwing" })
            show.hammerAnimation.AddClip(new AnimationClip(), clip);
        show.hammer_3_4_5_hitSfxArray = new AudioClip[3];
        WeaponLotteryEffects(show);

        // The car with its rock (one sprite per state: whole, cracked, broken) and a wheel.
        show.carPrefab = EngineHost.NewPrefab("Car");
        show.carPrefab.AddComponent<C4WeaponLottery_CarColorController>();
        var rock = show.carPrefab.AddComponent<C4WeaponLottery_RockOnCarController>();
        rock.rock = Part<SpriteRenderer>(show.carPrefab, "Rock");
        rock.allRockState.AddRange(new[] { new Sprite(), new Sprite(), new Sprite() });
        Part<C4WeaponLottery_WheelRotator>(show.carPrefab, "Wheel");
        CarDust(show.carPrefab);

        // The effect controller and what follows its tension level.
        var effects = new GameObject("GraphicsEffect");
        effects.AddComponent<C4WeaponLotteryGraphicsEffectController>();
        var environment = Part<SpriteRenderer>(effects, "Environment");
        environment.gameObject.AddComponent<C4WeapomLottery_EnviDarkenByTensionLevel>();
        Part<C4WeaponLottery_EnableAfterTensionThreshold>(effects, "Sparks");
        WeaponLotteryFollowers(show, camera, environment.gameObject);
    }
}
