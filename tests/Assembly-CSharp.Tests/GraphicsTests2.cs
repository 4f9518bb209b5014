using System;
using System.IO;
using System.Linq;
using CALDAREX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// G11-G21: graphics components as scenes hold them, run through the engine's frames.
public class GraphicsTests2
{
    // Loads a scene made by build (Awake/OnEnable after it, as Unity wires serialized fields
    // first) and runs its first frame.
    static void Play(Action build)
    {
        EngineHost.Reset(Path.Combine(Path.GetTempPath(), "graphics-tests2"));
        EngineHost.RegisterScene("Graphics", build);
        SceneManager.LoadScene("Graphics");
        EngineHost.Step();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static object Private(object target, string field)
    {
        return target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
    }

    // The first stage's battle after its start, and the player's first unit's model.
    static GameObject FieldUnit()
    {
        TestGame.Play("Battle_c00");
        Game.Frames(300);
        return CB_Manager.Instance.TrueWorldData.m_allUnits.Values.First(u => u.m_team == EB_Team.Player1).unitView.reference.gameObject;
    }

    // G11: the shading managers' globals each frame, as the first stage's field holds them:
    // shader LODs by option, the unit's circular shadow on the floor under it, fog (the field's
    // end pushed by the zoom), the camera's clear colour from the fog, the edge thickness, the
    // tint keyword.
    [Fact]
    public void ShadingGlobalsFollowTheManagersEachFrame()
    {
        GameObject unit = FieldUnit();
        var shadow = unit.transform.Find("Shadow").GetComponent<MeshRenderer>();

        // Normal shading with outline; circular plane shadow with outline.
        Assert.Equal(500, Shader.Find("IxriTro/_WeaponStoreCore/Enviroment/Standard").maximumLOD);
        Assert.Equal(300, Shader.Find("IxriTro/_WeaponStoreCore/Character/Standard(+Outline+Shadow)").maximumLOD);
        Assert.True(shadow.enabled);
        Vector3 under = unit.transform.position;
        under.y = 0;
        Assert.Equal(under, shadow.transform.position);
        // Zoom 0.3 pushes the field's fog end from 20 by 0.3 of 20: 1 / (7 - 26).
        Assert.Equal(0.3f, CB_Camera.Instance.m_cameraZoomLevel, 5);
        Assert.Equal(-1 / 19f, Shader.GetGlobalFloat("_GlobalFogParamFinalMul"), 5);
        Assert.Equal(new Color(0.55f, 0.6f, 0.65f), CB_Camera.Instance.mainCamera.backgroundColor);
        Assert.Equal(1f, Shader.GetGlobalFloat("_GlobalEdgeThicknessDPIMultiplier"));
        Assert.False(Shader.IsKeywordEnabled("globalTintColor_ON"));

        var envi = CSingleton<C4_EnviromentGraphicsManager>.Instance;
        var chars = CSingleton<C4_CharGraphicsManager>.Instance;
        envi.globalEffectEnviTintColor = Color.red;
        envi._ShaderOption = C4_EnviromentGraphicsManager.ShaderOption.ForcedOnlyLightmap;
        chars.CurrentShadowType = C4_CharGraphicsManager.ShadowType.VertexPlanarStencil;
        EngineHost.Step();
        Assert.True(Shader.IsKeywordEnabled("globalTintColor_ON"));
        Assert.Equal(Color.red, Shader.GetGlobalColor("_GlobalEnviTintColor"));
        Assert.Equal(100, Shader.Find("IxriTro/_WeaponStoreCore/Enviroment/Standard(+Outline)").maximumLOD);
        Assert.Equal(500, Shader.Find("Hidden/IxriTro/ScriptingUse/CharacterStandard(+Outline+Shadow)+SelectionEdge").maximumLOD);
        Assert.False(shadow.enabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G11: the unit's spring bones follow the developer toggle; the field's surface LUT, set by
    // its per-scene setting (environment in full, characters at half), is applied, and released
    // when its percentage drops to 0.
    [Fact]
    public void SpringBonesAndSurfaceLutTakeTheValuesSet()
    {
        var spring = FieldUnit().GetComponent<IxriTro.SpringManager>();
        var chars = CSingleton<C4_CharGraphicsManager>.Instance;
        chars.EnableSpringBones = false;
        Assert.False(spring.enabled);
        chars.EnableSpringBones = true;
        Assert.True(spring.enabled);

        Assert.True(Shader.IsKeywordEnabled("globalEnviSurface3DLutColorCorrect_ON"));
        Assert.True(Shader.IsKeywordEnabled("globalCharSurface3DLutColorCorrect_ON"));
        Assert.Equal(16, Shader.GetGlobalTexture("_GlobalCharSurface3DLutTex").width);
        Assert.Equal(15f / 16, Shader.GetGlobalFloat("_GlobalEnviSurface3DLutTex_Scale"));
        Assert.Equal(1f / 32, Shader.GetGlobalFloat("_GlobalCharSurface3DLutTex_Offset"));

        CSingleton<C4_EnviromentGraphicsManager>.Instance.EnviShaderBaseColorLutUsePercentage = 0f;
        Assert.False(Shader.IsKeywordEnabled("globalEnviSurface3DLutColorCorrect_ON"));
        Assert.True(Shader.IsKeywordEnabled("globalCharSurface3DLutColorCorrect_ON"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // G12: a unit as its prefab holds it, near a point light. Selecting it adds the outline draw
    // once, deselecting removes it; the glow and the tint reach the unit's own materials.
    [Fact]
    public void UnitOutlineIsAddedOnceAndGlowAndTintReachItsMaterials()
    {
        CB_UnitViewRef unit = null;
        Renderer body = null;
        Play(() =>
        {
            var graphics = new GameObject("Graphics");
            Scenes.AdditionalRenders(graphics);
            Child(graphics, "VertexPointLightManager").AddComponent<C4VertexPointLightManager>();
            var light = new GameObject("Light").AddComponent<C4VertexPointLight>();
            light.fullIntensityRadius = 1;
            light.transform.position = new Vector3(1.5f, 0, 0);
            unit = new GameObject("Unit").AddComponent<CB_UnitViewRef>();
            unit.gameObject.AddComponent<C4_CharGraphicsController>();
            body = Child(unit.gameObject, "Body").AddComponent<SkinnedMeshRenderer>();
            body.materials = new[] { new Material(Shader.Find("Char")), new Material(Shader.Find("Char")) };
        });
        var draws = (System.Collections.IList)typeof(C4CommandBufferAdditionalRender)
            .GetField("singlePersistenceAdditionalRenderList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(CSingleton<C4CommandBufferAdditionalRender>.Instance);

        unit.Select(true);
        unit.SetMaxSelectHighlightWidth(2, false);
        EngineHost.Step(2);
        var outline = (C4CommandBufferAdditionalRender.AdditionalRender)Assert.Single(draws);
        Assert.Same(body, outline.renderer);
        Assert.Equal(6f, outline.material.GetFloat("_HighLightEdgeThickness"));
        unit.Select(false);
        EngineHost.Step(2);
        Assert.Empty(draws);

        // 1.5 from the light: half way down its fall-off, times the half it gives characters.
        Material[] materials = body.materials;
        Assert.True(materials[1].IsKeywordEnabled("colorMulAdd_ON"));
        Assert.Equal(0.25f, materials[1].GetColor("_ColorAdd").r, 5);
        Assert.Equal(Color.white, materials[1].GetColor("_ColorMul"));
        unit.SetMulAddColor(new Color(0.5f, 0.5f, 0.5f));
        EngineHost.Step();
        Assert.Equal(0.5f, materials[0].GetColor("_ColorMul").g, 5);
        Assert.Equal(0.75f, materials[0].GetColor("_ColorAdd").g, 5);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G12: a weapon's switch effect is emitted from the weapon's mesh, one at a time, and goes
    // with the weapon.
    [Fact]
    public void WeaponSwitchEffectIsReplacedAndLeavesWithTheWeapon()
    {
        C4_WeaponGraphicsController weapon = null;
        MeshRenderer mesh = null;
        Play(() =>
        {
            weapon = new GameObject("Weapon").AddComponent<C4_WeaponGraphicsController>();
            mesh = Child(weapon.gameObject, "Mesh").AddComponent<MeshRenderer>();
            weapon.spawnWeaponParticle = EngineHost.NewPrefab("SwitchEffect");
            weapon.spawnWeaponParticle.AddComponent<ParticleSystem>();
        });
        weapon.PlaySwitchWeaponVfxOnce();
        weapon.PlaySwitchWeaponVfxOnce();
        EngineHost.Step();
        ParticleSystem effect = Assert.Single(UnityEngine.Object.FindObjectsOfType<ParticleSystem>());
        Assert.Same(weapon.transform, effect.transform.parent);
        Assert.Equal(ParticleSystemShapeType.MeshRenderer, effect.shape.shapeType);
        Assert.Same(mesh, effect.shape.meshRenderer);
        weapon.gameObject.SetActive(false);
        EngineHost.Step();
        Assert.True(effect == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G13: a pause in the lobby (its store camera and pause blur camera): the main camera's
    // post-process hands one frame to the pause blur camera (a cache sized from the memory
    // budget), which blurs it one pass a frame toward the tint; the restore fades it out and wakes
    // the main camera; a pause asked for during the fade starts when the fade ends.
    [Fact]
    public void PauseBlurTakesTheFrameBlursAndFadesOut()
    {
        TestGame.Play("Lobby");
        Camera main = CB_Camera.Instance.mainCamera;
        var blur = GameObject.Find("/PauseBlur").GetComponent<C4CameraPauseBlurRenderer>();
        int blurred = 0, restored = 0;
        C4CameraPauseBlurManager.StartPauseCameraAndBlur(4, 0.25f, Color.gray).AddListener(() => blurred++);
        EngineHost.Step();
        Assert.False(main.enabled);
        Assert.True(blur.GetComponent<Camera>().enabled);
        Assert.Equal(C4CameraPauseBlurRenderer.State.BlurringBlit, blur.ProcessState);
        // 0.25 MB of 4-byte pixels at the screen's aspect (1553x874): 187 lines of 332.
        RenderTexture cache = Assert.Single(EngineHost.TemporaryRenderTextures);
        Assert.Equal(new Vector2(332, 187), new Vector2(cache.width, cache.height));

        EngineHost.Step(2);
        var material = (Material)Private(blur, "_blurMat");
        Assert.Equal(Color.Lerp(Color.white, Color.gray, 0.5f), material.color);
        EngineHost.Step(3);
        Assert.Equal(1, blurred);
        Assert.Equal(C4CameraPauseBlurRenderer.State.BlurFinBlit, blur.ProcessState);
        Assert.Equal(Color.gray, material.color);

        C4CameraPauseBlurManager.FadeoutBlurAndRestoreToNormal(0.5f).AddListener(() => restored++);
        Assert.True(main.enabled);
        EngineHost.Step(15);
        Assert.Equal(0.5f, material.color.a, 1);
        C4CameraPauseBlurManager.StartPauseCameraAndBlur(4, 0.25f);
        EngineHost.Step(17);
        Assert.Equal(1, restored);
        Assert.Equal(C4CameraPauseBlurRenderer.State.BlurringBlit, blur.ProcessState);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G13 (the cache variant on a camera of its own): the first frame renders into a cache sized
    // from the memory budget, earlier cameras are switched off, three passes ping-pong between two
    // textures, a restore asked for mid-blur waits for the last pass, then the fade puts all back.
    [Fact]
    public void CacheBlurPassesQueuedRestoreAndFade()
    {
        C4CameraPauseCacheBlur blur = null;
        Camera background = null;
        Play(() =>
        {
            background = new GameObject("Background").AddComponent<Camera>();
            background.depth = -1;
            blur = new GameObject("Main Camera").AddComponent<C4CameraPauseCacheBlur>();
            blur.gameObject.AddComponent<Camera>().cullingMask = -1;
            blur.totalBlurFrameNum = 3;
        });
        int finished = 0, restored = 0;
        blur.OnBlurringFullyFinalized.AddListener(() => finished++);
        blur.OnRestoreFullyFinished.AddListener(() => restored++);
        var camera = blur.GetComponent<Camera>();

        blur.SetBlurCacheEnable(true);
        EngineHost.Step();
        Assert.False(background.enabled);
        Assert.Equal(0, camera.cullingMask);
        // 0.5 MB of 4-byte pixels at 16:9: height sqrt(125000 / (16/9)) = 265.
        RenderTexture cache = Assert.Single(EngineHost.TemporaryRenderTextures);
        Assert.Equal(265, cache.height);
        Assert.Equal(471, cache.width);

        blur.SetBlurCacheEnable(false);
        EngineHost.Step(2);
        Assert.Equal(C4CameraPauseCacheBlur.State.BlurringBlit, blur.ProcessState);
        EngineHost.Step();
        Assert.Equal(1, finished);
        Assert.Equal(C4CameraPauseCacheBlur.State.FadingOut, blur.ProcessState);
        Assert.True(background.enabled);
        Assert.Equal(-1, camera.cullingMask);

        // Half way through the one-second fade: half way from the tint (0.88) to white, half alpha.
        EngineHost.Step(30);
        Color fade = ((Material)Private(blur, "_blurMat")).color;
        Assert.Equal(0.94f, fade.r, 3);
        Assert.Equal(0.5f, fade.a, 3);
        EngineHost.Step(31);
        Assert.Equal(1, restored);
        Assert.Equal(C4CameraPauseCacheBlur.State.Disable, blur.ProcessState);
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The first battle after its start, with the projectile assets: the caster (the player's
    // first unit) gets the right hand its rig has (1 above its root).
    static CB_UnitObject ProjectileBattle(out Transform hand)
    {
        TestGame.Play("Battle_c00");
        Game.Frames(60);
        Scenes.ProjectileAssets();
        CB_UnitObject caster = CB_Manager.Instance.TrueWorldData.m_allUnits.Values.First(u => u.m_team == EB_Team.Player1);
        GameObject rig = caster.unitView.reference.gameObject;
        foreach (string bone in new[] { "Group", "Main", "DeformationSystem", "Root_M", "Wrist_R" })
            rig = Child(rig, bone);
        hand = rig.transform;
        hand.localPosition = new Vector3(0, 1, 0);
        return caster;
    }

    // The caster's card aimed at the target, its param naming the projectile animation.
    static CB_ActionNode ProjectileAction(string card, CB_UnitObject caster, CB_UnitObject target)
    {
        var yaml = new YamlDotNet.RepresentationModel.YamlStream();
        yaml.Load(new StringReader("{AssetId: !a _aa_simple, Sequence: [!a _seq_projectile]}"));
        CB_ActionNode node = CB_ActionNode.Build(card, caster);
        node.actionContainer.m_actionData.m_param.SetObject("Animation", CSON.LoadCSONByYaml(yaml.Documents[0].RootNode));
        node.m_actionPosition = target.m_position;
        return node;
    }

    static CB_UnitObject[] Enemies()
    {
        return CB_Manager.Instance.TrueWorldData.m_allUnits.Values.Where(u => u.m_team == EB_Team.Enemy).ToArray();
    }

    // Plays the action's animation as the action does (its AssetId's DoAnimation).
    static CB_ActionAnimation Animate(CB_ActionNode node, CB_UnitObject caster, params CB_UnitObject[] targets)
    {
        var animation = UnityEngine.Object.Instantiate(CAssetLoader.GetAsset<GameObject>("_aa_simple")).GetComponent<CB_ActionAnimation>();
        CB_TurnData turn = CB_Manager.Instance.m_currentTurnData;
        CB_Coroutine.StartNewCoroutine(animation.DoAnimation(caster.m_id, targets.Select(t => t.m_id).ToList(),
            new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CB_DamageInfo>>(), node, turn, turn));
        return animation;
    }

    // G16: the Wand card (single target) with the projectile: it leaves the caster's hand, flies
    // to the target's point at the hand's height in distance / speed, and at the hit the action's
    // animation ends; the projectile goes its wait (here 1 s) later.
    [Fact]
    public void ProjectileFliesFromTheHandToTheTargetAndEndsTheAction()
    {
        Transform hand;
        CB_UnitObject caster = ProjectileBattle(out hand);
        CB_UnitObject target = Enemies()[0];
        CB_ActionNode node = ProjectileAction("_Card_wd001v1", caster, target);
        Vector3 end = target.m_position.ToVector3();
        end.y = hand.position.y;
        float flight = Vector3.Distance(hand.position, end) / 10;

        CAssetLoader.GetAsset<GameObject>("_seq_projectile").GetComponent<C4_SpawnEffectProjectile>().projectileToSpawn.selfDestroyWaitTimeAfterHit = 1;
        CB_ActionAnimation animation = Animate(node, caster, target);
        EngineHost.Step(2);
        GameObject projectile = GameObject.Find("Spawned - _seq_projectile(Clone)");
        Assert.Same(target.unitView.gameObject, Assert.Single((GameObject[])Private(projectile.GetComponent<C4_EffectProjectileBase>(), "allTargetGOs")));
        float start = Time.time - 1 / 60f;
        while (projectile.transform.position != end && Time.time - start < 2)
            EngineHost.Step();
        Assert.InRange(Time.time - start, flight, flight + 1 / 60f);
        EngineHost.Step(2);
        Assert.True(animation == null);
        EngineHost.Step(60);
        Assert.True(projectile == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G16: the projectile's targets follow the card's area: a circle (the Book card) hands it
    // every target, a single-target card (Wand) only the first; a line (Bow) is not handled. The
    // curve projectile rises on a Bezier arc whose height grows with the distance.
    [Fact]
    public void ProjectileTargetsByAreaAndTheCurveArc()
    {
        Transform hand;
        CB_UnitObject caster = ProjectileBattle(out hand);
        CB_UnitObject[] enemies = Enemies();
        var projectiles = new System.Collections.Generic.List<C4_EffectProjectileBase>();
        foreach (string card in new[] { "_Card_bk001v1", "_Card_wd001v1", "_Card_bw001v1" })
        {
            Animate(ProjectileAction(card, caster, enemies[0]), caster, enemies);
            EngineHost.Step(2);
            projectiles.Add(UnityEngine.Object.FindObjectsOfType<C4_EffectProjectileBase>().Except(projectiles).Single());
        }
        Assert.Equal(enemies.Select(e => e.unitView.gameObject), (GameObject[])Private(projectiles[0], "allTargetGOs"));
        Assert.Equal(new[] { enemies[0].unitView.gameObject, null }, (GameObject[])Private(projectiles[1], "allTargetGOs"));
        Assert.Null(Private(projectiles[2], "allTargetGOs"));
        Assert.IsType<NotImplementedException>(Assert.Single(EngineHost.Exceptions).GetBaseException());

        // The arc: end handles toward the midpoint raised by tan(52 degrees) times the distance,
        // 3 (start) and 1 (end) long but no longer than that height.
        var curve = EngineHost.NewPrefab("Curve").AddComponent<C4_CurveShootMovementProjectile>();
        curve.projectileTravelSpeed = 10;
        CAssetLoader.GetAsset<GameObject>("_seq_projectile").GetComponent<C4_SpawnEffectProjectile>().projectileToSpawn = curve;
        Animate(ProjectileAction("_Card_wd001v1", caster, enemies[1]), caster, enemies[1]);
        EngineHost.Step(2);
        var arc = UnityEngine.Object.FindObjectsOfType<C4_CurveShootMovementProjectile>().Single(c => c.name.StartsWith("Spawned"));
        Vector3 start = hand.position, end = enemies[1].m_position.ToVector3();
        end.y = start.y;
        float distance = Vector3.Distance(start, end), height = Mathf.Tan(52 * Mathf.Deg2Rad) * distance;
        Vector3 top = (start + end) / 2 + new Vector3(0, height, 0);
        Vector3 startHandle = start + (top - start).normalized * Mathf.Min(3, height);
        Vector3 endHandle = end + (top - end).normalized * Mathf.Min(1, height);
        int frames = Mathf.RoundToInt(distance / 10 * 30);
        EngineHost.Step(frames - 1);
        Vector3 expected = C4SplineUtility.EvaluateSingleSpline(start, startHandle, end, endHandle, frames / 60f / (distance / 10)).position;
        Assert.True(Vector3.Distance(expected, arc.transform.position) < 1e-3f);
        Assert.True(arc.transform.position.y > start.y + 1);
    }
    // G17: a ribbon along a straight Bezier (evenly spaced handles, so position = 3t along x),
    // startT 1 and endT 0 spanning t 0..3/4 over 3 segments; the follower sits on the curve.
    [Fact]
    public void SplineRibbonHasItsVerticesUvsAndTriangles()
    {
        C4SplineTester ribbon = null;
        Play(() =>
        {
            ribbon = new GameObject("Ribbon").AddComponent<C4SplineTester>();
            Transform[] points = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                points[i] = Child(ribbon.gameObject, "Point" + i).transform;
                points[i].localPosition = new Vector3(i, 0, 0);
            }
            ribbon.startPoint = points[0];
            ribbon.startPointHandle = points[1];
            ribbon.endPointHandle = points[2];
            ribbon.endPoint = points[3];
            ribbon.colorCurve = new Gradient();
            ribbon.color = Color.white;
            ribbon.segmentCount = 3;
            ribbon.startT = 1;
            ribbon.endT = 0;
            ribbon.additionalGOFollow = new GameObject("Follower");
            ribbon.additionalGOFollowT01 = 0.5f;
        });
        Mesh mesh = ribbon.GetComponent<MeshFilter>().sharedMesh;

        // Layer i at t = i/4: x = 3t, half-width 1 - t (the width curve) along the binormal z.
        Vector3[] vertices = mesh.vertices;
        Assert.Equal(8, vertices.Length);
        Assert.Equal(new Vector3(0.75f, 0, 0.75f), vertices[2]);
        Assert.Equal(new Vector3(2.25f, 0, -0.25f), vertices[7]);
        // Along the ribbon the UV follows arc length: here t itself.
        Assert.Equal(new Vector2(1, 0.5f), mesh.uv[5]);
        Assert.Equal(new[] { 2, 1, 0, 2, 3, 1, 4, 3, 2, 4, 5, 3, 6, 5, 4, 6, 7, 5 }, mesh.triangles);
        Assert.Equal(new Vector3(1.5f, 0, 0), ribbon.additionalGOFollow.transform.position);
        Assert.True(ribbon.additionalGOFollow.transform.forward == new Vector3(1, 0, 0));
        Assert.Empty(EngineHost.Exceptions);
    }

    // G17: the sword trail replays its cycle (wait 0.2 s, sweep 0.5 s) on the ribbon it drives:
    // half way through a sweep the ribbon is half way along its curves.
    [Fact]
    public void SwordTrailSweepsItsRibbonCycleAfterCycle()
    {
        C4SwordEffectAnimator sword = null;
        Play(() =>
        {
            var ribbon = new GameObject("Ribbon").AddComponent<C4SplineTester>();
            ribbon.startPoint = ribbon.startPointHandle = ribbon.endPoint = ribbon.endPointHandle = ribbon.transform;
            ribbon.colorCurve = new Gradient();
            ribbon.additionalGOFollow = Child(ribbon.gameObject, "Tip");
            sword = new GameObject("Sword").AddComponent<C4SwordEffectAnimator>();
            sword.target = ribbon;
            sword.color = new Gradient();
            sword.startT = sword.endT = sword.widthCurve = sword.additionalGOFollowCurve = AnimationCurve.Linear(0, 0, 1, 1);
        });
        for (int cycle = 0; cycle < 2; cycle++)
        {
            EngineHost.Step(12 + 14);
            Assert.Equal(0.5f, sword.target.startT, 3);
            Assert.True(sword.target.additionalGOFollow.activeSelf);
            EngineHost.Step(16);
            Assert.False(sword.target.additionalGOFollow.activeSelf);
        }
        Assert.Empty(EngineHost.Exceptions);
    }

    // G18: the field's warm surface LUT (a 256x16 strip) at the characters' half strength becomes
    // a 16^3 cube blended toward the identity: half of the strip's red 0.1 + 0.9 x and blue 0.9 x
    // on each axis; a strip whose width is not the square of its height is refused.
    [Fact]
    public void SurfaceLutStripBecomesABlendedCube()
    {
        TestGame.Play("Battle_c00");
        var cube = (Texture3D)Shader.GetGlobalTexture("_GlobalCharSurface3DLutTex");
        Assert.Equal(16, cube.depth);
        Color c357 = cube.GetPixels()[3 + 5 * 16 + 7 * 256];
        Assert.Equal(0.5f * 3 / 15 + 0.5f * (0.1f + 0.9f * 3 / 15), c357.r, 5);
        Assert.Equal(5 / 15f, c357.g, 5);
        Assert.Equal(0.5f * 7 / 15 + 0.5f * 0.9f * 7 / 15, c357.b, 5);
        var strip = UnityEngine.Object.FindObjectOfType<C4PerSceneSettingManager>().sceneSetting.surfaceLutTexture;
        Assert.True(C4_3DLUTUtil.ValidDimensions(strip));
        Assert.False(C4_3DLUTUtil.ValidDimensions(new Texture2D(256, 15)));
        Assert.Empty(EngineHost.Exceptions);
    }

    // The title (which reports the device at its start, and whose global manager holds the
    // databases), then a 3D scene: the graphics stack with the player's setting, and the telemetry
    // recorder. Frames of the given length.
    static C4CollectPlayDataFromUser Telemetry(StringWriter log, float frame)
    {
        EngineHost.Log = log;
        TestGame.Play("Title");
        EngineHost.FrameDelta = frame;
        EngineHost.RegisterScene("Telemetry", () =>
        {
            Scenes.Graphics(Scenes.CameraRig().mainCamera);
            new GameObject("PlayData").AddComponent<C4CollectPlayDataFromUser>();
        });
        SceneManager.LoadScene("Telemetry");
        EngineHost.Step();
        return CSingleton<C4CollectPlayDataFromUser>.Instance;
    }

    // G19: at 15 frames a second against the 30 target every second-long window reaches half of
    // it, reported as 15; the battle record counts the team's classes; the device is reported
    // when the title starts.
    [Fact]
    public void TelemetryReportsFrameRateWindowsAndTheTeam()
    {
        var log = new StringWriter();
        try
        {
            C4CollectPlayDataFromUser data = Telemetry(log, 1 / 15f);
            EngineHost.Step(5 * 15 + 3 * 30);
            data.SendAverageFpsAndUserGraphicsSettingToUnityAnalytic();
            var team = new System.Collections.Generic.List<CB_TeamUnitData>();
            foreach (var unit in new[] { "c0001", "c0002", "c0004" })
                team.Add(new CB_TeamUnitData { m_unitId = "_Unit_" + unit, m_level = unit == "c0001" ? 6 : 4 });
            C4CollectPlayDataFromUser.Send_StageID_WinLose_BattleRecord_ToUnityAnalytic("_Stage_c00s01n", true, 42, team);
        }
        finally
        {
            EngineHost.Log = Console.Error;
            EngineHost.FrameDelta = 1 / 60f;
        }
        string text = log.ToString();
        Assert.Contains("Analytics.CustomEvent Title_HardwareInfoCollect {GraphicsDeviceName=Desktop GPU,", text);
        Assert.Contains("Analytics.CustomEvent BattleEnd_PerformanceDataCollect {MiscQualityPreset=Standard, Resolution=Standard, MSAA=Off, Capped30FPS=True, whenTarget30_averageFPS=15, whenTarget60_averageFPS=-60}", text);
        Assert.Contains("Analytics.CustomEvent BattleEnd_GameplayRecordCollect {StageID=_Stage_c00s01n, IsVictory=True, FinalTickCount=42, TeamMemberCount=3, TeamAverageLevel=4.6666665, SwordUnitUsed=1, BowUnitUsed=1, BookUnitUsed=0, WandUnitUsed=1}", text);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G19: a player who changes the graphics preset during the battle sends no frame-rate report
    // (it would mix two settings).
    [Fact]
    public void FrameRateReportIsDroppedAfterAPresetChange()
    {
        var log = new StringWriter();
        try
        {
            C4CollectPlayDataFromUser data = Telemetry(log, 1 / 60f);
            EngineHost.Step(6 * 60);
            C4_GraphicsSettingForPlayer.Instance.SetAndSaveToTargetQualityPresetByUI(C4_GraphicsSettingForPlayer.MasterQualityPreset.High, null);
            EngineHost.Step(60);
            data.SendAverageFpsAndUserGraphicsSettingToUnityAnalytic();
        }
        finally
        {
            EngineHost.Log = Console.Error;
        }
        Assert.DoesNotContain("BattleEnd_PerformanceDataCollect", log.ToString());
        Assert.Empty(EngineHost.Exceptions);
    }

    // G20: file names built for an id are the ones the checks accept, and the id comes back.
    [Fact]
    public void AssetNamesAreBuiltAndCheckedByTheSameRules()
    {
        string face3 = C4_CharAssetNaming.GetFileNameFromID("c0001", C4_CharAssetNaming.AdditionalAssetType.TexCharFace3_Processed);
        Assert.Equal("c0001_TexChar(Processed)_Face3", face3);
        Assert.True(C4_CharAssetNaming.isProcessedFaceTexture(face3));
        Assert.False(C4_CharAssetNaming.isRawFaceTexture(face3));
        Assert.Equal("c0001", C4_CharAssetNaming.GetIDFromFileName(face3, C4_CharAssetNaming.AssetType.TexCharFace_Processed));
        string lod2 = C4_CharAssetNaming.GetFileNameFromID("c_01", C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_RawLOD2);
        Assert.Equal("c_01_RigMeshChar_LOD2", lod2);
        Assert.True(C4_CharAssetNaming.isRawRigMesh(lod2));
        Assert.False(C4_CharAssetNaming.isProcessedRigMesh(lod2));

        Assert.Equal("sword01_WeaponPrefab(Processed)", C4_WeaponAssetNaming.GetFileNameFromID("sword01", C4_WeaponAssetNaming.AssetType.WeaponPrefab_Processed));
        Assert.True(C4_WeaponAssetNaming.isFileNameCorrect("SWORD01_weaponprefab(processed)", C4_WeaponAssetNaming.AssetType.WeaponPrefab_Processed, "sword01"));
        Assert.False(C4_WeaponAssetNaming.isFileNameMatched("sword01_WeaponPrefab(Raw)", C4_WeaponAssetNaming.AssetType.WeaponPrefab_Processed));

        string mesh = C4_StaticSceneObjAssetNaming.GetFileNameFromID("rock_01", C4_StaticSceneObjAssetNaming.AssetType.StaticSceneObjMesh_Processed);
        Assert.Equal("rock_01", C4_StaticSceneObjAssetNaming.getIDFromFileName(mesh, C4_StaticSceneObjAssetNaming.AssetType.StaticSceneObjMesh_Processed));
        Assert.False(C4_StaticSceneObjAssetNaming.isFileNameMatched(mesh, C4_StaticSceneObjAssetNaming.AssetType.StaticSceneObjMesh_Raw));

        string clip = C4_AnimAssetNamingFormat.getAnimationFileNameFromID("attack_01", "Sword");
        Assert.Equal("Sword_@attack_01", clip);
        Assert.Equal("attack_01", C4_AnimAssetNamingFormat.GetIDFromFileName(clip, "Sword"));
        Assert.True(C4_AnimAssetNamingFormat.isAnimationFileNameCorrect(clip, "sword"));
        Assert.False(C4_AnimAssetNamingFormat.isAnimationFileNameCorrect("Sword_attack", "Sword"));
    }

    // G20: the program's shared graphics resources are one asset, whose must-exist prefabs the
    // 3D scenes hold, and a second copy breaks them; the layer helper gives an index; a sprite
    // board picks among the entries of an id.
    [Fact]
    public void SharedResourcesLayersAndSpriteBoards()
    {
        TestGame.Play("Battle_c00");
        C4MustExistInScenePrefabList list = C4_GeneralSharedGraphicsResources.ResorucesLoadSelf().mustExistInScenePrefabList;
        foreach (GameObject prefab in list.mustExistInScenePrefabs_NoPerSceneSetting.Concat(list.mustExistInScenePrefabs_HavePerSceneSetting))
            Assert.NotNull(GameObject.Find("/" + prefab.name));
        Assert.Equal("SceneGraphicsSetting(Clone)", C4_AddPerSceneGraphicsSettingPrefabToScene.Add().name);
        EngineHost.RegisterAsset("Graphics/Copy", ScriptableObject.CreateInstance<C4_GeneralSharedGraphicsResources>());
        Assert.Throws<Exception>(() => C4_GeneralSharedGraphicsResources.ResorucesLoadSelf());

        Assert.Equal(5, (int)C4ProjectLayerStringUtil.GetLayer(C4ProjectLayerStringUtil.LayerInProject.UI));

        var board = ScriptableObject.CreateInstance<CSpriteBoard>();
        Sprite a = new Sprite(), b = new Sprite(), c = new Sprite();
        foreach (var entry in new[] { Tuple.Create("Buff", a), Tuple.Create("Other", c), Tuple.Create("Buff", b) })
            board.SpriteBoard.Add(new CSpriteBoard.SpriteboardData { Id = entry.Item1, Sprite = entry.Item2 });
        Assert.Same(a, board.GetASpriteById("Buff"));
        Assert.Null(board.GetRandomSpriteById("None"));
        var drawn = new System.Collections.Generic.HashSet<Sprite>();
        for (int i = 0; i < 50; i++)
            drawn.Add(board.GetRandomSpriteById("Buff"));
        Assert.True(drawn.SetEquals(new[] { a, b }));
    }

    // G21: the demo camera's bloom weights, the UV rotation matrix, the orbiting camera after one
    // second.
    [Fact]
    public void DebugToolsComputeWeightsMatrixAndOrbit()
    {
        MinimumFxPro fx = null;
        CamRotate orbit = null;
        Renderer quad = null;
        Play(() =>
        {
            fx = new GameObject("Main Camera").AddComponent<MinimumFxPro>();
            fx.gameObject.AddComponent<Camera>();
            fx.FxProShader = fx.BloomProShader = fx.FxProTapShader = Shader.Find("FxPro");
            orbit = new GameObject("Orbit").AddComponent<CamRotate>();
            orbit.target = new GameObject("Target").transform;
            orbit.speed = 90;
            orbit.transform.position = new Vector3(0, 0, -10);
            quad = new GameObject("Quad").AddComponent<MeshRenderer>();
            quad.material = new Material(Shader.Find("UV"));
            quad.gameObject.AddComponent<UVRotationLearn>().rotationInDegree = 90;
        });
        EngineHost.Step(59);

        // Softness 1: three weights lerped from 1 to e - 1, scaled to sum to one.
        Vector4 weights = ((Material)Private(fx, "_BloomProMat")).GetVector("_BloomTexFactors1");
        float e1 = Mathf.Exp(1) - 1, sum = 1 + (1 + e1) / 2 + e1;
        Assert.Equal(1 / sum, weights.x, 5);
        Assert.Equal(e1 / sum, weights.z, 5);
        // 90 degrees about the UV centre: (1, 0.5) goes to (0.5, 1).
        Vector4 uv = quad.material.GetMatrix("uvMatrix") * new Vector4(1, 0.5f, 1, 0);
        Assert.Equal(0.5f, uv.x, 5);
        Assert.Equal(1f, uv.y, 5);
        // 60 frames at 90 degrees a second: a quarter turn about the target, still facing it.
        Assert.True(orbit.transform.position == new Vector3(-10, 0, 0));
        Assert.True(orbit.transform.forward == new Vector3(1, 0, 0));
        Assert.Empty(EngineHost.Exceptions);
    }
}
