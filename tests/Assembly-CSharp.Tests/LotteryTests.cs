using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ELotteryType = CGlobalManager.CLotteryScene.Param.ELotteryType;

public class LotteryTests
{
    const string Character = "CharacterLottery/", Weapon = "WeaponLottery/";

    // A reveal scene as the lobby's draw leaves it: the type and the drawn ids in the global
    // lottery parameters, then the scene load (from the title's scene, which holds the global
    // manager; nothing passes the title's gate).
    static void PlayReveal(ELotteryType type, params string[] ids)
    {
        TestGame.Play("Title");
        var param = CGlobalManager.Lottery.param;
        param.LotteryType = type;
        param.Items.Clear();
        foreach (string id in ids)
            param.Items.Add(new CGlobalManager.CLotteryScene.Param.LotteryItem { ItemId = id });
        SceneManager.LoadScene(type == ELotteryType.CHARACTER ? "LotteryCharacterPage" : "LotteryWeaponPage");
        Game.Frames(1);
    }

    static bool Shows(string path)
    {
        return Game.Screen().Contains(path);
    }

    // Runs frames until the condition holds (at most max); the frames it took.
    static int Until(Func<bool> condition, int max = 600)
    {
        int frames = 0;
        for (; !condition(); frames++)
        {
            Assert.True(frames < max, "timed out");
            Game.Frames(1);
        }
        return frames;
    }

    static void Tap(string show)
    {
        Assert.True(Game.Click(show + "fullScreenClickReceiver"));
    }

    static T Find<T>(string path) where T : Component
    {
        return GameObject.Find("/" + path).GetComponent<T>();
    }

    // G14
    [Fact]
    public void CharacterRevealShowsEachDrawnUnitThenTheResultsAndExitsToTheLobby()
    {
        PlayReveal(ELotteryType.CHARACTER, "_Unit_c0007", "_Unit_c0029");
        Assert.True(Shows(Character + "ClickNoticeGO"));
        Tap(Character);
        for (int i = 0; i < 2; i++)
        {
            Until(() => Shows(Character + "clickCVNoticeGO"));
            Tap(Character);
            Game.Frames(40);
            Tap(Character);
        }
        Until(() => Shows("LotteryScene/ExitButton"));
        string screen = Game.Screen();
        Assert.Contains("LotteryScene/Item/UnitThumb(Clone)/RarityBase4", screen);
        Assert.Contains("LotteryScene/Item(Clone)/UnitThumb(Clone)/RarityBase5", screen);

        // The exit button grows in over half a second.
        Game.Frames(30);
        Game.Click("LotteryScene/ExitButton");
        Until(() => SceneManager.GetActiveScene().name == "Lobby");
        Assert.Empty(EngineHost.Exceptions);
    }

    // G14: nothing moves before the first tap; the camera pushes up as the slips are ejected one
    // at a time in draw order, each with its rarity's slip (db rarity 3..5), then revealed in the
    // same order; the darken layer goes to 0.85 over 0.05 s on a reveal (the car tint to 0.15)
    // and back to 0 when it closes; the finish comes after the last reveal.
    [Fact]
    public void CharacterRevealRunsItsStepsInOrder()
    {
        PlayReveal(ELotteryType.CHARACTER, "_Unit_c0011", "_Unit_c0029");
        Game.Frames(300);
        Assert.DoesNotContain("Star(Clone)", Game.Screen());
        Assert.False(C4CharacterLotteryTypingButtonManager.Instance.shouldType);

        Tap(Character);
        Assert.True(C4CharacterLotteryTypingButtonManager.Instance.shouldType);
        // The camera pushes up 1 and in by 1 over a third of a second (its eased curves).
        Game.Frames(10);
        Assert.InRange(Camera.main.transform.position.y, 0.3f, 0.7f);
        Assert.InRange(Camera.main.orthographicSize, 4.3f, 4.7f);
        var slips = new List<string>();
        Until(() =>
        {
            string slip = Game.Screen().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.EndsWith("Star(Clone)"));
            if (slip != null && (slips.Count == 0 || slips[slips.Count - 1] != slip))
                slips.Add(slip);
            return Shows(Character + "clickCVNoticeGO");
        });
        Assert.Equal(new[] { "CV3Star(Clone)", "CV5Star(Clone)", "CV3Star(Clone)" }, slips);

