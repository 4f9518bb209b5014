// The battle stand-ins: the level's battle scene, "BattleResult", the victory scene, the battle prefabs, unit assets and settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using HutongGames.PlayMaker;
using CMath;
using UnityEngine;
using UnityEngine.UI;
using YamlDotNet.RepresentationModel;

public static partial class Scenes
{
    static readonly string[] s_Units = { "c0001", "c0002", "c0003", "c0004", "e0001" };
    static readonly string[] s_Cards = { "_Card_sw001v1", "_Card_bw001v1", "_Card_bk001v1", "_Card_wd001v1", "_Card_en001v1" };
    static readonly string[] s_Classes = { "Sword", "Bow", "Book", "Wand" };
    static GameObject s_CostView, s_WeaponView, s_WeaponDiscription, s_ClassShield, s_UnitThumb;
    static RuntimeAnimatorController s_UnitController;

    // The battle's prefabs and assets: unit prefabs and unit assets, card icons, the battle system,
    // the field unit root, the action node views, the hit effect, the enemy's generated part, the
    // buff icons and the settings.
    static void BattlePrefabs()
    {
        s_UnitController = UnitController();
        foreach (string id in s_Units)
        {
            EngineHost.RegisterAsset("_unit_" + id, UnitPrefab("_unit_" + id));
            var asset = Named(ScriptableObject.CreateInstance<CB_UnitAsset>(), "_ua_" + id);
            asset.QuadThumb = asset.CircleThumb = asset.TallThumb = asset.ShortThumb = asset.LargeThumb = Named(new Sprite(), "_thumb_" + id);
            asset.UnitNameSprite = ScriptableObject.CreateInstance<CLocalizationSprite>();
            asset.SoundBoard = ScriptableObject.CreateInstance<CB_UnitSoundboard>();
            asset.FullImageAssetId = "_full_" + id;
            Sounds(asset.SoundBoard);
            // Packaged, as the thumbnails' asynchronous load asks for a package.
            var package = ScriptableObject.CreateInstance<CAssetPackage>();
            package.m_object = asset;
            EngineHost.RegisterAsset(asset.name, package);
            EngineHost.RegisterAsset(asset.FullImageAssetId, Named(new Sprite(), asset.FullImageAssetId));
            NameSprites(asset.UnitNameSprite, id);
        }
        foreach (string card in s_Cards)
            EngineHost.RegisterAsset("_icon" + card, Named(new Sprite(), "_icon" + card));

        s_CostView = Prefab<CB_CostView>("CostView").gameObject;
        s_ClassShield = Prefab<CClassShield>("ClassShield").gameObject;
        var thumb = Prefab<CUnitThumbView>("UnitThumb");
        thumb.ClassShieldPerfab = s_ClassShield;
        s_UnitThumb = thumb.gameObject;
        var weapon = EngineHost.NewPrefab("WeaponView").AddComponent<CB_WeaponView_Sprite>();
        typeof(CB_WeaponView).GetField("CostViewPerfab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(weapon, s_CostView);
        s_WeaponView = Wire(weapon).gameObject;
        var discription = EngineHost.NewPrefab("WeaponDiscription").AddComponent<CWeaponDiscription>();
        discription.WeaponViewPrefab = s_WeaponView;
        s_WeaponDiscription = Wire(discription).gameObject;

        var hud = EngineHost.NewPrefab("_fi_FieldUnitRoot").AddComponent<CBFI_HUD>();
        hud.ClickCollider = hud.gameObject.AddComponent<CapsuleCollider>();
        Wire(hud);
        // The unit-info popup a tap on the unit shows, with its buttons, beside the unit on the UI
        // camera's screen (where the HUD's overlay follows it).
        var popup = ((GameObject)Serialized(hud, "ShowUnitInfo")).transform;
        popup.SetParent(hud.OverlayHud, false);
        popup.localPosition = new Vector3(60, 60, 0);
        ((Component)Serialized(hud, "ShowUnitInfoBtn")).transform.SetParent(popup, false);
        ((Component)Serialized(hud, "HideUnitInfoBtn")).transform.SetParent(popup, false);
        ((Component)Serialized(hud, "HideUnitInfoBtn")).transform.localPosition = new Vector3(40, 0, 0);
        OnUILayer(hud.OverlayHud.gameObject);
        hud.hudBase.gameObject.AddComponent<CGeo2D_Cricle>();
        hud.hudBaseF.gameObject.AddComponent<CGeo2D_Cricle>();
        EngineHost.RegisterAsset("_fi_FieldUnitRoot", hud.gameObject);
        EngineHost.RegisterAsset("_anv_circle", Prefab<CB_ANV_Circle>("_anv_circle").gameObject);
        EngineHost.RegisterAsset("_anv_line", Prefab<CB_ANV_Line>("_anv_line").gameObject);
        EngineHost.RegisterAsset("_anv_single", Arrows(Prefab<CB_ANV_Single>("_anv_single")).gameObject);
        EngineHost.RegisterAsset("_effect_HitEffect", HitEffectGlow(Prefab<CBUI_HitDamageEffect>("_effect_HitEffect")));
        // The part the enemy's row names (GeneratePrefabId), blank.
        EngineHost.RegisterAsset("_gen_e0001", EngineHost.NewPrefab("_gen_e0001"));
        // A blank icon per buff icon the data names (_db_buff's Icon).
        var buffIcons = Named(ScriptableObject.CreateInstance<CSpriteBoard>(), "_sprite_BuffIcon");
        foreach (string icon in new[] { "ArmorBreak" })
            buffIcons.SpriteBoard.Add(new CSpriteBoard.SpriteboardData { Id = icon, Sprite = Named(new Sprite(), "_buff_" + icon) });
        EngineHost.RegisterAsset(buffIcons.name, buffIcons);
        EngineHost.RegisterAsset("_ai_simple", AiSimple());
        var setting = Named(ScriptableObject.CreateInstance<CGameSetting>(), "_db_gamesetting");
        var constants = new YamlStream();
        constants.Load(new StringReader(File.ReadAllText(Path.Combine(EngineHost.ResourcesFolder, "_db_gamesetting.yaml"))));
        using (var bytes = new MemoryStream())
        {
            ProtoBuf.Serializer.Serialize(bytes, CSON.LoadCSONByYaml(constants.Documents[0].RootNode));
            setting.m_Data = EngineHost.NewTextAsset("_db_gamesetting", bytes.ToArray());
        }
        EngineHost.RegisterAsset(setting.name, setting);
        EngineHost.RegisterAsset("_st_battle", Named(ScriptableObject.CreateInstance<CB_Setting>(), "_st_battle"));
        TutorialView();
        ActionAnimationAssets();
    }

    // A blank clip per voice and sound a unit's board is asked for: the voice buff's lines, the
    // hit, the result's victory line.
    static void Sounds(CB_UnitSoundboard board)
    {
        foreach (string id in new[] { "Turn Start", "Char Ultimate", "Attack", "Heal", "Damage", "Target Dead", "Dead", "Hit", "Victory" })
            board.Soundboard.Add(new CB_UnitSoundboard.SoundboardData { Id = id, Audio = Named(new AudioClip(), "_sound_" + id) });
    }

    // The music on the BGM control's own object (as its Reset takes it), looping.
    static void Music(GameObject go, string clip, bool playOnAwake)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = Named(new AudioClip(), clip);
        source.loop = true;
        source.playOnAwake = playOnAwake;
        source.gameObject.AddComponent<CB_BGMControl>().BGMAudioSource = source;
    }

