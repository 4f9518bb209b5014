// The graphics objects the 3D scenes hold (Lobby, battles, lottery pages, BattleResult): the camera rig, the post-process stack on the main camera, the shared graphics resources with the prefabs every 3D scene holds (the graphics managers with the player's graphics setting and its presets; the per-scene setting), per-scene settings, point lights, the units' shadow and spring bones.
using System.Collections.Generic;
using CALDAREX;
using UnityEngine;

public static partial class Scenes
{
    // The project's ContributeToBloomBufferOnly layer: effects on it glow.
    public const int BloomOnlyLayer = 9;

    // CB_Camera's rig: it turns the rig and puts "Main Camera" on its zoom curve, looking at the
    // target.
    public static CB_Camera CameraRig()
    {
        var rig = new GameObject("CameraRig").AddComponent<CB_Camera>();
        rig.m_cameraTarget = Child(rig.gameObject, "Target").transform;
        rig.mainCamera = Child(rig.gameObject, "Main Camera").AddComponent<Camera>();
        rig.m_cameraTransfrom = rig.mainCamera.transform;
        rig.m_cameraPos0 = new Vector3(0, 6, -8);
        rig.m_cameraPosUp = new Vector3(0, 10, -12);
        rig.m_cameraPosDown = new Vector3(0, 3, -5);
        rig.m_cameraRotLimit = 45;
        return rig;
    }

    // The post-process stack on the scene's main camera (the scene also holds a CB_Camera), its
    // clear colour following the fog, and the prefabs every 3D scene holds (the shared resources'
    // list): the graphics managers, whose player's graphics setting applies the saved (or
    // recommended) preset to all of them at Awake, and the per-scene setting with this scene's
    // values (G4).
    public static C4_GraphicsSettingForPlayer Graphics(Camera mainCamera, C4PerSceneSettingScriptableObject setting = null)
    {
        GameObject go = mainCamera.gameObject;
        var material = go.AddComponent<C4WSPostProcessMaterialControl>();
        material.shader = Shader.Find("PostProcess");
        var mesh = go.AddComponent<C4PostProcessScreenAlignedPlane>();
        var framework = go.AddComponent<C4GeneralPostProcessFramework>();
        framework.camera2DUIClone = ManualCamera(go, "2DUIClone");
        framework.relyMainRTCopyCamera = ManualCamera(go, "RelyMainRTCopy");
        RelyMainRTCopyCamera(framework.relyMainRTCopyCamera);
        framework.ZPrePass_DepthOnly_ReplacementShader = Shader.Find("ZPrePassDepthOnly");
        var bloom = go.AddComponent<C4BloomDepthRTRenderer>();
        bloom.bloomCamera = ManualCamera(go, "Bloom");
        bloom.contributeTobloomBufferOnlyObjectsLayerMask = 1 << BloomOnlyLayer;
        var planar = go.AddComponent<C4PlanarReflectionRender>();
        planar.postProcessFrameworkScript = framework;
        planar.planarReflectionCamera = ManualCamera(go, "PlanarReflection");
        planar.planarReflectionCamera_directRenderToBuffer_PlanarOnly = ManualCamera(go, "PlanarOnly");
        planar.planarReflectionCamera_directRenderToBuffer_PlanarReRender = ManualCamera(go, "PlanarReRender");
        planar.planarWorldYSetting = planar.planarReflectionCamera.gameObject.AddComponent<C4CameraSyncView>();
        planar.planarWorldYSetting.cameraToFollow = mainCamera;
        planar.planarWorldYSetting.flipAlongTargetWorldY = true;
        var manager = go.AddComponent<C4_PostProcessManager>();
        manager.postprocesFrameworkScript = framework;
        manager.postprocessMaterialScript = material;
        manager.postProcessScreenMeshScript = mesh;
        manager.planarReflectionScript = planar;
        manager.miscParticleTriggerEffectManager = go.AddComponent<C4MiscParticleTriggerEffectManager>();
        // After the framework: its OnPostRender copies what the framework drew to the screen.
        go.AddComponent<C4FrameBufferWrapperRTManager>();
        go.AddComponent<C4_SetMainCameraClearColorToFogColor>().mainCamera = mainCamera;

        C4MustExistInScenePrefabList list = C4_GeneralSharedGraphicsResources.ResorucesLoadSelf().mustExistInScenePrefabList;
        GameObject graphics = Place(list.mustExistInScenePrefabs_NoPerSceneSetting[0]);
        graphics.GetComponent<C4DynamicResolutionManager>().cameras = new List<Camera> { mainCamera };
        Place(list.mustExistInScenePrefabs_HavePerSceneSetting[0]).GetComponent<C4PerSceneSettingManager>().sceneSetting = setting;
        return graphics.GetComponentInChildren<C4_GraphicsSettingForPlayer>();
    }

