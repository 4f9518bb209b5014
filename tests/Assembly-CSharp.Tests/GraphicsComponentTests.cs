using System;
using System.IO;
using System.Linq;
using CALDAREX;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;

// G11-G21: graphics components as scenes hold them, run through the engine's frames.
public class GraphicsComponentTests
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

    // G12: the wand unit aims its bolt at an enemy on the animated stage: each enemy's outline draw
    // is added once (the aimed one red), which the battle camera's command buffer draws after the
    // opaque image effects (the outline material on the unit's first sub-mesh); the release plays
    // the card and removes them. The field's lights glow and the aim's darkening tints the book
    // unit's own materials.
    [Fact]
    public void UnitOutlineIsAddedOnceAndGlowAndTintReachItsMaterials()
    {
        AnimatedStageTurn("_Unit_c0004");
        GameObject enemy = Enemies()[0].unitView.reference.gameObject;
        Renderer body = Enemies()[0].unitView.reference.rendererComponent;
        Renderer book = CB_Manager.Instance.TrueWorldData.m_allUnits.Values.First(u => u.unitData.m_id == "_Unit_c0003").unitView.reference.rendererComponent;
        var draws = (System.Collections.IList)Private(CSingleton<C4CommandBufferAdditionalRender>.Instance, "singlePersistenceAdditionalRenderList");
        var buffers = (System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<CameraEvent, CommandBuffer>>)Private(CB_Camera.Instance.mainCamera, "m_CommandBuffers");

        Game.Click(enemy);
        Game.Key(CBUI_CardBar.Instance.m_cards.First(c => c.gameObject.activeSelf && c.m_Mode != CBUI_Card.EMode.BLANK
            && c.actionContainer.m_actionData.m_desc.m_id == "_Card_wd001v1").keybind);
        Game.Frames(30);
        // Each enemy once: the aimed one red, the other one green (selectable).
        var outlines = draws.Cast<C4CommandBufferAdditionalRender.AdditionalRender>().ToArray();
        Assert.Equal(Enemies().Length, outlines.Length);
        Assert.True(outlines.Select(o => o.renderer).ToHashSet().SetEquals(Enemies().Select(e => e.unitView.reference.rendererComponent)));
        Assert.Equal(Color.red, outlines.Single(o => o.renderer == body).material.GetColor("_HighLightEdgeColor"));
        Assert.Equal(new Color(0.1f, 0.8f, 0.1f), outlines.Single(o => o.renderer != body).material.GetColor("_HighLightEdgeColor"));
        Assert.All(outlines, o => Assert.True(o.material.GetFloat("_HighLightEdgeThickness") > 0));
        var drawn = (System.Collections.Generic.List<CommandBuffer.Draw>)Private(buffers.Single(b => b.Key == CameraEvent.AfterImageEffectsOpaque).Value, "m_Draws");
        Assert.Equal(outlines.Select(o => Tuple.Create(o.renderer, o.material, 0)), drawn.Select(d => Tuple.Create(d.renderer, d.material, d.submeshIndex)));
        // The book unit, in its torch's fall-off, darkens toward 0.35 while the wand aims.
        Material material = book.materials[0];
        Assert.True(material.IsKeywordEnabled("colorMulAdd_ON"));
        Assert.True(material.GetColor("_ColorAdd").r > 0);
        Assert.InRange(material.GetColor("_ColorMul").g, 0.35f, 0.9f);

        Game.Click(enemy);
        Game.Frames(2);
        Assert.Empty(draws);
        Assert.Empty(drawn);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G12: the sword unit's weapon (its unit's WeaponR, on the first battle's field) sent its
    // switch effect off its mesh as it was put in the unit's hand; a switch replaces the effect,
    // and the effect goes with the weapon.
    [Fact]
    public void WeaponSwitchEffectIsReplacedAndLeavesWithTheWeapon()
    {
        TestGame.Play("Battle_c00");
        Turn("_Unit_c0001");
        CB_UnitViewRef unit = CB_Manager.Instance.m_currentUnit.unitView.reference;
        var weapon = unit.animationHelper.GetAttachment(CB_HierarchyHelper.Part.Weapon_R).GetComponent<C4_WeaponGraphicsController>();
        Assert.Equal("_wp_sword(Clone)", weapon.name);
        Assert.Same(unit.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Weapon_R), weapon.transform.parent);
        ParticleSystem first = Assert.Single(weapon.GetComponentsInChildren<ParticleSystem>());
        weapon.PlaySwitchWeaponVfxOnce();
        EngineHost.Step();
        Assert.True(first == null);
        ParticleSystem effect = Assert.Single(weapon.GetComponentsInChildren<ParticleSystem>());
        Assert.Same(weapon.transform, effect.transform.parent);
        Assert.Equal(ParticleSystemShapeType.MeshRenderer, effect.shape.shapeType);
        Assert.Same(weapon.GetComponent<MeshRenderer>(), effect.shape.meshRenderer);
        weapon.gameObject.SetActive(false);
        EngineHost.Step();
        Assert.True(effect == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G12: the depth block, recorded each frame into the battle camera's buffer before the opaque
    // pass, with the framework's depth-only shader: the units' meshes in the Standard preset, their
    // weapons too from VeryHigh; a preset without it takes the buffer off the camera.
    [Fact]
    public void DepthBlockDrawsTheUnitsBeforeTheOpaquePass()
    {
        TestGame.Play("Battle_c00");
        Turn("_Unit_c0001");
        var buffers = (System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<CameraEvent, CommandBuffer>>)Private(CB_Camera.Instance.mainCamera, "m_CommandBuffers");
        Func<System.Collections.Generic.List<CommandBuffer.Draw>> drawn = () => (System.Collections.Generic.List<CommandBuffer.Draw>)Private(
            buffers.Single(b => b.Key == CameraEvent.BeforeForwardOpaque).Value, "m_Draws");
        Renderer[] units = CB_Manager.Instance.TrueWorldData.m_activeTargetableUnits.Select(u => u.unitView.reference.rendererComponent).ToArray();
        Assert.Equal(4, drawn().Count);
        Assert.True(drawn().Select(d => d.renderer).ToHashSet().SetEquals(units));
        Assert.All(drawn(), d => Assert.Equal("ZPrePassDepthOnly", d.material.shader.name));

        C4_GraphicsSettingForPlayer.Instance.SetAndSaveToTargetQualityPresetByUI(C4_GraphicsSettingForPlayer.MasterQualityPreset.VeryHigh, null);
        Game.Frames(1);
        Renderer[] weapons = UnityEngine.Object.FindObjectsOfType<C4_WeaponGraphicsController>().Select(w => (Renderer)w.GetComponent<MeshRenderer>()).ToArray();
        Assert.Equal(2, weapons.Length);
        Assert.Equal(6, drawn().Count);
        Assert.True(drawn().Select(d => d.renderer).ToHashSet().SetEquals(units.Concat(weapons)));

        C4_GraphicsSettingForPlayer.Instance.SetAndSaveToTargetQualityPresetByUI(C4_GraphicsSettingForPlayer.MasterQualityPreset.Fast, null);
        Game.Frames(1);
        Assert.DoesNotContain(buffers, b => b.Key == CameraEvent.BeforeForwardOpaque);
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

    // The animated stage from the lobby, as the stage select starts it, at the turn of the unit
    // (the book unit first, then the wand unit: the book unit waits for it).
    internal static CB_UnitObject AnimatedStageTurn(string unitId)
    {
        TestGame.Play("Lobby");
        Game.Frames(120);
        EngineHost.RandomSeed(1);
        CGlobalManager.Battle.load("_Stage_c00s02n");
        Turn("_Unit_c0003");
        if (unitId == "_Unit_c0003")
            return CB_Manager.Instance.m_currentUnit;
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        Turn(unitId);
        return CB_Manager.Instance.m_currentUnit;
    }

    internal static void Turn(string unitId)
    {
        for (int i = 0; i < 3600 && !(CB_Manager.Instance != null && CBUI_ActionSelection.Instance.InSelection && CB_Manager.Instance.m_currentUnit.unitData.m_id == unitId); i++)
            Game.Frames(1);
        Game.Frames(60);
        Assert.Equal(unitId, CB_Manager.Instance.m_currentUnit.unitData.m_id);
    }

    // Plays the card in hand on the unit: a click on it, the card's key, a click on it again.
    internal static void PlayCard(string card, CB_UnitObject target)
    {
        GameObject model = target.unitView.reference.gameObject;
        Game.Click(model);
        Game.Key(CBUI_CardBar.Instance.m_cards.First(c => c.gameObject.activeSelf && c.m_Mode != CBUI_Card.EMode.BLANK
            && c.actionContainer.m_actionData.m_desc.m_id == card).keybind);
        Game.Frames(10);
        Game.Click(model);
    }

    internal static CB_UnitObject[] Enemies()
    {
        return CB_Manager.Instance.TrueWorldData.m_allUnits.Values.Where(u => u.m_team == EB_Team.Enemy).ToArray();
    }

    static Transform RightHand(CB_UnitObject unit)
    {
        return unit.unitView.reference.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Hand_Right);
    }

    // G16: the wand's bolt (its card's action animation): it leaves the caster's right hand,
    // flies to its single target's point at the hand's height in distance / speed, and at the hit
    // the action's animation ends; the bolt goes its wait (5 s) later.
    [Fact]
    public void ProjectileFliesFromTheHandToTheTargetAndEndsTheAction()
    {
        CB_UnitObject caster = AnimatedStageTurn("_Unit_c0004");
        CB_UnitObject target = Enemies()[0];
        PlayCard("_Card_wd001v1", target);
        GameObject projectile = null;
        for (int i = 0; i < 60 && projectile == null; i++, Game.Frames(1))
            projectile = GameObject.Find("Spawned - _seq_projectile(Clone)");
        var bolt = projectile.GetComponent<C4_EffectProjectileBase>();
        Vector3 start = (Vector3)Private(bolt, "startPos"), end = target.m_position.ToVector3();
        Assert.Equal(RightHand(caster).position, start);
        end.y = start.y;
        Assert.Same(target.unitView.gameObject, Assert.Single((GameObject[])Private(bolt, "allTargetGOs")));
        float flight = Vector3.Distance(start, end) / 10, launch = Time.time - 1 / 60f;
        while (projectile.transform.position != end && Time.time - launch < 2)
            Game.Frames(1);
        Assert.InRange(Time.time - launch, flight, flight + 1 / 60f);
        Game.Frames(2);
        Assert.Null(GameObject.Find("_aa_simple(Clone)"));
        Game.Frames(240);
        Assert.True(projectile != null);
        Game.Frames(120);
        Assert.True(projectile == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G16: the book's orb (its card's action animation) rises on a Bezier arc whose height grows
    // with the distance, and takes every target of the circle. The card is drawn by the book's
    // second turn.
    [Fact]
    public void CurveShotRisesOnItsArc()
    {
        AnimatedStageTurn("_Unit_c0004");
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        Turn("_Unit_c0003");
        CB_UnitObject caster = CB_Manager.Instance.m_currentUnit;
        CB_UnitObject target = Enemies()[0];
        PlayCard("_Card_bk001v1", target);
        C4_CurveShootMovementProjectile arc = null;
        for (int i = 0; i < 60 && arc == null; i++, Game.Frames(1))
            arc = UnityEngine.Object.FindObjectsOfType<C4_CurveShootMovementProjectile>().FirstOrDefault(c => c.name.StartsWith("Spawned"));
        CB_ActionNode node = CB_Manager.Instance.m_currentTurnData.m_actions.Last();
        // Both enemies stand in the circle at the first one.
        Assert.Equal(Enemies().Select(e => e.unitView.gameObject), (GameObject[])Private(arc, "allTargetGOs"));

        // The arc: end handles toward the midpoint raised by tan(52 degrees) times the distance,
        // 3 (start) and 1 (end) long but no longer than that height.
        Vector3 start = RightHand(caster).position, end = node.m_actionPosition.ToVector3();
        end.y = start.y;
        float distance = Vector3.Distance(start, end), height = Mathf.Tan(52 * Mathf.Deg2Rad) * distance;
        Vector3 top = (start + end) / 2 + new Vector3(0, height, 0);
        Vector3 startHandle = start + (top - start).normalized * Mathf.Min(3, height);
        Vector3 endHandle = end + (top - end).normalized * Mathf.Min(1, height);
        float launch = Time.time - 1 / 60f;
        Game.Frames(10);
        Vector3 expected = C4SplineUtility.EvaluateSingleSpline(start, startHandle, end, endHandle, (Time.time - launch) / (distance / 8)).position;
        Assert.True(Vector3.Distance(expected, arc.transform.position) < 1e-3f);
        Assert.True(arc.transform.position.y > start.y + 1);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The sword card played by the first unit on the first enemy (the first battle), until its
    // slash (the card's action animation) comes: its trail ribbon and sword animator.
    static C4SwordEffectAnimator Slash()
    {
        TestGame.Play("Battle_c00");
        EngineHost.RandomSeed(1);
        Turn("_Unit_c0001");
        PlayCard("_Card_sw001v1", Enemies()[0]);
        GameObject slash = null;
        for (int i = 0; i < 60 && slash == null; i++, Game.Frames(1))
            slash = GameObject.Find("_seq_slash(Clone)");
        return slash.GetComponent<C4SwordEffectAnimator>();
    }

    // G17: the slash's ribbon half way through its sweep: a layer of two vertices per segment
    // end, each pair about its point on the arc (the cubic Bezier of its points, at the span the
    // sweep has reached, worked out here) across the binormal (the tangent crossed with up), as
    // wide as the width curve there; the triangles; the tip on the arc in the world.
    [Fact]
    public void SplineRibbonHasItsVerticesUvsAndTriangles()
    {
        C4SplineTester ribbon = Slash().target;
        Game.Frames(15);
        // The ribbon builds its mesh before the animator moves it on: from the last frame's values.
        float startT = ribbon.startT, endT = ribbon.endT, width = ribbon.width, tipT = ribbon.additionalGOFollowT01;
        Assert.InRange(endT, 0.3f, 0.7f);
        Game.Frames(1);
        Mesh mesh = ribbon.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;
        int n = ribbon.segmentCount + 1;
        Assert.Equal(2 * n, vertices.Length);
        Vector3 p0 = ribbon.startPoint.localPosition, p1 = ribbon.startPointHandle.localPosition;
        Vector3 p2 = ribbon.endPointHandle.localPosition, p3 = ribbon.endPoint.localPosition;
        for (int i = 0; i < n; i++)
        {
            float t = (float)i / ribbon.segmentCount * Mathf.Abs(startT - endT) + startT, u = 1 - t;
            Vector3 point = u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
            Vector3 tangent = u * u * (p1 - p0) + 2 * u * t * (p2 - p1) + t * t * (p3 - p2);
            Vector3 offset = Vector3.Cross(tangent.normalized, Vector3.up) * ribbon.widthCurve.Evaluate((float)i / ribbon.segmentCount) * width;
            Assert.True(Vector3.Distance(point + offset, vertices[2 * i]) < 1e-4f);
            Assert.True(Vector3.Distance(point - offset, vertices[2 * i + 1]) < 1e-4f);
        }
        Assert.Equal(new Vector2(1, 0), mesh.uv[1]);
        Assert.Equal(new[] { 2, 1, 0, 2, 3, 1, 4, 3, 2 }, mesh.triangles.Take(9));
        Vector3 w0 = ribbon.startPoint.position, w1 = ribbon.startPointHandle.position, w2 = ribbon.endPointHandle.position, w3 = ribbon.endPoint.position;
        float v = 1 - tipT;
        Vector3 tip = v * v * v * w0 + 3 * v * v * tipT * w1 + 3 * v * tipT * tipT * w2 + tipT * tipT * tipT * w3;
        Assert.True(Vector3.Distance(tip, ribbon.additionalGOFollow.transform.position) < 1e-4f);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G17: the sword trail sweeps its ribbon once, over the hit's 0.5 s: half way through the
    // sweep the ribbon reaches half way along the arc, its tip shown; at the end the whole arc, its
    // tip hidden; the card's animation ends with the sweep, and the slash goes.
    [Fact]
    public void SwordTrailSweepsItsRibbonOnce()
    {
        C4SwordEffectAnimator sword = Slash();
        Game.Frames(14);
        Assert.Equal(0.5f, sword.target.endT, 1);
        Assert.Equal(0.3f, sword.target.width, 1);
        Assert.True(sword.target.additionalGOFollow.activeSelf);
        Game.Frames(17);
        Assert.Equal(1f, sword.target.endT);
        Assert.Equal(0.4f, sword.target.width, 5);
        Assert.False(sword.target.additionalGOFollow.activeSelf);
        Game.Frames(4);
        Assert.Null(GameObject.Find("_aa_simple(Clone)"));
        Assert.True(sword == null);

        // With disableFollowGO_OnEnd off, the follower stays shown at the cycle's end.
        sword = Slash();
        sword.disableFollowGO_OnEnd = false;
        Game.Frames(31);
        Assert.Equal(1f, sword.target.endT);
        Assert.True(sword.target.additionalGOFollow.activeSelf);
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

    // The title (which reports the device at its start), then the first stage's battle with its
    // telemetry recorder. Frames of the given length.
    static C4CollectPlayDataFromUser Telemetry(StringWriter log, float frame)
    {
        EngineHost.Log = log;
        TestGame.Play("Title");
        TestGame.Play("Battle_c00");
        EngineHost.FrameDelta = frame;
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