    // The tutorial's field-buff view (the tutorial level names it): the hint animator on its root
    // (a state a hint, from an empty default one; each hint's clip stops for the continue button
    // at 0.5 s and ends the hint at 1 s with its events StopAnimation and EndedAnimation), the
    // wrap with a continue button, a spot for the "next" button and a chapter title, the hints,
    // the bow card's weapon view.
    static void TutorialView()
    {
        var view = EngineHost.NewPrefab("_fbv_Tutorial").AddComponent<CB_FieldBuffView_Tutorial>();
        view.Animator = view.gameObject.AddComponent<Animator>();
        view.Animator.runtimeAnimatorController = EngineHost.NewAnimatorController("_ac_tutorial");
        EngineHost.AddAnimatorState(view.Animator.runtimeAnimatorController, "Empty", null);
        foreach (string hint in new[] { "Tutorial_Control", "Tutorial_ControlCard", "Tutorial_EnemyChannel", "Tutorial_Base" })
            EngineHost.AddAnimatorState(view.Animator.runtimeAnimatorController, hint, EngineHost.NewAnimationClip("_anim_" + hint, 1,
                new AnimationEvent { time = 0.5f, functionName = "StopAnimation" }, new AnimationEvent { time = 1, functionName = "EndedAnimation" }));
        view.Wrap = Child(view.gameObject, "Wrap");
        var next = Child(view.Wrap, "ContinueBtn");
        next.AddComponent<BoxCollider>();
        view.ContBtns = new[] { next.AddComponent<CUI_Button>() };
        view.Next = new[] { Child(view.Wrap, "Next") };
        view.Chapter = new[] { Child(view.Wrap, "Chapter") };
        view.NextBtnTemplate = Child(view.gameObject, "NextBtn");
        view.NextBtnTemplate.SetActive(false);
        view.WeaponViewPrefab = s_WeaponView;
        EngineHost.RegisterAsset(view.name, Wire(view).gameObject);
        LayOut(view.gameObject);
    }