    // The shared graphics resources (G20), the one asset of its type: the prefabs every 3D scene
    // holds (without a per-scene setting: the graphics managers; with one: the per-scene setting
    // manager, each scene giving it its own setting), the units' circular shadow and the weapon
    // switch's particles. The settings builders add the graphics setting debugger.
    static void SharedGraphicsResources()
    {
        var resources = Named(ScriptableObject.CreateInstance<C4_GeneralSharedGraphicsResources>(), "GeneralSharedGraphicsResources");
        resources.SceneGraphicsSettingPrefab = EngineHost.NewPrefab("SceneGraphicsSetting");
        resources.SceneGraphicsSettingPrefab.AddComponent<C4PerSceneSettingManager>();
        var list = resources.mustExistInScenePrefabList = Named(ScriptableObject.CreateInstance<C4MustExistInScenePrefabList>(), "SceneMustExistPrefabList");
        list.mustExistInScenePrefabs_NoPerSceneSetting = new[] { GraphicsPrefab() };
        list.mustExistInScenePrefabs_HavePerSceneSetting = new[] { resources.SceneGraphicsSettingPrefab };
        var shadow = EngineHost.NewPrefab("CircularVertexShadow").AddComponent<C4_CharCircularAlphaPlaneShadow>();
        shadow.gameObject.AddComponent<MeshFilter>();
        shadow.meshRenderer = shadow.gameObject.AddComponent<MeshRenderer>();
        resources.CircularVertexShadowPrefab = shadow.gameObject;
        resources.spawnWeaponParticleEffect = EngineHost.NewPrefab("SpawnWeaponParticle");
        resources.spawnWeaponParticleEffect.AddComponent<ParticleSystem>();
        EngineHost.RegisterAsset(resources.name, resources);
    }

    // The graphics managers' prefab ("Graphics"); the scene points the dynamic resolution at its
    // main camera.
    static GameObject GraphicsPrefab()
    {
        var graphics = EngineHost.NewPrefab("Graphics");
        graphics.AddComponent<C4_MSAA_Manager>();
        graphics.AddComponent<C4DynamicResolutionManager>();
        graphics.AddComponent<C4BloomDepthMainRTCopy_CullingManager>();
        graphics.AddComponent<C4VertexPointLightManager>();
        graphics.AddComponent<C4DepthBlockRenderCommandBufferCaller>();
        graphics.AddComponent<C4_EnviromentGraphicsManager>();
        graphics.AddComponent<C4_CharGraphicsManager>();
        graphics.AddComponent<C4_EdgeThicknessPerDeviceAutoAdjustment>().autoAdjustEdgeThickness = true;
        IdentityLut(graphics.AddComponent<C4_3DLUTResources>());
        graphics.AddComponent<C4_Force60FpsWhenNeeded>();
        var mask = Child(graphics, "ScreenSpaceSpriteMask");
        mask.AddComponent<SpriteRenderer>();
        mask.AddComponent<C4ScreebSpaceSpriteMaskController>();
        GraphicsSettingForPlayer(graphics);
        return graphics;
    }

    // A prefab put in the scene being built, named as the editor names its instance.
    static GameObject Place(GameObject prefab, Transform parent = null)
    {
        GameObject go = Object.Instantiate(prefab, parent);
        go.name = prefab.name;
        return go;
    }

    // A scene's per-scene setting (G4): fog colour and end, the bloom's tint and whether it
    // extracts from the main RT, whether the floor needs planar reflection, the point-light and
    // dynamic-resolution multipliers; the rest keep the asset's defaults.
    static C4PerSceneSettingScriptableObject SceneSetting(string name, Color fog, float fogEnd, Color bloomTint, bool extractBloom, bool planar, float pointLights, float resolution)
    {
        var setting = Named(ScriptableObject.CreateInstance<C4PerSceneSettingScriptableObject>(), name);
        setting.fogColor = fog;
        setting.fogEnd = fogEnd;
        setting.UE4_upsampleAddFactorTintColorFromLessBlurrySource = setting.UE4_upsampleAddFactorTintColorFromMoreBlurrySource = bloomTint;
        setting.needThersholdExtractionFromMainRT = extractBloom;
        setting.alwaysNeedPlanarReflection = planar;
        setting.globalPointLightIntensityMultiplier = pointLights;
        setting.dynamicResolutionFinalMultiplierX = setting.dynamicResolutionFinalMultiplierY = resolution;
        return setting;
    }

    // A vertex point light (G10) at one of a scene's light sources.
    static C4VertexPointLight PointLight(GameObject parent, string name, Vector3 position, Color color, float radius, float falloff)
    {
        var light = Child(parent, name).AddComponent<C4VertexPointLight>();
        light.transform.localPosition = position;
        light.color = color;
        light.fullIntensityRadius = radius;
        light.fallOffRange = falloff;
        return light;
    }

