using System;
using System.Collections;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Program start and meta: the title, the global manager and its scene changes, settings, the
// message box.
public class MetaTests : IDisposable
{
    const string Box = "GlobalManager/UIOverlay/Items/MessageBox(Clone)";
    const string Items = "GlobalManager/UIOverlay/Items/";

    public void Dispose()
    {
        MetaGame.NewSession();
    }

    // Runs frames (and lets real time pass, for the web request) until the screen shows text.
    static string WaitFor(string text)
    {
        for (int i = 0; i < 500 && !Game.Screen().Contains(text); i++)
        {
            Thread.Sleep(10);
            Game.Frames(1);
        }
        string screen = Game.Screen();
        Assert.Contains(text, screen);
        return screen;
    }

    // M1: no server answers: the retry box; NO brings the title back, a click asks again, and YES
    // sends a fresh request (which the flag server now answers: the period is over).
    [Fact]
    public void TitleNetworkErrorOffersRetry()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
        Environment.SetEnvironmentVariable("UNITY_HOSTS", "assets.example=127.0.0.1:" + port);
        HttpListener server = null;
        try
        {
            TestGame.Play("Title");
            Game.Click();
            Game.Click(); // the title is already asking: no second request
            string screen = WaitFor(Box + "/Message \"Could not connect to the server. Try again?\"");
            Assert.Contains(Box + "/Yes", screen);
            Assert.Contains(Box + "/No", screen);
            Assert.DoesNotContain(Box + "/Ok", screen);
            Assert.Single(GameObject.FindObjectsOfType<CUI_MessageBox>());

            Game.Frames(20);
            Game.Click(Box + "/No");
            Game.Frames(60);
            screen = Game.Screen();
            Assert.Contains("Title/start", screen);
            Assert.DoesNotContain("Title/connecting", screen);
            Assert.DoesNotContain(Box, screen);

            Game.Click();
            WaitFor(Box + "/Yes");
            server = FlagServer.Start(port);
            Game.Frames(20);
            Game.Click(Box + "/Yes");
            Assert.Contains("Title/connecting", Game.Screen());
            WaitFor(Box + "/Message \"The closed beta period is over. Thank you for playing!\"");
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_HOSTS", hosts);
            if (server != null)
                server.Stop();
        }
    }

    // The title on levels with and without a scene, a level scene holding a global manager copy,
    // "Battle", and a blank battle system.
    static CGlobalManager BattleTitle()
    {
        MetaGame.Title(() => MetaGame.Database<CB_Database_Level, CB_LevelList>("_db_level", "LevelList:\n- { ID: _Stage_m, Type: Wave, SceneName: MetaField }\n- { ID: _Stage_b, Type: Wave }\n"));
        EngineHost.RegisterScene("MetaField", () =>
        {
            new GameObject("GlobalManager").AddComponent<CGlobalManager>();
            new GameObject("Field");
        });
        EngineHost.RegisterScene("Battle", () => { });
        EngineHost.RegisterAsset("_BattleSystem", EngineHost.NewPrefab("_BattleSystem"));
        return CGlobalManager.Instance;
    }

    // M2: a battle load from the title: the loading screen fades in, the game passes through
    // InterScene to the level's scene, whose own global manager copy destroys itself, and the
    // battle system is added; the destination fades the loading screen out.
    [Fact]
    public void BattleLoadGoesThroughInterSceneToTheLevelScene()
    {
        CGlobalManager global = BattleTitle();
        CGlobalManager.Battle.load("_Stage_m");
        Game.Frames(15);
        Assert.True(global.Loading.gameObject.activeSelf);
        Assert.InRange(global.Loading.BlackScreen.color.a, 0.4f, 0.6f);
        var scenes = new List<string>();
        for (int i = 0; i < 30; i++)
        {
            Game.Frames(1);
            if (!scenes.Contains(SceneManager.GetActiveScene().name))
                scenes.Add(SceneManager.GetActiveScene().name);
        }
        Assert.Equal(new[] { "Title", "InterScene", "MetaField" }, scenes);
        Assert.Same(global, Assert.Single(GameObject.FindObjectsOfType<CGlobalManager>()));
        Assert.NotNull(GameObject.Find("Field"));
        Assert.Single(EngineHost.SceneRoots().FindAll(go => go.name == "_BattleSystem(Clone)"));
        Assert.Equal(1f, global.Loading.BlackScreen.color.a);

        global.StartCoroutine(global.Loading.FadeOut());
        Game.Frames(31);
        Assert.Equal(0f, global.Loading.BlackScreen.color.a);
        Assert.False(global.Loading.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    // M2: a second load while one runs is ignored; a level without a scene name, or an unknown
    // level, plays in "Battle"; the lobby's URL history replaces the last entry for the same URL,
    // steps back, and gives a blank URL when empty.
    [Fact]
    public void SceneChangeRules()
    {
        BattleTitle();
        CGlobalManager.Battle.load("_Stage_m");
        CGlobalManager.Battle.load("_Stage_b");
        Game.Frames(60);
        Assert.Equal("_Stage_m", CGlobalManager.Battle.BattleParam.levelId);
        Assert.Equal("MetaField", SceneManager.GetActiveScene().name);
        foreach (string level in new[] { "_Stage_b", "_Stage_none" })
        {
            SceneManager.LoadScene("InterScene");
            CGlobalManager.Battle.load(level);
            Game.Frames(60);
            Assert.Equal("Battle", SceneManager.GetActiveScene().name);
        }

        var history = CGlobalManager.Lobby.UrlHistory;
        history.LastUrl.url = "Lobby/Forge";
        Assert.Empty(history.Urls);
        var team = new CSON();
        team["TeamIndex"].Int = 1;
        history.AddHistory(new CUI_URL.URL("Lobby/Team", new CSON()));
        history.AddHistory(new CUI_URL.URL("Lobby/Team", team));
        history.AddHistory(new CUI_URL.URL("Lobby/Forge", new CSON()));
        Assert.Equal(2, history.Urls.Count);
        history.RemoveLast();
        Assert.Equal("Lobby/Team", history.LastUrl.url);
        Assert.Equal(1, history.LastUrl.cson.GetInt("TeamIndex", 0));
        history.RemoveLast();
        history.RemoveLast();
        Assert.Equal("", history.LastUrl.url);
    }

    static float Mixer(string name)
    {
        float value;
        Assert.True(CGlobalManager.Instance.AudioManager.audioMixer.GetFloat(name, out value));
        return value;
    }

    // M10: the stored volumes reach the audio mixer when the title starts (0..1 as -80..0 dB); a
    // volume never set is stored at 1.
    [Fact]
    public void TitlePushesStoredVolumesToTheMixer()
    {
        TestGame.Play("InterScene");
        CPlayerSetting.AudioSetting.MusicVolume = 0.5f;
        CPlayerSetting.AudioSetting.SFXVolume = 0.25f;
        SceneManager.LoadScene("Title");
        Game.Frames(1);
        Assert.Equal(new[] { -40f, 0f, -60f }, new[] { Mixer("MusicMasterVolume"), Mixer("VoiceMasterVolume"), Mixer("SFXMasterVolume") });
        Assert.Equal(1f, PlayerPrefs.GetFloat("AudioSetting_VoiceVolume"));
    }

    // M10: the first language follows the system language (any Chinese: "zh-tw", else "en") and is
    // stored; settings have their defaults and keep what is set into the next session.
    [Fact]
    public void SettingsDefaultsAndNextSession()
    {
        var system = new[] { SystemLanguage.Chinese, SystemLanguage.ChineseTraditional, SystemLanguage.ChineseSimplified, (SystemLanguage)22 /* Japanese */, SystemLanguage.English };
        var language = new[] { "zh-tw", "zh-tw", "zh-tw", "en", "en" };
        for (int i = 0; i < system.Length; i++)
        {
            TestGame.Play("InterScene");
            MetaGame.NewSession();
            EngineHost.SystemLanguage = system[i];
            Assert.Equal(language[i], CPlayerSetting.Language);
            Assert.Equal(language[i], PlayerPrefs.GetString("Language2"));
        }
        Assert.Equal(1f, CPlayerSetting.GameSetting.GameSpeed);
        Assert.False(CPlayerSetting.GameSetting.AutoMoveConfirm);
        Assert.False(CPlayerSetting.GameSetting.ShowWeaponInfoInControl);

        CPlayerSetting.Language = "jp";
        CPlayerSetting.GameSetting.GameSpeed = 2f;
        CPlayerSetting.GameSetting.AutoMoveConfirm = true;
        CPlayerSetting.AudioSetting.MusicVolume = 0f;
        Game.Setup(TestGame.DataFolder);
        MetaGame.NewSession();
        EngineHost.SystemLanguage = SystemLanguage.Chinese;
        Assert.Equal("jp", CPlayerSetting.Language);
        Assert.Equal(2f, CPlayerSetting.GameSetting.GameSpeed);
        Assert.True(CPlayerSetting.GameSetting.AutoMoveConfirm);
        SceneManager.LoadScene("Title");
        Game.Frames(1);
        Assert.Equal(-80f, Mixer("MusicMasterVolume"));
    }

    const string Strings = @"PackageList:
- Language: zh-tw
  Records:
  - { RecordType: DIRECTORY, Key: Menu, Subvalues: [{ Key: Start, Value: 開始 }, { Key: Quit, Value: 離開 }, { Key: Help, Value: 說明 }] }
- Language: en
  Records:
  - { RecordType: DIRECTORY, Key: Menu, Subvalues: [{ Key: Start, Value: Start }, { Key: Help, Value: '' }] }
  - { RecordType: REF, Key: Go, Value: Menu.Start }
";

    // M11: a localized label shows the string of the language, and another language's after
    // LanguageChanged; a string the language lacks comes from the default language, zh-tw.
    [Fact]
    public void LabelsFollowTheLanguage()
    {
        MetaGame.Title(() => MetaGame.Database<CB_Database_Localization, CLocalizationPackageList>("_db_localization", Strings));
        MetaGame.NewSession();
        EngineHost.RegisterScene("MetaLabels", () =>
        {
            var root = new GameObject("Menu");
            foreach (string key in new[] { "Start", "Quit" })
            {
                var label = new GameObject(key).AddComponent<CLocalization_UIText>();
                label.transform.SetParent(root.transform, false);
                label.text = label.gameObject.AddComponent<Text>();
                label.stringId = new[] { "Menu", key };
            }
        });
        SceneManager.LoadScene("MetaLabels");
        Game.Frames(1);
        Assert.Contains("Menu/Start \"Start\"", Game.Screen());
        Assert.Contains("Menu/Quit \"離開\"", Game.Screen());

        CPlayerSetting.Language = "zh-tw";
        GameObject.Find("Menu").BroadcastMessage("LanguageChanged");
        Assert.Contains("Menu/Start \"開始\"", Game.Screen());
        Assert.Empty(EngineHost.Exceptions);
    }

    // M11: paths descend directories, a REF resolves its dotted path, an empty or missing string
    // falls back to zh-tw (but zh-tw falls back to nothing), a path ending on a directory is no
    // string, and with no database every string is empty.
    [Fact]
    public void LocalizationLookups()
    {
        MetaGame.Title(() => MetaGame.Database<CB_Database_Localization, CLocalizationPackageList>("_db_localization", Strings));
        MetaGame.NewSession();
        Assert.Equal("Start", CLocalizationManager.GetStringWithLanguage("en", "Menu", "Start"));
        Assert.Equal("Start", CLocalizationManager.GetStringWithLanguage("en", "Go"));
        Assert.Equal("說明", CLocalizationManager.GetStringWithLanguage("en", "Menu", "Help"));
        Assert.Equal("離開", CLocalizationManager.GetStringWithLanguage("en", "Menu", "Quit"));
        Assert.Equal("", CLocalizationManager.GetStringWithLanguage("zh-tw", "Go"));
        Assert.Equal("", CLocalizationManager.GetStringWithLanguage("en", "Menu"));

        EngineHost.Reset(System.IO.Path.Combine(TestGame.DataFolder, "persistent"));
        MetaGame.NewSession();
        Assert.Equal("", CLocalizationManager.GetString("TitleError", "CBOver"));
    }

    // The title's global manager, the title itself off (any click would ask the server).
    static void TitleAsleep()
    {
        TestGame.Play("Title");
        GameObject.Find("Title").SetActive(false);
    }

    // M12: an OK box from the title's global manager: it shows the text and only OK, takes no
    // click for 0.3 s, leaves on OK and is destroyed 1 s later; the empty overlay turns itself
    // off 3 s after.
    [Fact]
    public void MessageBoxOkShowsAndLeaves()
    {
        TitleAsleep();
        CUI_MessageBox box = CGlobalManager.Instance.UIUtility.MessageBoxOk("Hello");
        Game.Frames(1);
        string screen = Game.Screen();
        Assert.Contains(Box + "/Message \"Hello\"", screen);
        Assert.Contains(Box + "/Ok", screen);
        Assert.DoesNotContain(Box + "/Yes", screen);
        Assert.DoesNotContain(Box + "/No", screen);

        Game.Click(Box + "/Ok");
        Assert.True(CGlobalManager.Instance.UIOverlay.IsItemInManage(box));
        Game.Frames(15);
        Game.Click(Box + "/Ok");
        Assert.False(CGlobalManager.Instance.UIOverlay.IsItemInManage(box));
        Game.Frames(55);
        Assert.NotNull(box);
        Game.Frames(5);
        Assert.True(box == null);
        Assert.True(CGlobalManager.Instance.UIOverlay.gameObject.activeSelf);
        Game.Frames(120);
        Assert.False(CGlobalManager.Instance.UIOverlay.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    // M12: boxes stack with the oldest deepest (z step 100) and close up when one leaves; each
    // button gives its result to the callback, and a dismissed box takes no more presses; a new
    // box within the 3 s keeps the overlay on.
    [Fact]
    public void MessageBoxStackAndResults()
    {
        TitleAsleep();
        var results = new List<string>();
        Action<CUI_MessageBox, CUI_MessageBox.Result> note = (mb, r) => results.Add(mb.name + " " + r);
        CUI_MessageBox a = CGlobalManager.Instance.UIUtility.MessageBox("A", CUI_MessageBox.MessageBoxType.YES_NO, note);
        CUI_MessageBox b = CGlobalManager.Instance.UIUtility.MessageBox("B", CUI_MessageBox.MessageBoxType.OK, (mb, r) => { note(mb, r); mb.Dismiss(); });
        a.name = "A";
        b.name = "B";
        Assert.Equal(new[] { 200f, 100f }, new[] { a.transform.localPosition.z, b.transform.localPosition.z });
        Game.Frames(20);
        Game.Click(Items + "A/Yes");
        Game.Click(Items + "A/No");
        Game.Click(Items + "B/Ok");
        Assert.True(Game.Click(Items + "B/Ok"));
        Assert.Equal(new[] { "A YES", "A NO", "B OK" }, results);
        Assert.Equal(100f, a.transform.localPosition.z);

        a.Dismiss();
        a.Dismiss();
        Game.Frames(120);
        CGlobalManager.Instance.UIUtility.MessageBoxOk("C");
        Game.Frames(120);
        Assert.True(CGlobalManager.Instance.UIOverlay.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }
}

// The title on databases built from YAML rows in place of the imported ones, coroutines run on
// the player info, and a new session for src's statics that outlive EngineHost.Reset (as a new
// Unity session clears them).
static class MetaGame
{
    public static void Title(params Action[] databases)
    {
        TestGame.Play("InterScene");
        foreach (var database in databases)
            database();
        SceneManager.LoadScene("Title");
        Game.Frames(1);
    }

    // One TextAsset per part, as the editor kept several.
    public static void Database<TDatabase, TList>(string id, params string[] parts) where TDatabase : ScriptableObject
    {
        var database = ScriptableObject.CreateInstance<TDatabase>();
        var data = new List<TextAsset>();
        foreach (string yaml in parts)
            data.Add(EngineHost.NewTextAsset(id, Data.ToProtobuf<TList>(yaml)));
        typeof(TDatabase).GetField("m_Data").SetValue(database, data);
        EngineHost.RegisterAsset(id, database);
    }

    public static void Run(params IEnumerator[] routines)
    {
        foreach (var routine in routines)
            CGlobalManager.Instance.PlayerInfo.StartCoroutine(routine);
        Game.Frames(3);
    }

    public static void NewSession()
    {
        Forget(typeof(CPlayerSetting), "_Language");
        Forget(typeof(CLocalizationManager), "_lzdb");
        Forget(typeof(CGameSetting), "gamesetting");
        Forget(typeof(CB_Setting), "_instance");
        CAssetLoader.CleanCache();
    }

    static void Forget(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }
}