    // The action animations' prefabs (F14). The book spell's sequences: the cast on the caster
    // (its 0.5 s clip; HIT_TARGET at 0.25 s, the damage shown then, END at 0.5 s), the burst at the
    // action point and a spark on each target at HIT_TARGET. The throw with its clip (0.6 s, the
    // flask let go by its "Throw" event at 0.3 s), flask and splash (0.3 s); the projectile flight
    // with the enemy's spit.
    static void ActionAnimationAssets()
    {
        ProjectileAssets();
        CardEffectAssets();
        SequenceAssets();
        ArmorBreakAssets();
        AfterImageAssets();
        var cast = Sequence("_seq_cast", "START", EAA_Position.SELF);
        cast.m_TimeSequence = new[] { new CAA_TimePhaseSequence { Time = 0.25f, TimePhase = "HIT_TARGET" }, new CAA_TimePhaseSequence { Time = 0.5f, TimePhase = "END" } };
        cast.m_DamageTiming = new[] { new CAA_DamageTiming { Time = 0.25f, ShowDamageNumber = true } };
        var clip = cast.gameObject.AddComponent<CB_AnimationSequence_AnimationClip>();
        clip.m_seqence = cast;
        clip.m_animationClip = EngineHost.NewAnimationClip("_clip_cast", 0.5f);
        var burst = Sequence("_seq_burst", "HIT_TARGET", EAA_Position.ACTION_POSITION);
        burst.gameObject.AddComponent<CB_AnimationSequence_Delete>().m_seqence = burst;
        var spark = Sequence("_seq_spark", "HIT_TARGET", EAA_Position.ALL_TARGETS).gameObject.AddComponent<CB_AnimationSequence_Effect>();
        spark.m_seqence = spark.GetComponent<CB_AnimationSequence>();
        spark.effectShowMethod = CB_AnimationSequence_Effect.EffectShowMethod.InstaniateGO;
        spark.m_effectGameObject = EngineHost.NewPrefab("Spark");
        spark.m_LifeTime = 1;

        EngineHost.RegisterAsset("_aa_throw", EngineHost.NewPrefab("_aa_throw").AddComponent<CB_AA_Throw>().gameObject);
        EngineHost.RegisterAsset("_clip_throw", EngineHost.NewAnimationClip("_clip_throw", 0.6f,
            new AnimationEvent { time = 0.3f, functionName = "CallAnimationEvent", stringParameter = "Throw" }));
        EngineHost.RegisterAsset("_weapon_flask", Flask());
        var splash = EngineHost.NewPrefab("_fx_splash").AddComponent<CB_AA_General_Helper>();
        splash.Length = 0.3f;
        EngineHost.RegisterAsset(splash.name, splash.gameObject);
        EngineHost.RegisterAsset("_aa_projectile", EngineHost.NewPrefab("_aa_projectile").AddComponent<CB_AA_Projectile>().gameObject);
        EngineHost.RegisterAsset("_fx_spit", EngineHost.NewPrefab("_fx_spit"));
    }

    static CB_AnimationSequence Sequence(string id, string phase, EAA_Position position)
    {
        var sequence = EngineHost.NewPrefab(id).AddComponent<CB_AnimationSequence>();
        sequence.m_TimePhase = phase;
        sequence.m_Position = position;
        EngineHost.RegisterAsset(id, sequence.gameObject);
        return sequence;
    }

    // The result screen: stage texts, a unit icon and a reward slot (cloned as needed), the quit
    // button, the default victory pose.
    static void BattleResult()
    {
        GlobalManager(CGlobalManager.Page.BattleResult);
        new GameObject("Cache").AddComponent<CPerSceneCache>();
        var result = new GameObject("BattleResult").AddComponent<CBR_Manager>();
        result.DefaultVictoryPose = Prefab<CBR_VictoryPose>("VictoryPose").gameObject;
        result.weaponViewPerfab = s_WeaponView;
        var icon = Child(result.gameObject, "UnitIcon").AddComponent<CBR_UnitIcon>();
        icon.UnitThumbPrefab = s_UnitThumb;
        result.UnitIcons = new List<CBR_UnitIcon> { Wire(icon) };
        var reward = Child(result.gameObject, "RewardItem").AddComponent<CBR_RewardItem>();
        var item = Prefab<CItemView>("ItemView");
        item.gameObject.AddComponent<CUI_SpriteMaskHelper>();
        reward.ItemViewPerfab = item.gameObject;
        result.RewardItems = new List<CBR_RewardItem> { Wire(reward) };
        result.QuitButton = Localized(result.gameObject, "QuitButton", "BattleResult", "Quit").AddComponent<Button>();
        Wire(result);
        WeaponViews(result);
        UICamera();
        LayOut(result.gameObject);
    }