        var darken = Find<SpriteRenderer>(Character + "darken2DLayer");
        Tap(Character);
        Game.Frames(3);
        Assert.Equal(0.85f, darken.color.a);
        Assert.Equal(0.15f, C4WeaponLotteryGraphicsEffectController.Instance.CarFinalTintColor.r, 4);
        Assert.True(Shows(Character + "Rarity3Star") && Shows(Character + "onShowCharParticle_3Star"));
        Game.Frames(30);
        Tap(Character);
        Game.Frames(15);
        Assert.Equal(0f, darken.color.a);
        Assert.False(darken.enabled);

        Until(() => Shows(Character + "clickCVNoticeGO"));
        Tap(Character);
        Game.Frames(3);
        Assert.True(Shows(Character + "Rarity5Star") && Shows(Character + "onShowCharParticle_5Star"));
        Game.Frames(30);
        Assert.False(Shows("LotteryScene/ExitButton"));
        Tap(Character);
        Assert.InRange(Until(() => Shows("LotteryScene/ExitButton")), 55, 65);
        Assert.Empty(EngineHost.Exceptions);
    }

    // G14: one click wait at a time, counting only taps made while it waits: a tap while the slip
    // slides in or during the hold after a reveal is lost, and a second presentation started
    // while one waits does not wait (its wait is refused with an error).
    [Fact]
    public void CharacterRevealCountsOnlyTapsMadeWhileItWaits()
    {
        PlayReveal(ELotteryType.CHARACTER, "_Unit_c0007");
        Tap(Character);
        Until(() => Shows("CV4Star(Clone)"));
        Until(() => !Shows("CV4Star(Clone)"));
        Until(() => Shows("CV4Star(Clone)"));
        Tap(Character);
        Until(() => Shows(Character + "clickCVNoticeGO"));
        Game.Frames(10);
        Assert.False(Shows(Character + "Rarity4Star"));

        Tap(Character);
        Tap(Character);
        Game.Frames(60);
        Assert.True(Shows(Character + "Rarity4Star"));
        Tap(Character);
        Game.Frames(40);
        Assert.False(Shows(Character + "Rarity4Star"));

        var log = new StringWriter();
        EngineHost.Log = log;
        try
        {
            PlayReveal(ELotteryType.CHARACTER, "_Unit_c0007");
            Game.Frames(10);
            Assert.True(Shows(Character + "ClickNoticeGO"));
            C4CharacterLotteryMasterController.Instance.StartAnimationNow(new C4CharacterLotteryMasterController.SingleLotteryResultInfo[0]);
            Game.Frames(1);
            Assert.Contains("Error: waitForUserClick is locked already", log.ToString());
            Assert.True(C4CharacterLotteryTypingButtonManager.Instance.shouldType);
        }
        finally
        {
            EngineHost.Log = Console.Error;
        }
    }

    // G14: a unit whose db rarity is outside 3..5 has no slip: the presentation throws there.
    [Fact]
    public void CharacterRevealThrowsOnARarityOutsideThreeToFive()
    {
        PlayReveal(ELotteryType.CHARACTER, "_Unit_c0007");
        CDatabase.getUnitData("_Unit_c0007").m_rarity = 6;
        Tap(Character);
        Game.Frames(60);
        Assert.IsType<ArgumentOutOfRangeException>(Assert.Single(EngineHost.Exceptions));
        Assert.DoesNotContain("Star(Clone)", Game.Screen());
    }

    // G14, the scene manager: the skip button finishes at once; the results stand in rows of
    // five, 200 apart and 250 down, the last row centred on its own length, the header and exit
    // at +-333 past one row; the top-right group shifts by ((16/9)/aspect - 1) * 4 on a 4:3
    // screen.
    [Fact]
    public void SkippedCharacterRevealLaysOutTheResultsInRowsOfFive()
    {
        PlayReveal(ELotteryType.CHARACTER, "_Unit_c0007", "_Unit_c0008", "_Unit_c0009", "_Unit_c0010", "_Unit_c0011", "_Unit_c0012", "_Unit_c0014");
        Screen.SetResolution(1024, 768, true);
        Game.Frames(2);
        Assert.Equal(4f / 3f, Find<Transform>(Character + "earlyExitButton").position.x, 4);

        Game.Click(Character + "earlyExitButton");
        Game.Frames(60);
        var manager = CLotterySceneManager.Instance.Character;
        var positions = manager.UnitsItems.Select(i => i.transform.localPosition).ToArray();
        Assert.Equal(new[] { -400f, -200f, 0f, 200f, 400f, -100f, 100f }, positions.Select(p => p.x));
        Assert.Equal(new[] { 125f, 125f, 125f, 125f, 125f, -125f, -125f }, positions.Select(p => p.y));
        Assert.All(manager.UnitsItems, i => Assert.True(i.gameObject.activeSelf));
        Assert.Equal(-333f, manager.ExitButton.transform.localPosition.y);
        Assert.Equal(333f, manager.Header.localPosition.y);
        Assert.Empty(EngineHost.Exceptions);
    }

    // Taps a weapon reveal through: a tap when the car has stopped and the hammer is up, one per extra hit (rarity 4: 1,
    // 5: 2), and one when the weapon has been held long enough.
    static void RevealWeapon(int extraHits)
    {
        Until(() => !Shows(Weapon + "hammerGameObject"));
        Until(() => Shows(Weapon + "hammerGameObject"));
        for (int i = 0; i <= extraHits; i++)
            Tap(Weapon);
        Until(() => Shows("_wp_"));
        Game.Frames(130);
        Tap(Weapon);
        Until(() => !Shows("_wp_"));
    }

    // G15
    [Fact]
    public void WeaponRevealBreaksARockPerDrawThenShowsTheResultsAndExitsToTheLobby()
    {
        PlayReveal(ELotteryType.WEAPON, "_Card_sw002v3", "_Card_wd003v3");
        RevealWeapon(0);
        RevealWeapon(2);
        Until(() => Shows("LotteryScene/ExitButton"));
        string screen = Game.Screen();
        Assert.Contains("LotteryScene/Item/WeaponView(Clone)", screen);
        Assert.Contains("LotteryScene/Item(Clone)/WeaponView(Clone)", screen);
        // Pressing a cell shows the weapon's description (BaseStat 10), releasing hides it (once
        // the cells and the exit button have grown in).
        Game.Frames(30);
        Assert.True(Game.Click("LotteryScene/Item"));
        var panel = CLotterySceneManager.Instance.Weapon.WeaponDiscTrs.Find("WeaponDiscription(Clone)");
        Assert.Equal("10", panel.Find("Damage").GetComponent<UnityEngine.UI.Text>().text);
        Assert.False(panel.gameObject.activeSelf);

        Game.Click("LotteryScene/ExitButton");
        Until(() => SceneManager.GetActiveScene().name == "Lobby");
        Assert.Empty(EngineHost.Exceptions);
    }

    // G15: each extra hit raises the tension level (rarity 5: two), which the effect users
    // follow (the sparks from level 1, the environment tinted toward 0.25 grey, the rock's shake
    // 1 + 3 x level) and which scales the hit's effects (radial blur x 1 + 1.1 x level) without
    // compounding them; the level is reset when the reveal closes.
    [Fact]
    public void WeaponHitsRaiseTheTensionThatScalesTheEffects()
    {
        PlayReveal(ELotteryType.WEAPON, "_Card_wd003v3");
        EngineHost.RandomSeed(1);
        var blur = C4_PostProcessManager.Instance.postprocessMaterialScript;
        var environment = Find<SpriteRenderer>("GraphicsEffect/Environment");
        Until(() => !Shows(Weapon + "hammerGameObject"));
        Until(() => Shows(Weapon + "hammerGameObject"));
        Assert.False(Shows("GraphicsEffect/Sparks"));

        Tap(Weapon);
        Game.Frames(1);
        Assert.Equal(1f, blur.radialBlurCurrentIntensity, 1);
        Assert.True(blur.isShockWaveAffectingRenderingNow());
        Tap(Weapon);
        Assert.Equal(2.1f, blur.radialBlurCurrentIntensity, 1);
        Assert.True(Shows("GraphicsEffect/Sparks"));
        Assert.Equal(0.625f, environment.color.r, 3);

        var rock = Find<Transform>("Car(Clone)/Rock");
        Tap(Weapon);
        Assert.Equal(3.2f, blur.radialBlurCurrentIntensity, 1);
        Assert.Equal(1f, Find<CB_VictorySpawnShockWave>(Weapon + "ShockWaveCaller").intensity);
        Assert.Equal(0.25f, environment.color.r, 3);
        float shake = 0;
        for (int i = 0; i < 10; i++, Game.Frames(1))
            shake = Math.Max(shake, Math.Abs(rock.localPosition.x));
        Assert.True(shake > 1f, "rock shake " + shake);

        Until(() => Shows("_wp_"));
        Game.Frames(130);
        Tap(Weapon);
        Game.Frames(2);
        Assert.False(Shows("GraphicsEffect/Sparks"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // G15: the model shown is the action's WeaponR, else WeaponL, else Weapon, scaled to fit
    // (30 / (2 x its height), tilted 30 degrees: a one-unit model is 0.866 high); one click closes it once held 1 s + 0.5 s per rarity step, and an
    // earlier click arms a second that closes it at once.
    [Fact]
    public void WeaponRevealPicksTheModelAndClosesOnAClickAfterTheHoldOrOnASecondClick()
    {
        PlayReveal(ELotteryType.WEAPON, "_Card_sw002v3", "_Card_bw002v2");
        var rows = CGlobalManager.Database.ActionDatabse.actionData;
        CSON sword = rows.First(r => r.m_desc.m_id == "_Card_sw002v3").m_param, bow = rows.First(r => r.m_desc.m_id == "_Card_bw002v2").m_param;
        sword["WeaponL"].SetAsset("_wp_bow");
        sword["Weapon"].SetAsset("_wp_wand");
        bow["Weapon"].SetAsset("_wp_wand");

        Until(() => !Shows(Weapon + "hammerGameObject"));
        Until(() => Shows(Weapon + "hammerGameObject"));
        Tap(Weapon);
        Until(() => Shows("_wp_"));
        Assert.True(Shows("New Game Object/New Game Object/_wp_sword(Clone)"));
        Assert.Equal(15f / Mathf.Cos(30 * Mathf.Deg2Rad), Find<Transform>("New Game Object/New Game Object/_wp_sword(Clone)").localScale.y, 3);
        Game.Frames(18);
        Tap(Weapon);
        Game.Frames(5);
        Assert.True(Shows("_wp_sword(Clone)"));
        Tap(Weapon);
        Assert.False(Shows("_wp_sword(Clone)"));

        Until(() => Shows(Weapon + "hammerGameObject"));
        Tap(Weapon);
        Until(() => Shows("_wp_"));
        Assert.True(Shows("_wp_bow(Clone)"));
        Game.Frames(50);
        Tap(Weapon);
        Game.Frames(5);
        Assert.True(Shows("_wp_bow(Clone)"));
        Game.Frames(10);
        Tap(Weapon);
        Assert.False(Shows("_wp_bow(Clone)"));
        Assert.Empty(EngineHost.Exceptions);
    }

    const string Page = "Lobby/LotteryPage/", Box = "GlobalManager/UIOverlay/Items/MessageBox(Clone)/";

    // The lobby's lottery page (bottom menu, third tab, the lottery button), on the given side.
    static void OpenLottery(string side)
    {
        TestGame.Play("Lobby");
        Game.Frames(60);
        Game.Click("Lobby/BottomMenu/_tab/Tabs2/OffState/OffStateButton");
        Game.Frames(30);
        Game.Click("Lobby/BottomMenu/_tab/Contents2/_gachaBtn");
        Game.Frames(60);
        Game.Click(Page + side);
    }

    static int Bars
    {
        get { return CGlobalManager.Instance.PlayerInfo.Inventroy.GetAItemByItemId("_Item_Bar_Magic001").Quantity; }
        set
        {
            var bars = CGlobalManager.Instance.PlayerInfo.Inventroy.GetAItemByItemId("_Item_Bar_Magic001");
            bars.Quantity = value;
            CGlobalManager.Instance.PlayerInfo.Inventroy.SetItem(bars);
        }
    }

    // Presses Single or Multi and confirms; the box's message.
    static string Draw(string button)
    {
        Game.Click(Page + button);
        Game.Frames(30);
        string message = GameObject.Find("/" + Box + "Message").GetComponent<UnityEngine.UI.Text>().text;
        Game.Click(Box + "Yes");
        Game.Frames(30);
        return message;
    }

    // M8
    [Fact]
    public void LobbyDrawPaysAddsTheUnitAtLevelFiveRevealsItAndReturnsToTheLobby()
    {
        OpenLottery("CharacterLotteryBtn");
        EngineHost.RandomSeed(1);
        Assert.Contains("Lobby/ResourcesBar/Stone \"25\"", Game.Screen());
        Assert.Equal("Draw?", Draw("SingleBtn"));
        Until(() => SceneManager.GetActiveScene().name == "LotteryCharacterPage");
        Assert.Equal(20, Bars);
        string unit = Assert.Single(CGlobalManager.Lottery.param.Items).ItemId;
        Assert.Equal(5, CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByUnitId(unit).GetLevel());
        Assert.Contains(unit, File.ReadAllText(Path.Combine(Application.persistentDataPath, "sv", "s3f0003")));

        Tap(Character);
        Until(() => Shows(Character + "clickCVNoticeGO"));
        Tap(Character);
        Game.Frames(40);
        Tap(Character);
        Until(() => Shows("LotteryScene/ExitButton"));
        Game.Frames(30);
        Game.Click("LotteryScene/ExitButton");
        Until(() => SceneManager.GetActiveScene().name == "Lobby");
        Game.Frames(60);
        Assert.Contains("Lobby/ResourcesBar/Stone \"20\"", Game.Screen());
        Assert.Empty(EngineHost.Exceptions);
    }

    static readonly string[] Units = { "_Unit_c0007", "_Unit_c0008", "_Unit_c0009", "_Unit_c0010", "_Unit_c0011", "_Unit_c0012", "_Unit_c0014", "_Unit_c0017", "_Unit_c0018", "_Unit_c0020", "_Unit_c0021", "_Unit_c0029" };

    // M8: one draw costs 5 magic bars and ten cost 50; short of that the NotEnough box shows and
    // nothing is spent or drawn. A unit drawn again is neither added twice nor set back to level 5.
    [Fact]
    public void DrawCostsFiveOrFiftyBarsAndKeepsUnitsAlreadyOwned()
    {
        OpenLottery("CharacterLotteryBtn");
        var units = CGlobalManager.Instance.PlayerInfo.UnitInventory;
        foreach (var draw in new[] { new { Button = "SingleBtn", Bars = 4 }, new { Button = "MultiBtn", Bars = 49 } })
        {
            Bars = draw.Bars;
            Draw(draw.Button);
            Game.Frames(60);
            Assert.Contains(Box + "Message \"Not enough magic bars.\"", Game.Screen());
            Assert.Equal(draw.Bars, Bars);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Game.Click(Box + "Ok");
            Game.Frames(60);
        }

        foreach (string id in Units)
        {
            var unit = units.AddUnit(id);
            unit.TotalExp = CPlayerInfo.GetTotalExplFromLevel(10);
            units.SetUnit(unit);
        }
        int owned = units.GetAllUnit().Length;
        Bars = 50;
        Draw("MultiBtn");
        Until(() => SceneManager.GetActiveScene().name == "LotteryCharacterPage");
        Assert.Equal(0, Bars);
        Assert.Equal(10, CGlobalManager.Lottery.param.Items.Count);
        Assert.Equal(owned, units.GetAllUnit().Length);
        Assert.All(CGlobalManager.Lottery.param.Items, i => Assert.Equal(10, units.GetUnitByUnitId(i.ItemId).GetLevel()));
    }

    // M8: the draw picks by weight (the engine's seeded Random over the summed chances: each unit
    // of chance 5 about 2.3 times as often as one of chance 2, as no id may follow itself) and
    // never gives the same id twice in a row; ten weapons are all added, in draw order.
    [Fact]
    public void TheDrawIsWeightedNeverRepeatsAnIdAndAddsEveryWeapon()
    {
        OpenLottery("WeaponLotteryBtn");
        EngineHost.RandomSeed(2);
        const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        var page = UnityEngine.Object.FindObjectOfType<CL_LotteryPage>();
        object pool = typeof(CL_LotteryPage).GetField("CharacterPool", Private).GetValue(page);
        var results = (string[])typeof(CL_LotteryPage).GetMethod("GetLotteryResult", Private).Invoke(page, new[] { pool, 20000 });
        Assert.All(results.Skip(1).Zip(results, (next, last) => next != last), Assert.True);
        foreach (string id in Units)
        {
            double share = results.Count(r => r == id) / 20000.0;
            if (id == "_Unit_c0020" || id == "_Unit_c0021" || id == "_Unit_c0029")
                Assert.InRange(share, 0.035, 0.048);
            else
                Assert.InRange(share, 0.09, 0.105);
        }

        var weapons = CGlobalManager.Instance.SaveManager.GetLoadOperation<CSaveManager.WeaponInventory_SaveFile>().Data.Weapons;
        int owned = weapons.Count;
        Bars = 50;
        Draw("MultiBtn");
        Until(() => SceneManager.GetActiveScene().name == "LotteryWeaponPage");
        var drawn = CGlobalManager.Lottery.param.Items.Select(i => i.ItemId).ToList();
        Assert.Equal(10, drawn.Count);
        Assert.Equal(drawn, weapons.Skip(owned).Select(w => w.ActionId));
        Assert.All(drawn.Skip(1).Zip(drawn, (next, last) => next != last), Assert.True);
    }
}
