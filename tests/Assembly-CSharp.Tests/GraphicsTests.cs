using System;
using System.IO;
using System.Linq;
using CALDAREX;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Preset = C4_GraphicsSettingForPlayer.MasterQualityPreset;
using MSAA = C4_MSAA_Manager.MSAAQuality;

// G1-G10: the graphics layer as the 3D scenes hold it (Scenes.CameraRig + Scenes.Graphics), run
// through the engine's frames. The desktop stand-in device recommends Standard: 1553x874 (720 to
// 1080 lines at 3/7 of the 1920x1080 screen), main RT scale 0.8857, 30 FPS, MSAA off, bloom
// allowed, 4 point lights.
public class GraphicsTests
{
    static C4_GraphicsSettingForPlayer Setting;
    static Camera Cam;

    static C4GeneralPostProcessFramework Framework { get { return C4_PostProcessManager.Instance.postprocesFrameworkScript; } }
    static C4WSPostProcessMaterialControl PostMaterial { get { return C4_PostProcessManager.Instance.postprocessMaterialScript; } }
    static C4PlanarReflectionRender Planar { get { return C4PlanarReflectionRender.Instance; } }
    static C4BloomDepthRTRenderer Bloom { get { return C4BloomDepthRTRenderer.Instance; } }
    static C4DynamicResolutionManager DynRes { get { return C4DynamicResolutionManager.Instance; } }

    // A fresh install (empty data folder) playing a 3D scene with what build adds; one frame run.
    static void Play(Action<Camera> build = null)
    {
        if (Directory.Exists(TestGame.DataFolder))
            Directory.Delete(TestGame.DataFolder, true);
        Game.Setup(TestGame.DataFolder);
        EngineHost.RegisterScene("Graphics", () =>
        {
            Cam = Scenes.CameraRig().mainCamera;
            Setting = Scenes.Graphics(Cam);
            if (build != null)
                build(Cam);
        });
        Reload();
    }

    static void Reload()
    {
        SceneManager.LoadScene("Graphics");
        Game.Frames(1);
    }

    // The camera rig settles on its zoom (while it moves, the frame rate is forced to 60).
    static void Settle()
    {
        Game.Frames(40);
    }