    // The victory scene, loaded additively by the result screen: the camera and graphics, the
    // music, and the spot the pose stands on.
    static void Victory()
    {
        var rig = CameraRig();
        rig.mainCamera.cullingMask = ~(1 << UILayer);
        Graphics(rig.mainCamera, SceneSetting("_ss_Victory_c00", new Color(0.2f, 0.2f, 0.3f), 25, new Color(1, 0.9f, 0.6f), true, false, 1, 1));
        AdditionalRenders(rig.gameObject);
        Music(new GameObject("BGM"), "_bgm_victory", false);
        new GameObject("_VictoryPose");
    }

    // The simple AI's graph from its actions: on its turn it picks a target and uses its card on
    // it; out of reach it walks towards it and tries once more; then it ends the turn.
    static FsmTemplate AiSimple()
    {
        var ai = Named(ScriptableObject.CreateInstance<FsmTemplate>(), "_ai_simple");
        var target = new FsmObject { Name = "Target" };
        ai.Variables.Add(new FsmObject { Name = "UnitView" });
        ai.Variables.Add(new FsmObject { Name = "Target" });
        FsmEvent succeed = new FsmEvent("SUCCEED"), notFound = new FsmEvent("NOT_FOUND"), stop = new FsmEvent("STOP");
        ai.StartState = "Idle";
        ai.States.Add(State("Idle", "ON_ACTION", "GetTarget"));
        ai.States.Add(State("GetTarget", "SUCCEED", "Attack", "STOP", "End",
            new CB_UnitView_AI_Simple.GetTarget { ReturnTarget = target, OnSucceed = succeed, OnNoTarget = stop }));
        ai.States.Add(State("Attack", "SUCCEED", "End", "STOP", "End", "NOT_FOUND", "Trace",
            new CB_UnitView_AI_Simple.DoAction { ActionId = new FsmString { Value = "_Card_en001v1" }, Target = target, OnSucced = succeed, OnNoSpLeft = stop, OnLocationNotFound = notFound }));
        ai.States.Add(State("Trace", "SUCCEED", "Attack", "STOP", "End",
            new CB_UnitView_AI_Simple.TraceTarget { Target = target, OnSucceed = succeed, OnPathNotFound = stop, OnNoMoveCount = stop, OnNoSpLeft = stop }));
        ai.States.Add(State("End", "FINISHED", "Idle", new CB_UnitView_AI_Simple.ActionEnd()));
        return ai;
    }

