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

// G1-G10: the graphics layer as the 3D scenes hold it (a CB_Camera rig + Scenes.Graphics; G4 and
// G10 in the lobby and the first stage's field), run through the engine's frames. The desktop stand-in device recommends Standard: 1553x874 (720 to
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

    // The game started (a fresh install unless told otherwise) at a 3D scene holding what build
    // adds; one frame run.
    static void Play(Action<Camera> build = null, bool fresh = true)
    {
        if (fresh && Directory.Exists(TestGame.DataFolder))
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

    // The battle's opening camera move ends.
    static void SettleBattle()
    {
        Game.Frames(200);
    }

    // The player's own choice, as the graphics page's custom preset sends it.
    static void Custom(MSAA msaa, int misc = 3)
    {
        var preset = ScriptableObject.CreateInstance<C4MasterAbstractGraphicsSettingPreset>();
        preset.resolution = C4_GraphicsSettingForPlayer.OverallResolutionPreset.Standard;
        preset.miscQualityPreset = (C4_GraphicsSettingForPlayer.MiscQualityPreset)misc;
        preset.MSAA = msaa;
        Setting.SetAndSaveToTargetQualityPresetByUI(Preset.Custom, preset);
    }

    // What the main camera renders into once the post-process stack has set it up (OnPreCull),
    // its viewport and the temporary render textures alive then; Seen runs then too.
    class RenderProbe : MonoBehaviour
    {
        public RenderTexture Target;
        public RenderTexture[] Live;
        public Rect Rect;
        public Action Seen;

        void OnPreRender()
        {
            Target = GetComponent<Camera>().targetTexture;
            Live = EngineHost.TemporaryRenderTextures.ToArray();
            Rect = GetComponent<Camera>().rect;
            if (Seen != null)
                Seen();
        }
    }

    static RenderProbe Probe { get { return Cam.GetComponent<RenderProbe>(); } }

    static void AddProbe(Camera camera)
    {
        camera.gameObject.AddComponent<RenderProbe>();
    }

    // ---- G1 ----

    // The first stage's battle as the editor plays it (on a fresh install unless told otherwise;
    // before a fresh install, setup may set the device).
    static void Battle(Action setup = null, bool fresh = true)
    {
        if (fresh && Directory.Exists(TestGame.DataFolder))
            Directory.Delete(TestGame.DataFolder, true);
        Game.Setup(TestGame.DataFolder);
        if (setup != null)
            setup();
        SceneManager.LoadScene("Battle_c00");
        Game.Frames(1);
        Setting = C4_GraphicsSettingForPlayer.Instance;
    }

    // The battle's pause menu opened and its Graphics button pressed: the graphics debugger shows
    // its first page, the player's settings page (spawned, started in the next frame).
    static void OpenGraphics()
    {
        Assert.True(Game.Click(TestGame.BattleUI + "PauseMenu/PauseBtn"));
        Assert.True(Game.Click(TestGame.BattleUI + "PauseMenu/Wrap/Graphics"));
        Game.Frames(1);
    }

    const string Page = TestGame.BattleUI + "PauseMenu/GraphicsSettingDebugger/Pages/SettingPage/GraphicsSettingUI(Clone)/";

    static T OnPage<T>(string path) where T : Component
    {
        return GameObject.Find("/" + Page + path).GetComponent<T>();
    }

    static bool IsOn(string toggle)
    {
        return OnPage<Toggle>(toggle).isOn;
    }

    // G1: the recommended preset on a fresh install; VeryHigh picked on the battle's page in a
    // later scene of the session (the screen then at Standard's 874 lines) gets its full size;
    // the choice comes back in the next session.
    [Fact]
    public void FreshInstallAppliesTheRecommendedPresetAndThePlayersChoiceIsSavedAndReloaded()
    {
        Battle();
        SettleBattle();
        Assert.Equal(3, PlayerPrefs.GetInt("Graphics_MasterPreset"));
        Assert.Equal(new[] { 1553, 874 }, new[] { Screen.width, Screen.height });
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);

        CGlobalManager.Battle.load("_Stage_c00s01n");
        SettleBattle();
        OpenGraphics();
        Assert.True(IsOn("Standard"));
        Assert.False(OnPage<Slider>("MSAA").interactable);
        Assert.True(Game.Click(Page + "VeryHigh"));
        Assert.False(IsOn("Standard")); // the presets' toggles are one group
        Assert.Equal(5, PlayerPrefs.GetInt("Graphics_MasterPreset"));
        Assert.Equal(new[] { 1736, 977 }, new[] { Screen.width, Screen.height });
        Assert.Equal(0.942857f, Framework.mainRTScale, 5);
        Assert.Equal(8, C4VertexPointLightManager.Instance.maximumVertexPointLightAllowed);
        Assert.True(Planar.allowRenderPlanarReflection);

        Battle(fresh: false); // the next session
        Assert.Equal(Preset.VeryHigh, Setting.GetCurrent_MasterQualityPreset());
        Assert.Equal(new[] { 1736, 977 }, new[] { Screen.width, Screen.height });
        Assert.Equal(0.942857f, Framework.mainRTScale, 5);
        Assert.True(Planar.allowRenderPlanarReflection);
        OpenGraphics();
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
            Battle(() => EngineHost.Device(d.type, "GPU", d.shader, d.mem, d.gfx));
            OpenGraphics();
            Assert.Equal(d.expected, (Preset)PlayerPrefs.GetInt("Graphics_MasterPreset"));
            Assert.Equal(((int)d.expected - 3) * 85, OnPage<Text>("Recommended").transform.localPosition.x, 3);
        }
        Assert.Empty(EngineHost.Exceptions);
    }

    // G1: the custom preset from the page: MSAA x8 is taken as x4, a Mali GPU's x2 too, unlocking
    // the FPS gives 60, and the custom values come back in the next scene.
    [Fact]
    public void CustomPresetCoercesMsaaAndComesBackInTheNextScene()
    {
        Battle();
        SettleBattle();
        OpenGraphics();
        Assert.True(Game.Click(Page + "Custom"));
        Assert.True(OnPage<Slider>("MSAA").interactable);
        OnPage<Slider>("MSAA").value = 3;
        Assert.Equal(MSAA.X4, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Assert.Equal(4, PlayerPrefs.GetInt("Graphics_MSAA"));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(Game.Click(Page + "LockFPS"));
        Assert.Equal(60, Application.targetFrameRate);
        OnPage<Slider>("Misc").value = 6;

        SceneManager.LoadScene("Battle_c00");
        Game.Frames(1);
        Setting = C4_GraphicsSettingForPlayer.Instance;
        SettleBattle();
        Assert.Equal(Preset.Custom, Setting.GetCurrent_MasterQualityPreset());
        Assert.Equal(MSAA.X4, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(8, C4VertexPointLightManager.Instance.maximumVertexPointLightAllowed);

        Battle(() => EngineHost.Device(GraphicsDeviceType.Vulkan, "Mali-G72", 45, 4096, 1024));
        OpenGraphics();
        Assert.True(Game.Click(Page + "Custom"));
        OnPage<Slider>("MSAA").value = 1;
        Assert.Equal(MSAA.X4, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        OnPage<Slider>("MSAA").value = 0;
        Assert.Equal(MSAA.Off, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G2 ----

    const string Panels = TestGame.BattleUI + "PauseMenu/GraphicsSettingDebugger/Pages/";

    // The debugger's page switch (its own button, 400 px from the right edge, 30 to 80 px from
    // the top): the next page, after the last the first.
    static void SwitchPage()
    {
        Game.ClickAt(Screen.width - 300, Screen.height - 50);
        Game.Frames(1); // the panels' Start
    }

    static T Panel<T>(string path) where T : Component
    {
        return GameObject.Find("/" + Panels + path).GetComponent<T>();
    }

    // G2: the developer panels, on the pages after the player's: they show the current settings,
    // their controls change what they name; the counter button adds the FPS counter; the switch
    // comes back to the player's page.
    [Fact]
    public void DeveloperPanelsShowTheCurrentSettingsAndChangeThem()
    {
        Battle();
        OpenGraphics();
        SwitchPage();
        Assert.Null(GameObject.Find("/" + Panels + "SettingPage"));
        Assert.Equal(0, Panel<Dropdown>("Quality/AntiAliasing").value);
        Assert.Equal(0.3f, Panel<Slider>("Quality/LodBias").value, 5);

        Panel<Dropdown>("Quality/AntiAliasing").value = 2;
        Panel<Dropdown>("Quality/TextureQuality").value = 3;
        Panel<Slider>("PostProcess/SetPlanarReflectionBufferRTDownSample").value = 2.9f;
        Panel<Slider>("VertexPointLight/Count").value = 5.7f;
        Panel<Dropdown>("Resolution/Size").value = 2;
        Game.Frames(1);
        Assert.Equal(MSAA.X4, C4_MSAA_Manager.Instance.MSAAQualitySetting);
        Assert.Equal(4, Framework.MainRT.antiAliasing);
        Assert.Equal(100, QualitySettings.masterTextureLimit);
        Assert.Equal(2, Planar.planarReflectionDownSample);
        Assert.Equal(5, C4VertexPointLightManager.Instance.maximumVertexPointLightAllowed);
        Assert.Equal(new[] { 1278, 719 }, new[] { Screen.width, Screen.height });

        SwitchPage();
        Assert.True(C4_CharGraphicsManager.Instance.RenderOutline);
        Assert.True(Game.Click(Panels + "Character/RenderOutline"));
        Assert.False(C4_CharGraphicsManager.Instance.RenderOutline);
        Assert.True(Game.Click(Panels + "FPS/AddCounter"));
        Assert.NotNull(GameObject.Find("/Advanced FPS Counter"));
        SwitchPage();
        Assert.True(IsOn("Standard"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // G2: the blend-weights dropdown writes bone count 2^index; opening the panel shows the
    // current count at its index and keeps it (one bone from the presets, four as the battle
    // result forces).
    [Fact]
    public void OpeningTheQualityPanelKeepsTheSkinningBoneCount()
    {
        Battle();
        Assert.Equal(BlendWeights.OneBone, QualitySettings.blendWeights);
        OpenGraphics();
        SwitchPage();
        Assert.Equal(BlendWeights.OneBone, QualitySettings.blendWeights);

        Battle();
        Setting.ShouldForceHighestBoneCountForSkinninfBlendWeight = true;
        Custom(MSAA.Off);
        Assert.Equal(BlendWeights.FourBones, QualitySettings.blendWeights);
        OpenGraphics();
        SwitchPage();
        Assert.Equal(2, Panel<Dropdown>("Quality/BlendWeights").value);
        Assert.Equal(BlendWeights.FourBones, QualitySettings.blendWeights);
        Panel<Dropdown>("Quality/BlendWeights").value = 1;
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

    // G4: the lobby's own setting (the store's) reaches the managers: its warm fog, the bloom
    // (its tint times the add factors 2 and 1.5, extraction from the main RT), the floor's planar
    // reflection, the point-light and resolution multipliers.
    [Fact]
    public void PerSceneSettingReachesTheManagers()
    {
        TestGame.Play("Lobby");
        Game.Frames(1);

        var envi = C4_EnviromentGraphicsManager.Instance;
        Assert.Equal(new object[] { new Color(0.3f, 0.22f, 0.16f), 30f }, new object[] { envi.globalFogColor, envi.globalFogEnd });
        Assert.Equal(1.25f, Bloom.bloomIntensity);
        Assert.Equal(new Color(2, 1.7f, 1.4f, 2), Bloom.UE4_upsampleAddFactorColorFromLessBlurrySource);
        Assert.True(new Color(1.5f, 1.275f, 1.05f, 1.5f) == Bloom.UE4_upsampleAddFactorColorFromMoreBlurrySource);
        Assert.True(Bloom.sceneNeedExtractFromMainRTIntoBloomBuffer);
        Assert.True(Planar.sceneNeedPlanarReflection);
        Assert.Equal(1.2f, C4VertexPointLightManager.Instance.globalPointLightMultiplier);
        Assert.Equal(0.9f, DynRes.dynamicResolutionFinalMultiplierX);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G5 ----

    // G5: the wand's bolt strikes (the animated stage, its card's action animation): its impact's
    // particles start a radial blur at the target (x7 capped to the preset's x2), a shock wave and
    // a short slow motion; the post process draws into the main RT while they run, back to the
    // screen's target once they (and the hit's glowing number) are gone, also when another blur
    // replaced the first.
    [Fact]
    public void WandImpactTurnsThePostProcessOnForItsEffects()
    {
        GraphicsComponentTests.AnimatedStageTurn("_Unit_c0004");
        Cam = CB_Camera.Instance.mainCamera;
        AddProbe(Cam);
        Game.Frames(1);
        Assert.Equal("FrameBufferWrapperRT", Probe.Target.name);

        GraphicsComponentTests.PlayCard("_Card_wd001v1", GraphicsComponentTests.Enemies()[0]);
        for (int i = 0; i < 120 && !PostMaterial.Mat.IsKeywordEnabled("_RadialBlur2"); i++)
            Game.Frames(1);
        Game.Frames(1);
        RenderTexture mainRT = Probe.Target;
        Assert.Equal(new[] { 1375, 774 }, new[] { mainRT.width, mainRT.height });
        Assert.Equal(RenderTextureFormat.RGB565, mainRT.format);
        Assert.Equal(FilterMode.Bilinear, mainRT.filterMode);
        Assert.True(PostMaterial.Mat.IsKeywordEnabled("_RadialBlur2")); // x7 capped to the preset's x2
        Assert.True(PostMaterial.Mat.IsKeywordEnabled("_VertexShockWaveDistortion"));
        Assert.Equal(1553f / 874f, PostMaterial.Mat.GetVector("_RadialBlurParam").w, 4);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        // A new blur replaces the running one; the UI's Z pre-pass still comes back at the end.
        PostMaterial.CreateRadialBlur(Vector3.zero, new C4WSPostProcessMaterialControl.RadialBlurDataSet
        {
            quality = C4WSPostProcessMaterialControl.RadialBlurQuality.x2,
            intensityCurve = AnimationCurve.Linear(0, 1, 1, 1),
            duration = 1,
        });

        Game.Frames(180);
        Assert.True(C4_PostProcessManager.Instance.postprocesFrameworkScript.shouldZPrePass2DUIArea);
        Assert.False(PostMaterial.Mat.IsKeywordEnabled("_RadialBlur2"));
        Assert.False(PostMaterial.Mat.IsKeywordEnabled("_VertexShockWaveDistortion"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("FrameBufferWrapperRT", Probe.Target.name);
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G5: every temporary render texture of a frame is released by its end, with the battle's
    // victory shown: the bloom buffers its burst glows into also while the post process is
    // switched off, and the main RT copy its shimmer samples, in both its fast and slow paths;
    // while no copy exists the shimmer draws plain on its own layer, with one it samples it on the
    // NeedScreenRenderTexture layer.
    [Fact]
    public void TemporaryRenderTexturesAreReleasedEachFrame()
    {
        TestGame.Play("Battle_c00");
        GraphicsComponentTests.Turn("_Unit_c0001");
        Cam = CB_Camera.Instance.mainCamera;
        AddProbe(Cam);
        C4_PostProcessManager.Instance.ToggleWholePostProcess(false);
        // The banner shown as the win shows it first.
        CBUI_Manager.Instance.reference.Victory.gameObject.SetActive(true);
        Game.Frames(3);
        Assert.True(C4BloomDepthMainRTCopy_CullingManager.Instance.ReallyNeed_renderAnyActualBloomObject);
        Assert.Equal("FrameBufferWrapperRT", Probe.Target.name);
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        var shimmer = CBUI_Manager.Instance.reference.Victory.transform.Find("Shimmer").GetComponent<MeshRenderer>();
        Assert.Equal(0, shimmer.gameObject.layer);
        Assert.Equal("IxriTro/_WeaponStoreCore/Effect/AlphaBlend", shimmer.material.shader.name);

        C4_PostProcessManager.Instance.ToggleWholePostProcess(true);
        Game.Frames(1);
        Assert.True(Shader.IsKeywordEnabled("MainRTCopyExist"));
        var copy = (RenderTexture)Shader.GetGlobalTexture("_C4ScreenTexture");
        Assert.Equal(new[] { Probe.Target.width / 2, Probe.Target.height / 2 }, new[] { copy.width, copy.height });
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        Framework.fastIgnoreDepthRenderLast = false;
        Game.Frames(1);
        Assert.Equal(Probe.Target, Framework.relyMainRTCopyCamera.targetTexture);
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        Assert.Equal(8, shimmer.gameObject.layer);
        Assert.Equal("IxriTro/_WeaponStoreCore/Effect/HeatDistortion", shimmer.material.shader.name);

        C4_PostProcessManager.Instance.ToggleWholePostProcess(false);
        Game.Frames(2);
        Assert.False(Shader.IsKeywordEnabled("MainRTCopyExist"));
        Assert.Equal(0, shimmer.gameObject.layer);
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

    // ---- G6 ----

    // The character reveal of one drawn unit, as the lobby's draw leaves it (from the title's
    // scene, with a fresh install), until the slip waits for its tap.
    static C4CharacterLotteryMasterController Reveal(string unit)
    {
        TestGame.Play("Title");
        var param = CGlobalManager.Lottery.param;
        param.LotteryType = CGlobalManager.CLotteryScene.Param.ELotteryType.CHARACTER;
        param.Items.Clear();
        param.Items.Add(new CGlobalManager.CLotteryScene.Param.LotteryItem { ItemId = unit });
        SceneManager.LoadScene("LotteryCharacterPage");
        Game.Frames(1);
        Setting = C4_GraphicsSettingForPlayer.Instance;
        Cam = Camera.main;
        AddProbe(Cam);
        Assert.True(Game.Click("CharacterLottery/fullScreenClickReceiver"));
        for (int i = 0; i < 600 && !Game.Screen().Contains("CharacterLottery/clickCVNoticeGO"); i++)
            Game.Frames(1);
        return C4CharacterLotteryMasterController.Instance;
    }

    // G6: the reveal's effect glows (its particles on the bloom-only layer): the bloom renders its
    // buffers while it shows.
    [Fact]
    public void GlowingEffectRendersTheBloomBuffers()
    {
        Reveal("_Unit_c0007");
        Assert.False(Bloom.final_isAnyBloomPartNeeded());
        Assert.True(Game.Click("CharacterLottery/fullScreenClickReceiver"));
        Game.Frames(6);
        Assert.True(Bloom.final_isAnyBloomPartNeeded());
        RenderTexture raw = Bloom.RawBloomBufferRT; // (1280 x 1553/874 / (16/9), 720) >> 2
        Assert.Equal(new[] { 319, 180, 16 }, new[] { raw.width, raw.height, raw.depth });
        Assert.Equal(RenderTextureFormat.ARGB4444, raw.format);
        Assert.True(PostMaterial.Mat.IsKeywordEnabled("_ScreenBlendBloom"));
        var glow = PostMaterial.Mat.GetTexture("_BlurryGlowTex"); // 160x90 halved 4 times, doubled 3
        Assert.Equal(new[] { 80, 48 }, new[] { glow.width, glow.height });
        Assert.NotNull(Probe.Target);
        // The reveal keeps the full resolution (no dynamic resolution, so no bloom factor).
        Assert.Equal(1f, DynRes.XScale, 5);
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G6: what needs bloom, at the top rarity's reveal with the effect behind it switched off:
    // its stars (a glow tag, with a bloom fallback) count only when the preset allows bloom for
    // such objects alone, as an occluder never; the scene's extraction from the main RT when the
    // preset allows it or the scene forces it; nothing in a preset without bloom. The stars use
    // their fallback while nothing glows.
    [Fact]
    public void BloomFollowsWhatNeedsIt()
    {
        var show = Reveal("_Unit_c0029");
        show.ShouldShowEffectBehindCharSprite = false;
        Assert.True(Game.Click("CharacterLottery/fullScreenClickReceiver"));
        Game.Frames(2);
        var stars = show.Rarity5Star.GetComponent<C4Bloom_AdditionalRenderToBloomBuffer>();
        Assert.False(Bloom.final_isAnyBloomPartNeeded());
        Assert.Equal("IxriTro/_WeaponStoreCore/Effect/Sprite", show.Rarity5Star.material.shader.name);

        Bloom.allowBloomRenderEvenOnlyUnlimitedTimeBloomObjectExist = true;
        Game.Frames(2);
        Assert.True(Bloom.final_isBloomNeededToOutputWhenFinalBlit());
        Assert.Equal("IxriTro/_WeaponStoreCore/Effect/SpriteGlow", show.Rarity5Star.material.shader.name);
        stars.type = C4Bloom_AdditionalRenderToBloomBuffer.Type.TransparentOcculder;
        Game.Frames(1);
        Assert.False(Bloom.final_isAnyBloomPartNeeded());

        Bloom.sceneNeedExtractFromMainRTIntoBloomBuffer = true;
        Game.Frames(1);
        Assert.False(Bloom.final_isAnyBloomPartNeeded()); // the preset allows no extraction
        Bloom.forceCurrentSceneToAlwaysRenderLDRExtractionIfBloomIsAllowed = true;
        Bloom.rawBloomRTForceRGBA32 = true;
        Game.Frames(1);
        Assert.True(Bloom.final_isBloomNeededToOutputWhenFinalBlit());
        Assert.Equal(RenderTextureFormat.ARGB32, Bloom.RawBloomBufferRT.format);

        Setting.SetAndSaveToTargetQualityPresetByUI(Preset.Fast, null);
        Game.Frames(1);
        Assert.False(Bloom.final_isAnyBloomPartNeeded());
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G7 ----

    // G7: the player's custom MSAA x4 from the battle's page goes to the main RT, not the frame
    // buffer; back in the lobby (the pause menu's restart), the unit detail's 3D view wraps the
    // frame buffer in a 4x texture of the screen's size: one at most is alive, also while the
    // page's blur keeps the camera off, and none once the page is left.
    [Fact]
    public void MsaaGoesToTheMainRTAndTheUnitDetailViewWrapsTheFrameBuffer()
    {
        Battle();
        QualitySettings.antiAliasing = 8;
        OpenGraphics();
        Assert.True(Game.Click(Page + "Custom"));
        OnPage<Slider>("MSAA").value = 2;
        Game.Frames(1);
        Assert.Equal(C4GeneralPostProcessFramework.RTAA.x4, Framework.RenderTextureAntiAliasing);
        Assert.Equal(4, Framework.MainRT.antiAliasing);
        Assert.Equal(0, QualitySettings.antiAliasing);

        Assert.True(Game.Click(TestGame.BattleUI + "PauseMenu/PauseBtn"));
        Assert.True(Game.Click(TestGame.BattleUI + "PauseMenu/Wrap/Restart"));
        Game.Frames(120);
        foreach (string button in new[] { "Lobby/BottomMenu/_tab/Contents0/_teamBtn", "Lobby/TeamPage/Main/CharListBtn",
            "Lobby/TeamPage/UnitListPage/unitSelectTrs/UnitSelectPage/UnitItems0/Button", "Lobby/TeamPage/UnitListPage/UnitDetail/Show3D" })
            Assert.True(Game.Click(button), button);
        var wrappers = new RenderTexture[0];
        for (int i = 0; i < 90; i++)
        {
            Game.Frames(1);
            var live = EngineHost.TemporaryRenderTextures.Where(rt => rt.name == "FrameBufferWrapperRT").ToArray();
            Assert.True(live.Length <= 1);
            wrappers = wrappers.Concat(live).ToArray();
        }
        Assert.Equal(new[] { 1553, 874, 4 }, new[] { wrappers[0].width, wrappers[0].height, wrappers[0].antiAliasing });
        Assert.True(Game.Click("Lobby/TopMenu/_homeBtn"));
        Game.Frames(60);
        Assert.Empty(EngineHost.TemporaryRenderTextures);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G7: the decision table (any quality but off turns the post process on): the main RT's
    // samples and the frame-buffer wrapper's, under the two force flags; an invalid quality
    // turns MSAA off.
    [Fact]
    public void MsaaDecisionTable()
    {
        Play(AddProbe);
        var msaa = C4_MSAA_Manager.Instance;
        Func<int[]> samples = () =>
        {
            Game.Frames(1);
            var wrapper = Probe.Live.SingleOrDefault(rt => rt.name == "FrameBufferWrapperRT");
            return new[] { (int)Framework.RenderTextureAntiAliasing, wrapper == null ? 0 : wrapper.antiAliasing };
        };
        msaa.MSAAQualitySetting = MSAA.X2;
        Assert.Equal(new[] { 2, 0 }, samples());
        msaa.ShouldForceAtLeast4XMSAA = true;
        Assert.Equal(new[] { 4, 0 }, samples());
        msaa.ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess = true;
        Assert.Equal(new[] { 4, 4 }, samples());
        msaa.MSAAQualitySetting = MSAA.X8;
        Assert.Equal(new[] { 8, 8 }, samples());
        msaa.MSAAQualitySetting = MSAA.Off; // no post process: the camera draws into the wrapper
        Assert.Equal(new[] { 1, 4 }, samples());
        Assert.Equal("FrameBufferWrapperRT", Probe.Target.name);
        msaa.MSAAQualitySetting = (MSAA)3;
        Assert.Equal(1, (int)Framework.RenderTextureAntiAliasing);
        Assert.Equal(0, QualitySettings.antiAliasing);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G8 ----

    // G8
    [Fact]
    public void MovingCameraLowersTheResolution()
    {
        Play(AddProbe);
        Custom(MSAA.X2); // post process on
        Settle();
        Assert.Equal(1, DynRes.XScale);

        MoveCamera(new Vector3(0.05f, 0, 0), 3); // 3 units a second: sqrt(1/(1+2.5*0.33)), and 60 FPS: sqrt(0.5)
        Assert.Equal(0.523424f, DynRes.XScale, 5);
        Assert.Equal(new Rect(0, 0, DynRes.XScale, DynRes.YScale), Probe.Rect);
        Vector4 uv = Shader.GetGlobalVector("_globalDynamicResolutionUVScale");
        Assert.Equal(0.523424f, uv.x, 5);
        Assert.Equal(0.523424f, uv.z, 5);

        Game.Frames(2);
        Assert.Equal(1, DynRes.XScale);
        Assert.Equal(new Rect(0, 0, 1, 1), Probe.Rect);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G8: the floor of 0.5 for a fast camera; a weak radial blur's 1/(1+100 i); off on Metal;
    // world to screen through the raw projection ignores the scaled viewport and restores it.
    [Fact]
    public void DynamicResolutionFloorBlurMetalAndRawProjection()
    {
        Play(AddProbe);
        Custom(MSAA.X2);
        Settle();
        Vector2 scaled = Vector2.zero, raw = Vector2.zero;
        Probe.Seen = () =>
        {
            Vector3 target = CB_Camera.Instance.m_cameraTarget.position;
            scaled = Cam.WorldToScreenPoint(target);
            raw = Cam.WorldToScreenPointUsingRawProjectionMatrix(target);
        };
        MoveCamera(new Vector3(1, 0, 0), 3);
        Assert.Equal(0.5f, DynRes.XScale);
        Assert.Equal(1375 / 2f, raw.x, 2); // the centre of the main RT
        Assert.Equal(774 / 2f, raw.y, 2);
        Assert.Equal(raw.x * 0.5f, scaled.x, 2);
        Assert.Equal(raw.y * 0.5f, scaled.y, 2);
        Assert.Equal(new Rect(0, 0, 0.5f, 0.5f), Probe.Rect);
        Probe.Seen = null;

        Game.Frames(3);
        PostMaterial.CreateRadialBlur(Vector3.zero, new C4WSPostProcessMaterialControl.RadialBlurDataSet
        {
            quality = C4WSPostProcessMaterialControl.RadialBlurQuality.x2,
            intensityCurve = AnimationCurve.Linear(0, 1, 1, 1),
            duration = 1,
            intensity = 0.002f,
        });
        Game.Frames(2);
        Assert.Equal(1 / 1.2f, DynRes.XScale, 5);

        Play(camera =>
        {
            EngineHost.Device(GraphicsDeviceType.Metal, "Apple GPU", 50, 4096, 1024);
            AddProbe(camera);
        });
        Custom(MSAA.X2);
        MoveCamera(new Vector3(1, 0, 0), 3);
        Assert.Equal(1, DynRes.XScale);
        Assert.Equal(new Rect(0, 0, 1, 1), Probe.Rect);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G9 ----

    static RenderTexture PlanarRT { get { return (RenderTexture)Shader.GetGlobalTexture("_GloabalPlanarReflectionBufferTexture"); } }

    // G9
    [Fact]
    public void PlanarReflectionRendersEveryOtherFrameWhileTheCameraIsStill()
    {
        Play(camera => Planar.sceneNeedPlanarReflection = true);
        Setting.SetAndSaveToTargetQualityPresetByUI(Preset.VeryHigh, null); // 1736x977, downsample 1
        Settle();
        Assert.True(Shader.IsKeywordEnabled("globalRenderPlanarReflection"));
        Assert.Equal(new[] { 868, 488 }, new[] { PlanarRT.width, PlanarRT.height });
        Assert.Equal(1 / 3f, Shader.GetGlobalFloat("_GlobalPlanarReflectionHeightFadeMaxHeightInverse"), 5);
        Vector3 main = Cam.transform.position, mirror = Planar.planarReflectionCamera.transform.position;
        Assert.Equal(2 * -0.012f - main.y, mirror.y, 4);

        var held = new int[4];
        var textures = new RenderTexture[4];
        for (int i = 0; i < 4; i++)
        {
            Game.Frames(1);
            held[i] = EngineHost.TemporaryRenderTextures.Count;
            textures[i] = PlanarRT;
        }
        Assert.Equal(new[] { 0, 1, 0, 1 }, held); // kept over the skipped frame, released after it
        Assert.Equal(textures[1], textures[2]);
        Assert.NotEqual(textures[2], textures[3]);

        Custom(MSAA.X2, misc: 5); // post process on: the main RT's size (1553x874 x 0.8857) >> 1
        Game.Frames(2);
        Assert.Equal(new[] { 687, 387 }, new[] { PlanarRT.width, PlanarRT.height });
        Assert.Empty(EngineHost.Exceptions);
    }

    // G9: a stencil needs the 24-bit depth buffer; a moving camera renders each frame; off, the
    // shaders get half the camera's background; a point on the clip plane lands on the near plane.
    [Fact]
    public void PlanarReflectionDepthSkipFallbackAndClipPlane()
    {
        Play(camera => Planar.sceneNeedPlanarReflection = true);
        Setting.SetAndSaveToTargetQualityPresetByUI(Preset.VeryHigh, null);
        Settle();
        Assert.Equal(16, PlanarRT.depth);
        Planar.planarReflectionAddStencilBuffer = true;
        Game.Frames(2);
        Assert.Equal(24, PlanarRT.depth);

        var camera = Planar.planarReflectionCamera;
        Vector3 onPlane = new Vector3(0, 0.01f + 0.012f, 0);
        Vector4 clip = camera.projectionMatrix * camera.worldToCameraMatrix * new Vector4(onPlane.x, onPlane.y, onPlane.z, 1);
        Assert.Equal(-1, clip.z / clip.w, 3);

        MoveCamera(new Vector3(0.05f, 0, 0), 1);
        for (int i = 0; i < 3; i++)
        {
            CB_Camera.Instance.MoveCenterPoint(CB_Camera.Instance.transform.position + new Vector3(0.05f, 0, 0));
            RenderTexture before = PlanarRT;
            Game.Frames(1);
            Assert.NotEqual(before, PlanarRT);
            Assert.Empty(EngineHost.TemporaryRenderTextures);
        }

        Planar.sceneNeedPlanarReflection = false;
        camera.backgroundColor = new Color(0.2f, 0.4f, 0.6f, 1);
        Game.Frames(2);
        Assert.False(Shader.IsKeywordEnabled("globalRenderPlanarReflection"));
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 0.5f), Shader.GetGlobalColor("_globalPlanarReflectionFallbackColor"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- G10 ----

    static Vector4[] LightColors { get { return Shader.GetGlobalVectorArray("_globalVertexPointLightColorXYZ_MulW_List"); } }
    static Vector4[] LightPositions { get { return Shader.GetGlobalVectorArray("_globalVertexPointLightPosXYZ_AddW_List"); } }

    static C4VertexPointLight FieldLight(string name)
    {
        return GameObject.Find("/Field/" + name).GetComponent<C4VertexPointLight>();
    }

    // G10: the first stage's field lights (two torches, a flickering campfire) reach the shaders
    // and light the units: the player's first unit stands in its torch's fall-off.
    [Fact]
    public void PointLightsReachTheShadersAndLightCharacters()
    {
        TestGame.Play("Battle_c00");
        Game.Frames(60);
        Assert.Equal(3, C4VertexPointLightManager.Instance.ActiveVertexPointLightList.Count);
        Assert.True(Shader.IsKeywordEnabled("globalVertexPointLight4"));
        // The torch at (-3, 1.5, -2), radius 2, falloff 2: 1 - (d - 2)/2 as d * -0.5 + 2; colour
        // (1, 0.8, 0.5) x intensity x 4
        Assert.Equal(new Vector4(-3, 1.5f, -2, 2), LightPositions[0]);
        Assert.Equal(new Vector4(4, 3.2f, 2, -0.5f), LightColors[0]);
        Assert.Equal(Vector4.zero, LightColors[3]);
        // 2.69 from the torch: 0.65 of its red, times the characters' share 0.5 (and a little of
        // the campfire's), on the unit's own materials.
        CB_UnitObject unit = CB_Manager.Instance.TrueWorldData.m_allUnits.Values.First(u => u.m_team == EB_Team.Player1);
        Material body = unit.unitView.reference.GetComponentInChildren<SkinnedMeshRenderer>().materials[0];
        Assert.True(body.IsKeywordEnabled("colorMulAdd_ON"));
        Assert.InRange(body.GetColor("_ColorAdd").r, 0.32f, 0.5f);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G10: the allowed count rounds up to 2, 4 or 8 (the shader's variants); with more lights the
    // most important (brightness x intensity x (radius + falloff/2)) are kept; lights giving no
    // light take no slot; a disabled light leaves the list.
    [Fact]
    public void PointLightLimitImportanceAndRegistration()
    {
        TestGame.Play("Battle_c00");
        var manager = C4VertexPointLightManager.Instance;
        Func<float[]> uploaded = () => LightPositions.Take(LightColors.Count(c => c != Vector4.zero)).Select(p => p.x).OrderBy(x => x).ToArray();

        manager.maximumVertexPointLightAllowed = 1; // 2: the torches (2.3 x 3) before the campfire (1.7 x 2.5 at most)
        Game.Frames(1);
        Assert.Equal(new float[] { -3, 2 }, uploaded());
        Assert.True(Shader.IsKeywordEnabled("globalVertexPointLight2"));
        manager.maximumVertexPointLightAllowed = 3;
        Game.Frames(1);
        Assert.Equal(new float[] { -3, 0, 2 }, uploaded());
        Assert.True(Shader.IsKeywordEnabled("globalVertexPointLight4"));
        Assert.False(Shader.IsKeywordEnabled("globalVertexPointLight2"));
        FieldLight("Torch1").color = Color.black;
        Game.Frames(1);
        Assert.Equal(new float[] { -3, 0 }, uploaded());

        FieldLight("Torch0").gameObject.SetActive(false);
        Game.Frames(1);
        Assert.Equal(2, manager.ActiveVertexPointLightList.Count);
        Assert.Equal(new float[] { 0 }, uploaded());
        Assert.Empty(EngineHost.Exceptions);
    }
}
