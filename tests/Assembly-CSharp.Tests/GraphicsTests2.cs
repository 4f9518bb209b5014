using System;
using System.IO;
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

    // The camera rig the environment manager reads the zoom of (Start sets the zoom to 0.3).
    static CB_Camera CameraRig()
    {
        var rig = new GameObject("CameraRig").AddComponent<CB_Camera>();
        rig.m_cameraTarget = rig.transform;
        rig.m_cameraTransfrom = Child(rig.gameObject, "Main Camera").transform;
        rig.mainCamera = rig.m_cameraTransfrom.gameObject.AddComponent<Camera>();
        return rig;
    }

    // G11
    [Fact]
    public void ShadingGlobalsFollowTheManagersEachFrame()
    {
        MeshRenderer shadow = null;
        Camera camera = null;
        Play(() =>
        {
            camera = CameraRig().mainCamera;
            camera.gameObject.AddComponent<C4_SetMainCameraClearColorToFogColor>().mainCamera = camera;
            Scenes.ShadingManagers(new GameObject("Graphics"));
            var unit = new GameObject("Unit");
            unit.transform.position = new Vector3(2, 1, 3);
            var plane = Child(unit, "Shadow").AddComponent<C4_CharCircularAlphaPlaneShadow>();
            plane.shadowXZCenter = unit.transform;
            shadow = plane.meshRenderer = plane.gameObject.AddComponent<MeshRenderer>();
            shadow.enabled = false;
            new GameObject("Edge").AddComponent<C4_EdgeThicknessPerDeviceAutoAdjustment>().autoAdjustEdgeThickness = true;
        });
        EngineHost.Step();

        // Normal shading with outline; circular plane shadow with outline.
        Assert.Equal(500, Shader.Find("IxriTro/_WeaponStoreCore/Enviroment/Standard").maximumLOD);
        Assert.Equal(300, Shader.Find("IxriTro/_WeaponStoreCore/Character/Standard(+Outline+Shadow)").maximumLOD);
        Assert.True(shadow.enabled);
        Assert.Equal(new Vector3(2, 0, 3), shadow.transform.position);
        // Zoom 0.3 pushes the fog end from 11 by 0.3 of 20: 1 / (7 - 17).
        Assert.Equal(-0.1f, Shader.GetGlobalFloat("_GlobalFogParamFinalMul"), 5);
        Assert.Equal(Color.gray, camera.backgroundColor);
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

    // G11: spring bones follow the developer toggle; the surface LUT set as the per-scene
    // manager sets it (texture, then percentage) is applied and released.
    [Fact]
    public void SpringBonesAndSurfaceLutTakeTheValuesSet()
    {
        IxriTro.SpringManager spring = null;
        Play(() =>
        {
            CameraRig();
            var graphics = new GameObject("Graphics");
            Scenes.ShadingManagers(graphics);
            Scenes.LutResources(graphics);
            spring = new GameObject("Unit").AddComponent<IxriTro.SpringManager>();
            spring.gameObject.AddComponent<C4_SpringManagerAutoOnOff>().springManager = spring;
        });
        var chars = CSingleton<C4_CharGraphicsManager>.Instance;
        chars.EnableSpringBones = false;
        Assert.False(spring.enabled);
        chars.EnableSpringBones = true;
        Assert.True(spring.enabled);

        Texture2D lut = CSingleton<C4_3DLUTResources>.Instance.Identity3DLutTex;
        var envi = CSingleton<C4_EnviromentGraphicsManager>.Instance;
        envi.EnviShaderBaseColorLut = lut;
        envi.EnviShaderBaseColorLutUsePercentage = 0.5f;
        chars.CharShaderBaseColorLut = lut;
        chars.CharShaderBaseColorLutUsePercentage = 1f;
        Assert.True(Shader.IsKeywordEnabled("globalEnviSurface3DLutColorCorrect_ON"));
        Assert.True(Shader.IsKeywordEnabled("globalCharSurface3DLutColorCorrect_ON"));
        Assert.Equal(16, Shader.GetGlobalTexture("_GlobalCharSurface3DLutTex").width);
        Assert.Equal(15f / 16, Shader.GetGlobalFloat("_GlobalEnviSurface3DLutTex_Scale"));
        Assert.Equal(1f / 32, Shader.GetGlobalFloat("_GlobalCharSurface3DLutTex_Offset"));

        envi.EnviShaderBaseColorLutUsePercentage = 0f;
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

    // G18: a scene's inverting surface LUT (a 256x16 strip) at a quarter strength becomes a 16^3
    // cube blended toward the identity: 0.75 x + 0.25 (1 - x) on each axis; a strip whose width is
    // not the square of its height is refused.
    [Fact]
    public void SurfaceLutStripBecomesABlendedCube()
    {
        Play(() =>
        {
            CameraRig();
            var graphics = new GameObject("Graphics");
            Scenes.ShadingManagers(graphics);
            Scenes.LutResources(graphics);
        });
        Color[] identity = CSingleton<C4_3DLUTResources>.Instance.Identity3DLutTex.GetPixels();
        var inverted = new Texture2D(256, 16);
        inverted.SetPixels(Array.ConvertAll(identity, c => new Color(1 - c.r, 1 - c.g, 1 - c.b)));
        var chars = CSingleton<C4_CharGraphicsManager>.Instance;
        chars.CharShaderBaseColorLut = inverted;
        chars.CharShaderBaseColorLutUsePercentage = 0.25f;

        var cube = (Texture3D)Shader.GetGlobalTexture("_GlobalCharSurface3DLutTex");
        Assert.Equal(16, cube.depth);
        Color c357 = cube.GetPixels()[3 + 5 * 16 + 7 * 256];
        Assert.Equal(0.5f * 3 / 15 + 0.25f, c357.r, 5);
        Assert.Equal(0.5f * 5 / 15 + 0.25f, c357.g, 5);
        Assert.Equal(0.5f * 7 / 15 + 0.25f, c357.b, 5);
        Assert.True(C4_3DLUTUtil.ValidDimensions(inverted));
        Assert.False(C4_3DLUTUtil.ValidDimensions(new Texture2D(256, 15)));
        Assert.Empty(EngineHost.Exceptions);
    }

    // A click at a screen point (y from the bottom): button 0 down in one frame, up in the next.
    static void ClickAt(float x, float y)
    {
        EngineHost.MousePosition = new Vector3(x, y, 0);
        EngineHost.MouseButton(0, true);
        EngineHost.Step();
        EngineHost.MouseButton(0, false);
        EngineHost.Step();
    }

    static object Private(object target, string field)
    {
        return target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
    }

    // G21: the demo camera's bloom weights, the UV rotation matrix, the orbiting camera after one
    // second, and the debug page switch wrapping back to the first page.
    [Fact]
    public void DebugToolsComputeWeightsMatrixOrbitAndPage()
    {
        MinimumFxPro fx = null;
        CamRotate orbit = null;
        Renderer quad = null;
        GameObject[] pages = null;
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
            pages = new[] { new GameObject("Page0"), new GameObject("Page1") };
            new GameObject("Pages").AddComponent<C4GraphicsDebugger_SwithcPage>().pages = Array.ConvertAll(pages,
                page => new C4GraphicsDebugger_SwithcPage.Page { pageContents = new[] { page } });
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

        // The switch button sits 400 px from the right edge, 30 to 80 px from the top.
        ClickAt(Screen.width - 300, Screen.height - 50);
        Assert.False(pages[0].activeSelf);
        Assert.True(pages[1].activeSelf);
        ClickAt(Screen.width - 300, Screen.height - 50);
        Assert.True(pages[0].activeSelf);
        Assert.False(pages[1].activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }
}