    // A state: transitions as event, state pairs, then its actions.
    static FsmState State(string name, params object[] parts)
    {
        var state = new FsmState { Name = name };
        var actions = new List<FsmStateAction>();
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i] is string)
                state.Transitions[(string)parts[i]] = (string)parts[++i];
            else
                actions.Add((FsmStateAction)parts[i]);
        }
        state.Actions = actions.ToArray();
        return state;
    }

    // The units' animator controller: Idle (the default) and ActionIdle, which the ActionIdle bool
    // switches between; Move, Action, Damage and Idle on their triggers from any state; Action and
    // Damage back to Idle when their clips end, Move (the walk) once its TargetDistance is under
    // 0.1; Dead, played by name, stays. Action (its clips the ones SetAction overrides), Damage
    // and Dead tell the helper when they end.
    static RuntimeAnimatorController UnitController()
    {
        var controller = EngineHost.NewAnimatorController("_ac_unit");
        var end = ScriptableObject.CreateInstance<CB_AnimationHelper_StateEndHelper>();
        EngineHost.AddAnimatorState(controller, "Idle", EngineHost.NewAnimationClip("_anim_idle", 1));
        EngineHost.AddAnimatorState(controller, "ActionIdle", EngineHost.NewAnimationClip(CB_AnimationHelper.ACTION_IDLE_BASE_CLIP, 1));
        EngineHost.AddAnimatorState(controller, "Move", WalkClip());
        EngineHost.AddAnimatorState(controller, "Action", EngineHost.NewAnimationClip(CB_AnimationHelper.ACTION_BASE_CLIP, 1), end);
        EngineHost.AddAnimatorState(controller, "Damage", EngineHost.NewAnimationClip("_anim_damage", 0.5f), end);
        EngineHost.AddAnimatorState(controller, "Dead", EngineHost.NewAnimationClip("_anim_dead", 1), end);
        foreach (string trigger in new[] { "Move", "Action", "Damage", "Idle" })
            EngineHost.AddAnimatorTransition(controller, null, trigger, trigger);
        EngineHost.AddAnimatorTransition(controller, "Idle", "ActionIdle", "ActionIdle");
        EngineHost.AddAnimatorTransition(controller, "ActionIdle", "Idle", "!ActionIdle");
        EngineHost.AddAnimatorTransition(controller, "Action", "Idle", null);
        EngineHost.AddAnimatorTransition(controller, "Damage", "Idle", null);
        EngineHost.AddAnimatorTransition(controller, "Move", "Idle", "TargetDistance<0.1");
        return controller;
    }

    // A unit's name sprite (or another kind of sprite in the player's language; blank), one entry
    // per shipped language.
    static void NameSprites(CLocalizationSprite sprite, string unit, string kind = "_name_")
    {
        foreach (string language in new[] { CLocalizationSprite.EN, CLocalizationSprite.ZHTW, CLocalizationSprite.JP })
            sprite.Sprites.Add(new CLocalizationSprite.SpriteData { Language = language, Sprite = Named(new Sprite(), kind + unit + "_" + language) });
    }

    // A unit model: the view references, the animation helper and its animator, the bone
    // hierarchy the hierarchy helper looks parts up in, a renderer, the shadow and spring bones.
    static GameObject UnitPrefab(string id)
    {
        var prefab = EngineHost.NewPrefab(id);
        prefab.AddComponent<Animator>().runtimeAnimatorController = s_UnitController;
        prefab.AddComponent<CB_AnimationHelper>().animator = prefab.GetComponent<Animator>();
        prefab.AddComponent<C4_CharGraphicsController>();
        prefab.AddComponent<CB_HierarchyHelper>();
        // The rig's root and hands, 1 above the unit's root.
        var root = Child(Child(Child(Child(prefab, "Group"), "Main"), "DeformationSystem"), "Root_M");
        Child(root, "Wrist_L").transform.localPosition = Vector3.up;
        Child(root, "Wrist_R").transform.localPosition = Vector3.up;
        var mesh = Child(prefab, "Mesh");
        var renderer = mesh.AddComponent<SkinnedMeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        // A blank mesh, which effects emit from (the armour break's shards).
        renderer.sharedMesh = new Mesh();
        mesh.AddComponent<C4Experiment_RendererLOD>();
        UnitGraphics(prefab, root);
        Child(prefab, "Sequences").AddComponent<C4_CharAnimationSequenceManager>();
        prefab.AddComponent<CB_UnitViewRef>();
        UnitParts(prefab, root, mesh);
        return prefab;
    }

    static void Battle()
    {
        Battle("_Stage_c00s01n");
    }

    // The tutorial stage's scene: the first stage's field (the battle UI shows the stage's pager).
    static void Tutorial()
    {
        Battle("_Stage_c00s00t");
    }

    // The battle scene of a level: the global manager holding the player team (as the editor
    // plays it), the cameras, the field with its formation and wave areas.
    static void Battle(string levelId)
    {
        var global = GlobalManager(CGlobalManager.Page.Battle);
        var battle = (CGlobalManager.CBattleScene)Serialized(global, "battle");
        battle.BattleParam.levelId = levelId;
        battle.BattleParam.teamData[0].teamData = new CB_TeamData { m_teamName = EB_Team.Player1 };
        foreach (string id in new[] { "c0001", "c0002" })
            battle.BattleParam.teamData[0].teamData.m_unit.Add(new CB_TeamUnitData { m_unitId = "_Unit_" + id, m_level = 5 });

        var rig = CameraRig();
        // x, y the centre, as the view control and the gizmo read it: the field's centre, 10 each way.
        rig.gameObject.AddComponent<CB_CameraBound>().CameraBound = new Rect(0, 0, 20, 20);
        // The field's setting carries a warm surface LUT (G18).
        var setting = SceneSetting("_ss_c00", new Color(0.55f, 0.6f, 0.65f), 20, Color.white, false, false, 1, 1);
        setting.surfaceLutTexture = WarmLut();
        Graphics(rig.mainCamera, setting);
        AdditionalRenders(rig.gameObject);
        // The field's 3D UI (HUD, cursor) on the 3DUI layer, which the developer panel can hide.
        var mask = rig.mainCamera.gameObject.AddComponent<C4CameraCullingMaskManager>();
        mask.mainCamera = rig.mainCamera;
        mask.mainCameraNormal = ~(1 << UILayer);
        mask.mainCameraExclude3DUI = ~(1 << UILayer | 1 << LayerMask.NameToLayer("3DUI"));
        var blur = new GameObject("PauseBlur");
        blur.AddComponent<Camera>().enabled = false;
        blur.AddComponent<C4CameraPauseBlurRenderer>();
        UICamera();

        var field = new GameObject("Field").AddComponent<CBS_Manager>();
        field.m_fieldMarker = field.gameObject.AddComponent<CBS_FieldMarker>();
        var data = field.m_fieldMarker.fieldData = ScriptableObject.CreateInstance<CBS_FieldData>();
        data.m_area_OBB.Add(new CBS_FieldAreaData_OBB { Id = "Field", AreaUsage = CBS_FieldAreaData.EAreaUsage.FIELD, Size = new CGridVector(24, 24) });
        data.m_area_OBB.Add(new CBS_FieldAreaData_OBB { Id = "W1", AreaUsage = CBS_FieldAreaData.EAreaUsage.GAME, Position = new CGridVector(6, 0), Size = new CGridVector(6, 8) });
        data.m_area_OBB.Add(new CBS_FieldAreaData_OBB { Id = "W2", AreaUsage = CBS_FieldAreaData.EAreaUsage.GAME, Position = new CGridVector(8, 0), Size = new CGridVector(4, 6) });
        data.m_area_OBB.Add(new CBS_FieldAreaData_OBB { Id = "W3", AreaUsage = CBS_FieldAreaData.EAreaUsage.GAME, Position = new CGridVector(-1, 0), Size = new CGridVector(2, 6) });
        var formation = new CB_FormationSet { name = "1" };
        for (int i = 0; i < 2; i++)
        {
            var marker = Child(field.gameObject, "Marker" + i).AddComponent<CBS_Marker>();
            marker.m_team = EB_Team.Player1;
            marker.m_markerType = EBS_MarkerType.UNIT;
            marker.m_position = new CGridVector(-6, i * 4 - 2);
            marker.m_sceneUnitData = new CBS_SceneUnitData { m_unitIndex = i, m_behaviourType = CB_UnitView.BehaviourType.MANUAL, m_behaviourParam = new CSON() };
            formation.m_unitMarkers.Add(marker);
        }
        field.formation.Add(formation);
        // The field's light sources: two torches and a flickering campfire (G10).
        PointLight(field.gameObject, "Torch0", new Vector3(-3, 1.5f, -2), new Color(1, 0.8f, 0.5f), 2, 2);
        PointLight(field.gameObject, "Torch1", new Vector3(2, 1.5f, 3), new Color(1, 0.8f, 0.5f), 2, 2);
        Flicker(PointLight(field.gameObject, "Campfire", new Vector3(0, 0.5f, 0), new Color(1, 0.5f, 0.2f), 1, 3));
    }

    // The battle system (CB_Manager) that the global manager instantiates, holding the battle UI
    // singletons with their serialized parts, where the menu's LanguageChanged reaches them.
    static GameObject BattleSystem()
    {
        var system = Prefab<CB_Manager>("_BattleSystem").gameObject;
        Preloader(system);
        var ui = Child(system, "BattleUI");
        var manager = Child(ui, "Manager").AddComponent<CBUI_Manager>();
        manager.m_SceneControlArea = manager.m_ViewControlArea = new Rect(-10000, -10000, 20000, 20000);
        // The turn notice in a bar of its own, which the win slides away.
        manager.reference.TurnNotice = Wire(Part<CBUI_TurnNotice>(Child(ui, "TopBar"), "TurnNotice"));
        var deck = manager.reference.DeckCount = Child(manager.gameObject, "DeckCount").AddComponent<CBUI_DeckCount>();
        foreach (string c in s_Classes)
        {
            var count = Wire(Child(deck.gameObject, c).AddComponent<CBUI_DeckCount_Class>());
            count.Class = c;
            deck.ClassCount.Add(count);
        }
        var thumb = manager.reference.BigThumb = Child(ui, "BigThumb").AddComponent<CBUI_BigThumbInfo>();
        thumb.ClassShieldPerfab = s_ClassShield;
        thumb.UnitThumbPerfab = s_UnitThumb;
        Wire(thumb);
        Serialize(thumb.SkillCard, "weaponViewPrefab", s_WeaponView);
        // The tutorial stage's pager (three pages, a dot per page, the arrows and the exit), off.
        var pager = Child(ui, "Tutorial").AddComponent<CBUI_Tutorial>();
        pager.gameObject.SetActive(false);
        pager.stageId = "_Stage_c00s00t";
        pager.Pages = new[] { Localized(pager.gameObject, "Page0", "TutorialPager", "Page0"), Localized(pager.gameObject, "Page1", "TutorialPager", "Page1"),
            Localized(pager.gameObject, "Page2", "TutorialPager", "Page2") };
        pager.PagesDot = new List<Image> { Child(Child(pager.gameObject, "Dots"), "Dot").AddComponent<Image>() };
        pager.DotOn = Named(new Sprite(), "DotOn");
        pager.DotOff = Named(new Sprite(), "DotOff");
        pager.Left = Label(pager.gameObject, "Left", "<").AddComponent<Button>();
        pager.Right = Label(pager.gameObject, "Right", ">").AddComponent<Button>();
        pager.Exit = Localized(pager.gameObject, "Exit", "TutorialPager", "Exit").AddComponent<Button>();
        manager.tutorial = new[] { pager };
        Wire(manager);
        manager.reference.FullWeaponInfo.WeaponDiscriptionPrefab = s_WeaponDiscription;
        // The wave notice's logo in the player's language.
        var logo = manager.reference.Wave.logo.gameObject.AddComponent<CLocalization_SpriteRenderer>();
        logo.spriteRenderer = manager.reference.Wave.logo;
        logo.sprite = ScriptableObject.CreateInstance<CLocalizationSprite>();
        NameSprites(logo.sprite, "wave", "_logo_");
        // The unit panel's 3D view draws the unit's own layer (as the lobby's).
        var view = manager.reference.FullUnitInfo.Unit3DController;
        view.targetLayer = 1 << 8;
        view.renderCamera.cullingMask = view.targetLayer;
        manager.reference.VictoryStamp.enabled = false;
        manager.reference.VictoryStamp.gameObject.SetActive(false);
        // After the win a tap anywhere goes on.
        manager.reference.Victory.gameObject.AddComponent<BoxCollider>().size = new Vector3(1920, 1080, 1);
        manager.reference.Victory.transform.localPosition = new Vector3(0, 0, 10);
        VictoryEffect(manager.reference.Victory.gameObject);
        manager.reference.Victory.gameObject.SetActive(false);

        var selection = Child(ui, "ActionSelection").AddComponent<CBUI_ActionSelection>();
        var bar = selection.m_cardBar = Child(ui, "CardBar").AddComponent<CBUI_CardBar>();
        // The hand along the bottom of the screen, centred 720 right of the bar (cards 180 apart);
        // a card taken above RegionY or past the sides is played.
        bar.transform.localPosition = new Vector3(-720, -420, 0);
        bar.CardCountPos = new Transform[10];
        for (int i = 0; i < bar.CardCountPos.Length; i++)
            bar.CardCountPos[i] = Child(bar.gameObject, "CardCount" + i).transform;
        bar.CardSet = Child(bar.gameObject, "CardSet").transform;
        var card = Child(bar.CardSet.gameObject, "Card").AddComponent<CBUI_Card>();
        Serialize(card, "weaponViewPrefab", s_WeaponView);
        card.gameObject.AddComponent<BoxCollider>().size = new Vector3(160, 220, 1);
        card.transform.localPosition = new Vector3(720, 0, 0);
        bar.m_cards.Add(Wire(card));
        Wire(bar);
        bar.CardRegion.RegionY.localPosition = new Vector3(0, 140, 0);
        bar.CardRegion.RegionX1.localPosition = new Vector3(-240, 0, 0);
        bar.CardRegion.RegionX2.localPosition = new Vector3(1680, 0, 0);
        selection.m_waitBtn = Child(ui, "WaitBtn").AddComponent<CBUI_WaitBtn>();
        selection.m_waitBtn.CostView = s_CostView;
        selection.bigThumbInfo = thumb;
        selection.reference.MoveConfirm = Child(ui, "MoveConfirm").AddComponent<CBUI_ActionSelection_MoveConfrim>();
        selection.reference.MoveConfirm.CostViewPrefab = s_CostView;
        // The confirm panel takes a press anywhere on the screen, behind its button.
        selection.reference.MoveConfirm.gameObject.AddComponent<BoxCollider>().size = new Vector3(1920, 1080, 1);
        selection.reference.MoveConfirm.transform.localPosition = new Vector3(0, 0, 10);
        Wire(selection.m_waitBtn);
        Wire(selection.reference.MoveConfirm).gameObject.SetActive(false);
        Wire(selection);

        var move = Child(ui, "MoveBtn").AddComponent<CBUI_MoveBtn>();
        move.CostViewPrefab = s_CostView;
        move.gameObject.AddComponent<BoxCollider>().size = new Vector3(160, 160, 1);
        move.transform.localPosition = new Vector3(-860, -440, 0);
        var bin = Child(ui, "RubbishBin").AddComponent<CBUI_RubbishBin>();
        bin.CostViewPrefab = s_CostView;
        bin.gameObject.AddComponent<BoxCollider>().size = new Vector3(160, 160, 1);
        bin.transform.localPosition = new Vector3(860, -440, 0);
        // The turn queue along the top left, 140 apart.
        var queue = Child(ui, "UnitQueue").AddComponent<CBUI_UnitQueue>();
        queue.transform.localPosition = new Vector3(-880, 380, 0);
        var element = Prefab<CBUI_UnitQueueElement>("UnitQueueElement").gameObject;
        OnUILayer(element);
        Serialize(queue, "UnitQueueElementTemplate", element);
        Wire(move);
        Wire(bin);
        Wire(queue);
        Wire(Child(ui, "CostMeter").AddComponent<CBUI_CostMeter>());
        // The menu hides itself at Start; its toggle stays outside it.
        var menu = Child(ui, "Menu").AddComponent<CBUI_Menu>();
        menu.MenuToogleBtn = Child(ui, "MenuToggle").AddComponent<CUI_Button>();
        menu.MenuToogleBtn.gameObject.AddComponent<BoxCollider>();
        Wire(menu);
        Localized(menu.GiveupBtn.gameObject, "Label", "BattleMenu", "Giveup");
        Localized(menu.QuitBtn.gameObject, "Label", "BattleMenu", "Close");
        Wire(Child(ui, "ErrorMessage").AddComponent<CBUI_ErrorMessage>());
        Wire(Child(ui, "ViewControl").AddComponent<CBUI_ViewControl>());
        Wire(Child(ui, "EnemyMovingPanel").AddComponent<CBUI_EnemyMovingPanel>());
        // Nothing in the code starts the battle's music: it plays on awake.
        Music(Child(ui, "BGM"), "_bgm_battle", true);
        Wire(Child(ui, "DialogManager").AddComponent<CB_DialogManager>());
        Wire(Child(ui, "PlayData").AddComponent<C4CollectPlayDataFromUser>());
        Child(ui, "Cache").AddComponent<CPerSceneCache>();
        PauseMenu(ui);
        ButtonSounds(ui);
        LayOut(ui);
        return system;
    }

    // A prefab holding T, its serialized parts filled.
    static T Prefab<T>(string name) where T : Component
    {
        return Wire(EngineHost.NewPrefab(name).AddComponent<T>());
    }

    static T Named<T>(T asset, string name) where T : UnityEngine.Object
    {
        asset.name = name;
        return asset;
    }

    static readonly Type[] s_Instanced = { typeof(CB_CostView), typeof(CBUI_Card), typeof(CClassShield), typeof(CItemView), typeof(CUnitThumbView) };
    static readonly MethodInfo s_AddComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

    // Fills each unset serialized reference of c (and of the serializable classes it holds) as a
    // scene stand-in has it, blank: a child named after the field holding the component (its own
    // references filled in turn), a child object, or a blank asset; an empty list gets eight.
    static T Wire<T>(T c, int depth = 0) where T : Component
    {
        WireFields(c, c.gameObject, depth);
        return c;
    }

    static void WireFields(object target, GameObject go, int depth)
    {
        for (Type t = target.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // "_x" fields of the prefab types are caches the code instantiates itself.
                if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || (f.Name.StartsWith("_") && Array.IndexOf(s_Instanced, f.FieldType) >= 0)
                    || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
                    continue;
                object value = f.GetValue(target);
                Type type = f.FieldType;
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (element != null && typeof(UnityEngine.Object).IsAssignableFrom(element) && !element.IsAbstract && (value == null || ((System.Collections.IList)value).Count == 0) && depth < 3)
                {
                    // Eight blank elements: as many as the longest enum a list is indexed by.
                    var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    for (int i = 0; i < 8; i++)
                        list.Add(Blank(go, f.Name + i, element, depth));
                    if (type.IsArray)
                    {
                        var array = Array.CreateInstance(element, 8);
                        list.CopyTo(array, 0);
                        list = array;
                    }
                    f.SetValue(target, list);
                }
                else if (value != null && !(value is UnityEngine.Object) && type.IsClass && type.GetCustomAttribute<SerializableAttribute>() != null)
                    WireFields(value, go, depth);
                else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && (UnityEngine.Object)value == null && depth < 3)
                {
                    object blank = Blank(go, f.Name, type, depth);
                    if (blank != null)
                        f.SetValue(target, blank);
                }
            }
        }
    }

    static object Blank(GameObject parent, string name, Type type, int depth)
    {
        if (type == typeof(GameObject))
            return Child(parent, name);
        if (type == typeof(Transform))
            return Child(parent, name).transform;
        if (type == typeof(Material))
            return new Material((Shader)null);
        if (type == typeof(Sprite))
            return new Sprite();
        if (type == typeof(TMPro.TMP_Text))
            type = typeof(TMPro.TextMeshPro);
        if (type.IsAbstract)
            return null;
        if (typeof(ScriptableObject).IsAssignableFrom(type))
            return typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(type).Invoke(null, null);
        if (!typeof(Component).IsAssignableFrom(type))
            return null;
        var go = Child(parent, name);
        if (typeof(CGeo2D).IsAssignableFrom(type) || type == typeof(MeshRenderer))
        {
            go.AddComponent<MeshFilter>();
            if (type != typeof(MeshRenderer))
                go.AddComponent<MeshRenderer>();
        }
        if (type == typeof(CUI_Button))
            go.AddComponent<BoxCollider>();
        var c = (Component)s_AddComponent.MakeGenericMethod(type).Invoke(go, null);
        return Wire(c, depth + 1);
    }
}
