// The battle's pause menu and the graphics settings debugger it opens: the player's settings page (G1) and the developer panels (G2), their controls calling the handlers as the prefabs' inspector events do.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly string[] s_PostProcessToggles = { "SetPostProcess", "SetColorCorrection", "SetCopyMainRT", "SetGlow", "SetDynamicResolution",
        "renderFinalBlitApplyBloom", "BloomAdditionalRender", "SetVertexShockWave", "SetPlanarReflection", "SetPlanarReflectionAllowAdditionalRender",
        "SetPlanarReflectionLimitedBySceneSelection", "SetDistortionRenderAfterFinalBlitIgnoreDepth", "SetRTDiscardDepthWhenFinished",
        "SetUseCustomBlitWithClear", "Set2DUIZPrePassOnOff" };

    static void SettingsPrefabs()
    {
        C4_GeneralSharedGraphicsResources.ResorucesLoadSelf().GraphicsSettingDebugger = GraphicsSettingDebugger(GraphicsSettingPage());
    }

    // The pause menu in the battle UI: its button shows the wrap (resume, restart, graphics);
    // graphics opens its debugger (added from the shared graphics resources, off until then).
    static void PauseMenu(GameObject ui)
    {
        var menu = Child(ui, "PauseMenu").AddComponent<CBUI_PauseMenu>();
        Control<Button>(menu.gameObject, "PauseBtn", menu, "Show");
        menu.Wrap = Child(menu.gameObject, "Wrap");
        Control<Button>(menu.Wrap, "Resume", menu, "Show");
        Control<Button>(menu.Wrap, "Restart", menu, "Restart", 0);
        Control<Button>(menu.Wrap, "Graphics", menu, "Graphics");
        menu.Wrap.SetActive(false);
        var debugger = C4_AddGraphicsSettingDebuggerToScene.InstantiateGraphicsSettingDebugger();
        debugger.name = "GraphicsSettingDebugger";
        debugger.transform.SetParent(menu.transform, false);
        debugger.SetActive(false);
        menu.graphic = debugger.GetComponent<C4_GraphicsSettingDebugger>();
    }

    // The player's graphics page: a toggle per master preset (named as the presets, Custom last,
    // one group) calling OnMasterPresetToggleTurnOn with its index, the custom controls, the reset button
    // and the recommendation label (their listeners are the page's own).
    static GameObject GraphicsSettingPage()
    {
        var page = EngineHost.NewPrefab("GraphicsSettingUI");
        var ui = page.AddComponent<C4GraphicsSettingUIForPlayer>();
        var toggles = new Toggle[9];
        var group = page.AddComponent<ToggleGroup>();
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i] = Control<Toggle>(page, ((C4_GraphicsSettingForPlayer.MasterQualityPreset)i).ToString(), ui, "OnMasterPresetToggleTurnOn", i);
            toggles[i].group = group;
        }
        ui.fastestPresetToggle = toggles[0];
        ui.veryFastPresetToggle = toggles[1];
        ui.fastPresetToggle = toggles[2];
        ui.standardPresetToggle = toggles[3];
        ui.highPresetToggle = toggles[4];
        ui.veryHighPresetToggle = toggles[5];
        ui.highestPresetToggle = toggles[6];
        ui.realHighestPresetToggle = toggles[7];
        ui.customPresetToggle = toggles[8];
        ui.customPresetAreablackBlock = Child(page, "CustomBlock").AddComponent<Image>();
        ui.lockFPSToggle = Child(page, "LockFPS").AddComponent<Toggle>();
        ui.resolutionPresetSlider = Child(page, "Resolution").AddComponent<Slider>();
        ui.MSAAPresetSlider = Child(page, "MSAA").AddComponent<Slider>();
        ui.miscQualityPresetSlider = Child(page, "Misc").AddComponent<Slider>();
        ui.resetToDefaultButton = Child(page, "Reset").AddComponent<Button>();
        ui.recommendTex = Label(page, "Recommended", "Recommended").GetComponent<Text>();
        return page;
    }

    // The debugger (as the shared graphics resources hold it): its button and the pause menu
    // toggle its pages, the switcher showing one page at a time: the player's page, then the
    // developer panels, each control calling its panel's handler.
    static GameObject GraphicsSettingDebugger(GameObject settingPage)
    {
        var prefab = EngineHost.NewPrefab("GraphicsSettingDebugger");
        var debugger = prefab.AddComponent<C4_GraphicsSettingDebugger>();
        CullingDebugger(prefab);
        var pages = Child(prefab, "Pages");
        debugger.enableList = new[] { pages };
        pages.SetActive(false);

        var player = Child(pages, "SettingPage");
        player.AddComponent<C4SpawnPrefab_GraphicsSettingForPlayer>().targetPrefabToSpawn = settingPage;

        var quality = Panel<C4_SetUnityQualitySettingByUI>(pages, "Quality");
        quality.textureQuality = Control<Dropdown>(quality.gameObject, "TextureQuality", quality, "SetTextureQuality");
        quality.anisotropicFiltering = Control<Dropdown>(quality.gameObject, "Anisotropic", quality, "SetAnisotropicTexture");
        quality.antiAliasing = Control<Dropdown>(quality.gameObject, "AntiAliasing", quality, "SetAntiAliasing");
        quality.blendWeights = Control<Dropdown>(quality.gameObject, "BlendWeights", quality, "SetBlendWeights");
        quality.lodBias = Control<Slider>(quality.gameObject, "LodBias", quality, "SetLodBias");
        var post = Panel<C4_SetPostProcessByUI>(pages, "PostProcess");
        foreach (string handler in s_PostProcessToggles)
            Control<Toggle>(post.gameObject, handler, post, handler);
        Control<Slider>(post.gameObject, "SetPlanarReflectionBufferRTDownSample", post, "SetPlanarReflectionBufferRTDownSample");
        var resolution = Panel<C4_SetResolution>(pages, "Resolution");
        Control<Dropdown>(resolution.gameObject, "Size", resolution, "SetResolution");
        Control<Slider>(resolution.gameObject, "Scale", resolution, "SetResolution");
        Control<Slider>(resolution.gameObject, "MainRT", resolution, "SetMainRTResolutionIfPostProcess");
        Control<Slider>(resolution.gameObject, "MainRTCopy", resolution, "SetMainRTCopy_ResolutionIfPostProcess");
        var lights = Panel<C4_SetVertexPointLightByUI>(pages, "VertexPointLight");
        Control<Slider>(lights.gameObject, "Count", lights, "SetVertexPointLightCount");

        var character = Panel<C4_SetCharacterSettingByUI>(pages, "Character");
        character.shadowType = Control<Dropdown>(character.gameObject, "ShadowType", character, "SetShadowType");
        character.renderOutline = Control<Toggle>(character.gameObject, "RenderOutline", character, "SetRenderOutline");
        character.useSpringBones = Control<Toggle>(character.gameObject, "SpringBones", character, "SetUseSpringBones");
        character.renderDepthBlock = Control<Dropdown>(character.gameObject, "DepthBlock", character, "SetRenderDepthBlock");
        var envi = Panel<C4_SetEnviromentSettingByUI>(pages, "Enviroment");
        envi.shaderOption = Control<Dropdown>(envi.gameObject, "ShaderOption", envi, "SetShaderOption");
        envi.renderOutline = Control<Toggle>(envi.gameObject, "RenderOutline", envi, "SetRenderOutline");
        envi.texturedShadow = Control<Toggle>(envi.gameObject, "TexturedShadow", envi, "SetTexturedShadow");
        envi.screenMaskTextureSpriteRenderer = Control<Toggle>(envi.gameObject, "ScreenMask", envi, "SetScreenMaskTextureSpriteRenderer");
        Control<Slider>(envi.gameObject, "PencilShadowTiling", envi, "SetPencilShadowTextureTiling");
        var sort = Panel<C4_CameraOpaqueSortMode>(pages, "Camera");
        Control<Dropdown>(sort.gameObject, "OpaqueSortMode", sort, "SetOpaqueSortMode");
        var replacement = sort.gameObject.AddComponent<C4_RenderWithReplacementShader>();
        replacement.ReplacementShader = Shader.Find("Replacement");
        ToggleOn(sort.gameObject, "ReplacementShader", replacement, "SetEnableReplacementShader");
        var ui = Panel<C4_Debug2DUIByUI>(pages, "Debug2DUI");
        ToggleOn(ui.gameObject, "UI", ui, "SetToggleOnOffUI");
        ToggleOn(ui.gameObject, "3DUI", ui, "SetToggleOnOff3DUI");
        var fps = Panel<C4_AddAdvanceFPSCounterByUI>(pages, "FPS");
        fps.gameObject.AddComponent<C4_SetTargetFPS>();
        Control<Button>(fps.gameObject, "AddCounter", fps, "AddAdvanceFPSCounterToScene");

        var switcher = pages.AddComponent<C4GraphicsDebugger_SwithcPage>();
        switcher.pages = new[]
        {
            new C4GraphicsDebugger_SwithcPage.Page { pageContents = new[] { player } },
            new C4GraphicsDebugger_SwithcPage.Page { pageContents = new[] { quality.gameObject, post.gameObject, resolution.gameObject, lights.gameObject } },
            new C4GraphicsDebugger_SwithcPage.Page { pageContents = new[] { character.gameObject, envi.gameObject, sort.gameObject, ui.gameObject, fps.gameObject } },
        };
        return prefab;
    }

    // A developer panel, off until its page is shown.
    static T Panel<T>(GameObject pages, string name) where T : Component
    {
        var panel = Child(pages, name);
        panel.SetActive(false);
        return panel.AddComponent<T>();
    }

    // A control whose event calls target's method (with the event's value, or the arguments
    // given), as set in the inspector.
    static T Control<T>(GameObject parent, string name, Object target, string method, params object[] arguments) where T : Selectable
    {
        var control = Child(parent, name).AddComponent<T>();
        object c = control;
        UnityEventBase e = c is Toggle ? ((Toggle)c).onValueChanged : c is Slider ? ((Slider)c).onValueChanged
            : c is Dropdown ? ((Dropdown)c).onValueChanged : (UnityEventBase)((Button)c).onClick;
        EngineHost.PersistentCall(e, target, method, arguments);
        return control;
    }

    // A toggle shown on (what it sets is on by default), calling target's method with its value.
    static void ToggleOn(GameObject parent, string name, Object target, string method)
    {
        var toggle = Child(parent, name).AddComponent<Toggle>();
        toggle.isOn = true;
        EngineHost.PersistentCall(toggle.onValueChanged, target, method);
    }
}