    // The player's own choice, as the graphics page's custom preset sends it.
    static void Custom(MSAA msaa, int misc = 3, bool cap30 = true)
    {
        var preset = ScriptableObject.CreateInstance<C4MasterAbstractGraphicsSettingPreset>();
        preset.resolution = C4_GraphicsSettingForPlayer.OverallResolutionPreset.Standard;
        preset.miscQualityPreset = (C4_GraphicsSettingForPlayer.MiscQualityPreset)misc;
        preset.MSAA = msaa;
        preset.shouldCap30FPS = cap30;
        Setting.SetAndSaveToTargetQualityPresetByUI(Preset.Custom, preset);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // What the main camera renders into once the post-process stack has set it up (OnPreCull),
    // and the temporary render textures alive then.
    class RenderProbe : MonoBehaviour
    {
        public RenderTexture Target;
        public RenderTexture[] Live;

        void OnPreRender()
        {
            Target = GetComponent<Camera>().targetTexture;
            Live = EngineHost.TemporaryRenderTextures.ToArray();
        }
    }

    static RenderProbe Probe { get { return Cam.GetComponent<RenderProbe>(); } }

    static void AddProbe(Camera camera)
    {
        camera.gameObject.AddComponent<RenderProbe>();
    }

    // An effect on the bloom camera's bloom-only layer (a glow that comes and goes).
    static GameObject Glow()
    {
        var glow = new GameObject("Glow");
        glow.layer = Scenes.BloomOnlyLayer;
        glow.AddComponent<MeshRenderer>();
        return glow;
    }

    // ---- G1 ----

    // The graphics page as its prefab holds it (one toggle per master preset, named as the
    // presets), spawned by C4SpawnPrefab_GraphicsSettingForPlayer; each toggle calls
    // OnMasterPresetToggleTurnOn with its index, as the prefab's toggle events do.
    static void SettingPage(Camera camera)
    {
        var prefab = EngineHost.NewPrefab("GraphicsSettingUI");
        var ui = prefab.AddComponent<C4GraphicsSettingUIForPlayer>();
        var toggles = Enum.GetNames(typeof(Preset)).Select(n => Child(prefab, n).AddComponent<Toggle>()).ToArray();
        ui.fastestPresetToggle = toggles[0];
        ui.veryFastPresetToggle = toggles[1];
        ui.fastPresetToggle = toggles[2];
        ui.standardPresetToggle = toggles[3];
        ui.highPresetToggle = toggles[4];
        ui.veryHighPresetToggle = toggles[5];
        ui.highestPresetToggle = toggles[6];
        ui.realHighestPresetToggle = toggles[7];
        ui.customPresetToggle = toggles[8];
        ui.lockFPSToggle = Child(prefab, "LockFPS").AddComponent<Toggle>();
        ui.resolutionPresetSlider = Child(prefab, "Resolution").AddComponent<Slider>();
        ui.MSAAPresetSlider = Child(prefab, "MSAA").AddComponent<Slider>();
        ui.miscQualityPresetSlider = Child(prefab, "Misc").AddComponent<Slider>();
        ui.recommendTex = Child(prefab, "Recommended").AddComponent<Text>();
        ui.customPresetAreablackBlock = Child(prefab, "CustomBlock").AddComponent<Image>();
        ui.resetToDefaultButton = Child(prefab, "Reset").AddComponent<Button>();
        new GameObject("SettingPage").AddComponent<C4SpawnPrefab_GraphicsSettingForPlayer>().targetPrefabToSpawn = prefab;
    }

    const string Page = "SettingPage/GraphicsSettingUI(Clone)/";

    static C4GraphicsSettingUIForPlayer SettingUI()
    {
        var ui = UnityEngine.Object.FindObjectOfType<C4GraphicsSettingUIForPlayer>();
        var names = Enum.GetNames(typeof(Preset));
        for (int i = 0; i < names.Length; i++)
        {
            int index = i;
            ui.transform.Find(names[i]).GetComponent<Toggle>().onValueChanged.AddListener(on => ui.OnMasterPresetToggleTurnOn(index));
        }
        return ui;
    }

    static bool IsOn(string toggle)
    {
        return GameObject.Find("/" + Page + toggle).GetComponent<Toggle>().isOn;
    }

    // G1
    [Fact]
    public void FreshInstallAppliesTheRecommendedPresetAndThePlayersChoiceIsSavedAndReloaded()
    {
        Play(SettingPage);
        SettingUI();
        Settle();
        Assert.Equal(3, PlayerPrefs.GetInt("Graphics_MasterPreset"));
        Assert.Equal(new[] { 1553, 874 }, new[] { Screen.width, Screen.height });
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.True(IsOn("Standard"));
        Assert.False(GameObject.Find("/" + Page + "MSAA").GetComponent<Slider>().interactable);

        Assert.True(Game.Click(Page + "VeryHigh"));
        Assert.Equal(5, PlayerPrefs.GetInt("Graphics_MasterPreset"));
        Assert.Equal(new[] { 1736, 977 }, new[] { Screen.width, Screen.height });
        Assert.Equal(0.942857f, Framework.mainRTScale, 5);
        Assert.Equal(8, C4VertexPointLightManager.Instance.maximumVertexPointLightAllowed);
        Assert.True(Planar.allowRenderPlanarReflection);

        Reload();
        Assert.Equal(Preset.VeryHigh, Setting.GetCurrent_MasterQualityPreset());
        Assert.Equal(0.942857f, Framework.mainRTScale, 5);
        Assert.True(Planar.allowRenderPlanarReflection);
        Assert.True(IsOn("VeryHigh"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // G1: the recommended preset, a check at a time, the last match winning; the page's label
    // moves 85 per step from Standard.
    [Fact]
    public void RecommendedPresetFollowsTheDeviceLastMatchWinning()
    {
        var devices = new (GraphicsDeviceType type, int shader, int mem, int gfx, Preset expected)[]
        {
            (GraphicsDeviceType.Direct3D11, 50, 16384, 4096, Preset.Standard),
            (GraphicsDeviceType.Metal, 50, 4096, 1024, Preset.High),
            (GraphicsDeviceType.OpenGLES2, 30, 1024, 256, Preset.VeryFast),
            (GraphicsDeviceType.Vulkan, 45, 512, 256, Preset.VeryFast),
            (GraphicsDeviceType.Vulkan, 45, 2048, 128, Preset.VeryFast),
            (GraphicsDeviceType.Metal, 20, 4096, 1024, Preset.Fastest),
        };
        foreach (var d in devices)
        {
            Play(camera =>
            {
                EngineHost.Device(d.type, "GPU", d.shader, d.mem, d.gfx);
                SettingPage(camera);
            });
            Assert.Equal(d.expected, (Preset)PlayerPrefs.GetInt("Graphics_MasterPreset"));
            Assert.Equal(((int)d.expected - 3) * 85, GameObject.Find("/" + Page + "Recommended").transform.localPosition.x, 3);
        }
        Assert.Empty(EngineHost.Exceptions);
    }

    // G1: the custom preset from the page: MSAA x8 is taken as x4, a Mali GPU's x2 too, unlocking
    // the FPS gives 60, and the custom values come back in the next scene.
    [Fact]
    public void CustomPresetCoercesMsaaAndComesBackInTheNextScene()
    {
        Play(SettingPage);
        SettingUI();
        Settle();
        Assert.True(Game.Click(Page + "Custom"));
        Assert.True(GameObject.Find("/" + Page + "MSAA").GetComponent<Slider>().interactable);
        GameObject.Find("/" + Page + "MSAA").GetComponent<Slider>().value = 3;
        Assert.Equal(MSAA.X4, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Assert.Equal(4, PlayerPrefs.GetInt("Graphics_MSAA"));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(Game.Click(Page + "LockFPS"));
        Assert.Equal(60, Application.targetFrameRate);
        GameObject.Find("/" + Page + "Misc").GetComponent<Slider>().value = 6;

        Reload();
        Settle();
        Assert.Equal(Preset.Custom, Setting.GetCurrent_MasterQualityPreset());
        Assert.Equal(MSAA.X4, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(8, C4VertexPointLightManager.Instance.maximumVertexPointLightAllowed);

        Play(camera => EngineHost.Device(GraphicsDeviceType.Vulkan, "Mali-G72", 45, 4096, 1024));
        Custom(MSAA.X2);
        Assert.Equal(MSAA.X4, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Custom(MSAA.Off);
        Assert.Equal(MSAA.Off, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G2 ----

    // The developer panels as a debug canvas holds them (closed): the quality panel's dropdowns
    // and slider call its handlers, as their inspector events do.
    static void DeveloperPanels(Camera camera)
    {
        var panel = new GameObject("QualityPanel");
        panel.SetActive(false);
        var quality = panel.AddComponent<C4_SetUnityQualitySettingByUI>();
        quality.textureQuality = Child(panel, "TextureQuality").AddComponent<Dropdown>();
        quality.textureQuality.onValueChanged.AddListener(quality.SetTextureQuality);
        quality.anisotropicFiltering = Child(panel, "Anisotropic").AddComponent<Dropdown>();
        quality.anisotropicFiltering.onValueChanged.AddListener(quality.SetAnisotropicTexture);
        quality.antiAliasing = Child(panel, "AntiAliasing").AddComponent<Dropdown>();
        quality.antiAliasing.onValueChanged.AddListener(quality.SetAntiAliasing);
        quality.blendWeights = Child(panel, "BlendWeights").AddComponent<Dropdown>();
        quality.blendWeights.onValueChanged.AddListener(quality.SetBlendWeights);
        quality.lodBias = Child(panel, "LodBias").AddComponent<Slider>();
        quality.lodBias.onValueChanged.AddListener(quality.SetLodBias);
        panel.AddComponent<C4_SetPostProcessByUI>();
        panel.AddComponent<C4_SetVertexPointLightByUI>();
        panel.AddComponent<C4_SetResolution>();
    }

    static GameObject OpenPanel()
    {
        var panel = EngineHost.SceneRoots().First(go => go.name == "QualityPanel");
        panel.SetActive(true);
        Game.Frames(1);
        return panel;
    }

    static Dropdown Dropdown(string name)
    {
        return GameObject.Find("/QualityPanel/" + name).GetComponent<Dropdown>();
    }

    // G2
    [Fact]
    public void DeveloperPanelsShowTheCurrentSettingsAndChangeThem()
    {
        Play(DeveloperPanels);
        var panel = OpenPanel();
        Assert.Equal(0, Dropdown("AntiAliasing").value);
        Assert.Equal(0.3f, GameObject.Find("/QualityPanel/LodBias").GetComponent<Slider>().value, 5);

        Dropdown("AntiAliasing").value = 2;
        Dropdown("TextureQuality").value = 3;
        panel.GetComponent<C4_SetPostProcessByUI>().SetPlanarReflectionBufferRTDownSample(2.9f);
        panel.GetComponent<C4_SetVertexPointLightByUI>().SetVertexPointLightCount(5.7f);
        panel.GetComponent<C4_SetResolution>().SetResolution(2);
        Game.Frames(1);
        Assert.Equal(MSAA.X4, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Assert.Equal(4, Framework.MainRT.antiAliasing);
        Assert.Equal(100, QualitySettings.masterTextureLimit);
        Assert.Equal(2, Planar.planarReflectionDownSample);
        Assert.Equal(5, C4VertexPointLightManager.Instance.maximumVertexPointLightAllowed);
        Assert.Equal(new[] { 1278, 719 }, new[] { Screen.width, Screen.height });
        Assert.Empty(EngineHost.Exceptions);
    }

    // G2: the blend-weights dropdown writes bone count 2^index; opening the panel shows the
    // current count at its index and keeps it (one bone from the presets, four as the battle
    // result forces).
    [Fact]
    public void OpeningTheQualityPanelKeepsTheSkinningBoneCount()
    {
        Play(DeveloperPanels);
        Assert.Equal(BlendWeights.OneBone, QualitySettings.blendWeights);
        OpenPanel();
        Assert.Equal(BlendWeights.OneBone, QualitySettings.blendWeights);

        Play(DeveloperPanels);
        Setting.ShouldForceHighestBoneCountForSkinninfBlendWeight = true;
        Custom(MSAA.Off);
        Assert.Equal(BlendWeights.FourBones, QualitySettings.blendWeights);
        OpenPanel();
        Assert.Equal(2, Dropdown("BlendWeights").value);
        Assert.Equal(BlendWeights.FourBones, QualitySettings.blendWeights);
        Dropdown("BlendWeights").value = 1;
        Assert.Equal(BlendWeights.TwoBones, QualitySettings.blendWeights);
    }

    // ---- G3 ----

    static void MoveCamera(Vector3 step, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            CB_Camera.Instance.MoveCenterPoint(CB_Camera.Instance.transform.position + step);
            Game.Frames(1);
        }
    }

    // G3
    [Fact]
    public void MovingCameraGets60FpsAndEveryReflectionFrame()
    {
        Play();
        Settle();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(Planar.shouldSkipFrameNow);

        MoveCamera(new Vector3(0.05f, 0, 0), 3);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(Planar.shouldSkipFrameNow);

        Game.Frames(1);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(Planar.shouldSkipFrameNow);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G3: dragging with the left button asks for 60 FPS (reflection still skips frames), moving
    // the mouse alone or a drift under 0.1 units a second does not; the lottery's flag always does.
    [Fact]
    public void DragDriftAndTheAlwaysFlagDecideTheFrameRate()
    {
        Play();
        Settle();
        EngineHost.MouseButton(0, true);
        for (int i = 1; i <= 3; i++)
        {
            EngineHost.MousePosition = new Vector3(500 + 20 * i, 400, 0);
            Game.Frames(1);
        }
        Assert.Equal(60, Application.targetFrameRate);
        Assert.True(Planar.shouldSkipFrameNow);

        EngineHost.MouseButton(0, false);
        for (int i = 1; i <= 3; i++)
        {
            EngineHost.MousePosition = new Vector3(600 + 20 * i, 400, 0);
            Game.Frames(1);
        }
        Assert.Equal(30, Application.targetFrameRate);

        MoveCamera(new Vector3(0.001f, 0, 0), 3);
        Assert.Equal(30, Application.targetFrameRate);

        C4_Force60FpsWhenNeeded.Instance.shouldForceAlways60FPS = true;
        Game.Frames(1);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G4 ----

    // G4
    [Fact]
    public void PerSceneSettingReachesTheManagers()
    {
        var setting = ScriptableObject.CreateInstance<C4PerSceneSettingScriptableObject>();
        setting.fogColor = Color.blue;
        setting.fogEnd = 20;
        setting.UE4_bloomIntensity = 2;
        setting.UE4_upsampleAddFactorFromLessBlurrySource = 2;
        setting.UE4_upsampleAddFactorTintColorFromLessBlurrySource = new Color(1, 0.5f, 0.25f, 1);
        setting.needThersholdExtractionFromMainRT = true;
        setting.alwaysNeedPlanarReflection = true;
        setting.planarReflectionWorldY = -0.5f;
        setting.globalPointLightIntensityMultiplier = 0.5f;
        setting.dynamicResolutionFinalMultiplierX = 0.8f;
        setting.enableCharLOD = false;
        Play(camera => new GameObject("PerSceneSetting").AddComponent<C4PerSceneSettingManager>().sceneSetting = setting);
        Game.Frames(1);

        var envi = C4_EnviromentGraphicsManager.Instance;
        Assert.Equal(new object[] { Color.blue, 20f }, new object[] { envi.globalFogColor, envi.globalFogEnd });
        Assert.Equal(2, Bloom.bloomIntensity);
        Assert.Equal(new Color(2, 1, 0.5f, 2), Bloom.UE4_upsampleAddFactorColorFromLessBlurrySource);
        Assert.True(Bloom.shouldRenderLDR_Extraction_IgnoreQualitySetting);
        Assert.True(Planar.sceneNeedPlanarReflection);
        Assert.Equal(-0.5f, Planar.planarWorldYSetting.flipAlongTargetWorldYHeight);
        Assert.Equal(0.5f, C4VertexPointLightManager.Instance.globalPointLightMultiplier);
        Assert.Equal(0.8f, DynRes.dynamicResolutionFinalMultiplierX);
        Assert.False(C4_CharGraphicsManager.Instance.enableCharLOD);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G5 ----

    // An effect whose particle system starts a radial blur (quality x7, 1 s) at the camera's
    // target, as the battle's effects do.
    static ParticleSystem RadialBlurEffect()
    {
        var effect = new GameObject("RadialBlurEffect");
        var particles = effect.AddComponent<ParticleSystem>();
        effect.AddComponent<C4RadialBlurCaller>();
        return particles;
    }

    // G5
    [Fact]
    public void RadialBlurEffectTurnsThePostProcessOnForItsDuration()
    {
        Play(AddProbe);
        var effect = RadialBlurEffect();
        Settle();
        Assert.Null(Probe.Target);
        Assert.Empty(Probe.Live);

        effect.Play();
        Game.Frames(10);
        RenderTexture mainRT = Probe.Target;
        Assert.Equal(new[] { 1375, 774 }, new[] { mainRT.width, mainRT.height });
        Assert.Equal(RenderTextureFormat.RGB565, mainRT.format);
        Assert.Equal(FilterMode.Bilinear, mainRT.filterMode);
        Assert.Equal(new[] { mainRT }, Probe.Live);
        Assert.True(PostMaterial.Mat.IsKeywordEnabled("_RadialBlur2")); // x7 capped to the preset's x2
        Vector4 param = PostMaterial.Mat.GetVector("_RadialBlurParam");
        Assert.Equal(0.25f, param.x, 3); // the screen centre, times the dynamic resolution floor 0.5
        Assert.Equal(0.25f, param.y, 3);
        Assert.Equal(1553f / 874f, param.w, 4);
        Assert.False(Framework.shouldZPrePass2DUIArea);
        Assert.Empty(EngineHost.TemporaryRenderTextures);

        Game.Frames(60);
        Assert.False(PostMaterial.Mat.IsKeywordEnabled("_RadialBlur2"));
        Assert.True(Framework.shouldZPrePass2DUIArea);
        Assert.Null(Probe.Target);
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G5: every temporary render texture of a frame is released by its end: the bloom buffers
    // also when the post process is switched off, and the main RT copy an effect samples, in both
    // its fast and slow paths.
    [Fact]
    public void TemporaryRenderTexturesAreReleasedEachFrame()
    {
        Play(AddProbe);
        Glow();
        C4_PostProcessManager.Instance.ToggleWholePostProcess(false);
        Game.Frames(3);
        Assert.Null(Probe.Target);
        Assert.Empty(EngineHost.TemporaryRenderTextures);

        C4_PostProcessManager.Instance.ToggleWholePostProcess(true);
        var effect = new GameObject("Distortion");
        effect.AddComponent<MeshRenderer>();
        effect.AddComponent<C4RelyPreDataRenderer>();
        Game.Frames(1);
        Assert.True(Shader.IsKeywordEnabled("MainRTCopyExist"));
        var copy = (RenderTexture)Shader.GetGlobalTexture("_C4ScreenTexture");
        Assert.Equal(new[] { Probe.Target.width / 2, Probe.Target.height / 2 }, new[] { copy.width, copy.height });
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        Framework.fastIgnoreDepthRenderLast = false;
        Game.Frames(1);
        Assert.Equal(Probe.Target, Framework.relyMainRTCopyCamera.targetTexture);
        Assert.Empty(EngineHost.TemporaryRenderTextures);

        UnityEngine.Object.Destroy(effect);
        Game.Frames(1);
        Assert.False(Shader.IsKeywordEnabled("MainRTCopyExist"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // G5: four shock-wave slots; a fifth wave stops the oldest running one (here the second,
    // after the first ended on its own), and the live waves are packed to the front for the
    // shader with the keyword for their count.
    [Fact]
    public void ShockWaveAllocatorStopsTheOldestRunningWave()
    {
        Play();
        Func<float, float, C4WSPostProcessMaterialControl.ShockWaveDataSet> wave = (intensity, duration) => new C4WSPostProcessMaterialControl.ShockWaveDataSet
        {
            intensityCurve = AnimationCurve.Linear(0, 1, 1, 1),
            radiusCurve = AnimationCurve.Linear(0, 1, 1, 1),
            widthCurve = AnimationCurve.Linear(0, 1, 1, 1),
            duration = duration,
            intensity = intensity,
            size = 1,
            width = 1,
        };
        Func<float[]> live = () => PostMaterial.Mat.GetVectorArray("_distortionParam").Select(p => p.x).ToArray();
        var manager = C4_PostProcessManager.Instance;
        manager.CreateScreenSpaceVertexShockWave(Vector3.zero, wave(1, 0.1f));
        Game.Frames(1);
        Assert.True(PostMaterial.Mat.IsKeywordEnabled("_VertexShockWaveDistortion"));
        for (int i = 2; i <= 4; i++)
            manager.CreateScreenSpaceVertexShockWave(Vector3.zero, wave(i, 2));
        Game.Frames(1);
        Assert.Equal(new float[] { 1, 2, 3, 4 }, live());
        Assert.True(PostMaterial.Mat.IsKeywordEnabled("_VertexShockWaveDistortion4"));
        Game.Frames(10); // the first wave ends

        manager.CreateScreenSpaceVertexShockWave(Vector3.zero, wave(5, 2));
        Game.Frames(1);
        manager.CreateScreenSpaceVertexShockWave(Vector3.zero, wave(6, 2));
        Game.Frames(1);
        Assert.Equal(new float[] { 5, 6, 3, 4 }, live());
        Assert.Empty(EngineHost.Exceptions);
    }
}
