using System;
using System.Collections;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Program start and meta: the title, the global manager and its scene changes, settings, the
// message box.
public class MetaTests
{
    const string Box = "GlobalManager/UIOverlay/Items/MessageBox(Clone)";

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

    // M2: a battle load from the title: the loading screen fades in, the game passes through
    // InterScene to the level's scene, whose own global manager copy destroys itself, and the
    // battle system is added. A second load meanwhile is ignored.
    [Fact]
    public void BattleLoadGoesThroughInterSceneToTheLevelScene()
    {
        MetaGame.Title(() => MetaGame.Database<CB_Database_Level, CB_LevelList>("_db_level", "LevelList:\n- { ID: _Stage_m, Type: Wave, SceneName: MetaField }\n- { ID: _Stage_b, Type: Wave }\n"));
        EngineHost.RegisterScene("MetaField", () =>
        {
            new GameObject("GlobalManager").AddComponent<CGlobalManager>();
            new GameObject("Field");
        });
        EngineHost.RegisterScene("Battle", () => new GameObject("Field"));
        EngineHost.RegisterAsset("_BattleSystem", EngineHost.NewPrefab("_BattleSystem"));
        CGlobalManager global = CGlobalManager.Instance;

        CGlobalManager.Battle.load("_Stage_m");
        CGlobalManager.Battle.load("_Stage_b");
        Game.Frames(15);
        Assert.True(global.Loading.gameObject.activeSelf);
        float alpha = global.Loading.BlackScreen.color.a;
        Assert.InRange(alpha, 0.3f, 0.7f);
        var scenes = new List<string>();
        for (int i = 0; i < 30; i++)
        {
            Game.Frames(1);
            if (!scenes.Contains(SceneManager.GetActiveScene().name))
                scenes.Add(SceneManager.GetActiveScene().name);
        }
        Assert.Equal(new[] { "Title", "InterScene", "MetaField" }, scenes);
        Assert.Equal("_Stage_m", CGlobalManager.Battle.BattleParam.levelId);
        Assert.Same(global, Assert.Single(GameObject.FindObjectsOfType<CGlobalManager>()));
        Assert.NotNull(GameObject.Find("Field"));
        Assert.NotNull(GameObject.Find("_BattleSystem(Clone)"));
        Assert.Single(EngineHost.SceneRoots().FindAll(go => go.name == "_BattleSystem(Clone)"));
        Assert.Equal(1f, global.Loading.BlackScreen.color.a);

        // The destination fades the loading screen out.
        global.StartCoroutine(global.Loading.FadeOut());
        Game.Frames(31);
        Assert.Equal(0f, global.Loading.BlackScreen.color.a);
        Assert.False(global.Loading.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);

        // A level without a scene name plays in "Battle".
        CGlobalManager.Battle.load("_Stage_b");
        Game.Frames(45);
        Assert.Equal("Battle", SceneManager.GetActiveScene().name);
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

    public static void Database<TDatabase, TList>(string id, string yaml) where TDatabase : ScriptableObject
    {
        var database = ScriptableObject.CreateInstance<TDatabase>();
        typeof(TDatabase).GetField("m_Data").SetValue(database, new List<TextAsset> { EngineHost.NewTextAsset(id, Data.ToProtobuf<TList>(yaml)) });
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
    }

    static void Forget(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }
}
