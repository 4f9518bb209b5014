// The graphics objects the 3D scenes hold (Lobby, battles, lottery pages, BattleResult): the camera rig, the post-process stack on the main camera, the graphics managers and the player's graphics setting with its presets.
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
        return rig;
    }

    // The post-process stack on the scene's main camera (the scene also holds a CB_Camera), the
    // graphics managers, and last the player's graphics setting, whose Awake applies the saved
    // (or recommended) preset to all of them.
    public static C4_GraphicsSettingForPlayer Graphics(Camera mainCamera)
    {
        GameObject go = mainCamera.gameObject;
        var material = go.AddComponent<C4WSPostProcessMaterialControl>();
        material.shader = Shader.Find("PostProcess");
        var mesh = go.AddComponent<C4PostProcessScreenAlignedPlane>();
        var framework = go.AddComponent<C4GeneralPostProcessFramework>();
        framework.camera2DUIClone = ManualCamera(go, "2DUIClone");
        framework.relyMainRTCopyCamera = ManualCamera(go, "RelyMainRTCopy");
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

        var graphics = new GameObject("Graphics");
        graphics.AddComponent<C4_MSAA_Manager>();
        graphics.AddComponent<C4DynamicResolutionManager>().cameras = new List<Camera> { mainCamera };
        graphics.AddComponent<C4BloomDepthMainRTCopy_CullingManager>();
        graphics.AddComponent<C4VertexPointLightManager>();
        graphics.AddComponent<C4DepthBlockRenderCommandBufferCaller>();
        graphics.AddComponent<C4_EnviromentGraphicsManager>();
        graphics.AddComponent<C4_CharGraphicsManager>();
        IdentityLut(graphics.AddComponent<C4_3DLUTResources>());
        graphics.AddComponent<C4_Force60FpsWhenNeeded>();
        var mask = Child(graphics, "ScreenSpaceSpriteMask");
        mask.AddComponent<SpriteRenderer>();
        mask.AddComponent<C4ScreebSpaceSpriteMaskController>();
        return GraphicsSettingForPlayer(graphics);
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