    // A flame's light: it fades in, then pulses (C4PointLightLoopAnimator's default curves).
    static void Flicker(C4VertexPointLight light)
    {
        var loop = light.gameObject.AddComponent<C4PointLightLoopAnimator>();
        loop.pointLight = light;
        loop.startColorGradientMultiply = loop.loopColorGradientMultiply = new Gradient();
    }

    // A graded surface LUT strip laid out as the identity (256x16): warmer, red raised and blue
    // lowered.
    static Texture2D WarmLut()
    {
        var strip = Named(new Texture2D(256, 16), "_lut_warm");
        var pixels = new Color[256 * 16];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = new Color(0.1f + 0.9f * (i % 16 / 15f), (15 - i / 256) / 15f, 0.9f * (i % 256 / 16 / 15f));
        strip.SetPixels(pixels);
        return strip;
    }

    // A unit's circular plane shadow (the shared resources' prefab) under its root, and its
    // spring bones: a hair bone on the rig's root, with its tip, that the graphics setting
    // switches on and off.
    static void UnitGraphics(GameObject unit, GameObject root)
    {
        var shadow = Place(C4_GeneralSharedGraphicsResources.ResorucesLoadSelf().CircularVertexShadowPrefab, unit.transform);
        shadow.name = "Shadow";
        shadow.GetComponent<C4_CharCircularAlphaPlaneShadow>().shadowXZCenter = unit.transform;
        var hair = Child(root, "Hair");
        hair.transform.localPosition = new Vector3(0, 1.5f, 0);
        Child(hair, "HairEnd").transform.localPosition = new Vector3(0, -0.3f, -0.1f);
        var spring = unit.AddComponent<IxriTro.SpringManager>();
        spring.springBones = new[] { hair.transform };
        unit.AddComponent<C4_SpringManagerAutoOnOff>().springManager = spring;
    }

    // A camera the code renders by hand (disabled, so the frame does not render it).
    static Camera ManualCamera(GameObject parent, string name)
    {
        var camera = Child(parent, name).AddComponent<Camera>();
        camera.enabled = false;
        return camera;
    }

    // Eight presets per list, in enum order (Fastest .. RealHighest), rising in quality: master
    // preset i picks resolution i and misc preset i, MSAA off; resolution i goes from 720 to
    // 1080 lines and a main RT of 0.8 to 1; misc i allows 2, 4 or 8 point lights, bloom and the
    // screen copy effects sample from Standard, planar reflection from VeryHigh; the depth block
    // draws the characters from Standard, the weapons too from VeryHigh.
    static C4_GraphicsSettingForPlayer GraphicsSettingForPlayer(GameObject parent)
    {
        var setting = Child(parent, "GraphicsSettingForPlayer").AddComponent<C4_GraphicsSettingForPlayer>();
        setting.masterPresetList = new List<C4MasterAbstractGraphicsSettingPreset>();
        setting.overallResolutionPresetList = new List<C4OverallResolutionPreset>();
        setting.overallGraphicsQualityPresetList = new List<C4GraphicsSettingPreset>();
        var bloom = ScriptableObject.CreateInstance<C4BloomQualityPreset>();
        var planar = ScriptableObject.CreateInstance<C4PlanarReflectionQualityPreset>();
        for (int i = 0; i < 8; i++)
        {
            var master = ScriptableObject.CreateInstance<C4MasterAbstractGraphicsSettingPreset>();
            master.resolution = (C4_GraphicsSettingForPlayer.OverallResolutionPreset)i;
            master.miscQualityPreset = (C4_GraphicsSettingForPlayer.MiscQualityPreset)i;
            master.MSAA = C4_MSAA_Manager.MSAAQuality.Off;
            setting.masterPresetList.Add(master);

            var resolution = ScriptableObject.CreateInstance<C4OverallResolutionPreset>();
            resolution.screenResolutionLerp_720to1080p = i / 7f;
            resolution.mainRTResolution = 0.8f + 0.2f * i / 7f;
            setting.overallResolutionPresetList.Add(resolution);

            var misc = ScriptableObject.CreateInstance<C4GraphicsSettingPreset>();
            misc.maxVertexPointLightCount = i < 2 ? 2 : i < 5 ? 4 : 8;
            misc.bloomQualityPreset = i >= 3 ? bloom : null;
            misc.allowRelyMainRTRender = i >= 3;
            misc.planarReflectionQualityPreset = i >= 5 ? planar : null;
            misc.depthBlockRenderOption = (C4DepthBlockRenderCommandBufferCaller.DepthBlockRenderOption)(i < 3 ? 0 : i < 5 ? 1 : 2);
            setting.overallGraphicsQualityPresetList.Add(misc);
        }
        return setting;
    }
}
