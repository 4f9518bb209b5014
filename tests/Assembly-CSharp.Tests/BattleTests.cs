using System;
using System.Linq;
using CMath;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The first stage's battle as the editor plays its scene (Battle_c00): the team c0001 (Sword)
// and c0002 (Bow) against two waves.
public partial class BattleTests
{
    static CB_Manager Manager { get { return CB_Manager.Instance; } }

    // The battle scene as the editor plays it, the spawn spots' dice seeded.
    static void Play()
    {
        TestGame.Play("Battle_c00");
        EngineHost.RandomSeed(1);
    }

    static CB_TeamStatus Player1 { get { return Manager.TrueWorldData.m_teamStatus[EB_Team.Player1]; } }

    static CB_UnitObject[] Enemies()
    {
        return Manager.TrueWorldData.m_activeTargetableUnits.Where(u => u.m_team == EB_Team.Enemy).ToArray();
    }

    // Runs frames until the condition holds (at most a simulated minute).
    static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 3600 && !condition(); i++)
            Game.Frames(1);
        Assert.True(condition());
    }

    // Waits for the named player unit's turn, its camera settled.
    static CB_UnitObject TurnOf(string unitId)
    {
        Until(() => CBUI_ActionSelection.Instance.InSelection && Manager.m_currentUnit.unitData.m_id == unitId);
        Game.Frames(60);
        return Manager.m_currentUnit;
    }

    static void Run(params System.Collections.IEnumerator[] routines)
    {
        foreach (var routine in routines)
        {
            CGlobalManager.Instance.StartCoroutine(routine);
            Game.Frames(5);
        }
    }

    static string Screen(string part)
    {
        return string.Join("\n", Game.Screen().Split('\n').Where(l => l.Contains(part)));
    }

    // Keeps the mouse over a floor point (through the battle camera) for n frames.
    static void Aim(CGridVector point, int n)
    {
        for (int i = 0; i <= n; i++)
        {
            EngineHost.MousePosition = CB_Camera.Instance.mainCamera.WorldToScreenPoint(point.ToVector3());
            if (i < n)
                Game.Frames(1);
        }
    }

    // Presses on the unit, drags to a floor point and lets go half a second later.
    static void DragUnit(CB_UnitObject unit, CGridVector to)
    {
        Aim(unit.m_position, 0);
        EngineHost.MouseButton(0, true);
        Game.Frames(1);
        Aim(to, 30);
        EngineHost.MouseButton(0, false);
        Game.Frames(2);
    }

    static CBUI_Card Card(string actionId)
    {
        return CBUI_CardBar.Instance.m_cards.First(c => c.gameObject.activeSelf && c.m_Mode != CBUI_Card.EMode.BLANK
            && c.actionContainer.m_actionData.m_desc.m_id == actionId);
    }

    // Plays a card: its number key, the mouse on the floor point, a click.
    static void PlayCard(string actionId, CGridVector at)
    {
        Aim(at, 0);
        Game.Key(Card(actionId).keybind);
        Aim(at, 10);
        Game.Click();
        Game.Frames(2);
    }

    // F1: the level's team stands on formation "1", wave 1 in its area, the starting hand dealt.
    [Fact]
    public void TheFirstStageStartsWithTheTeamOnTheFormationAndTheFirstWave()
    {
        Play();
        var unit = TurnOf("_Unit_c0001");

        var team = Player1.m_units.Select(id => Manager.TrueWorldData.GetUnitObject(id)).ToArray();
        Assert.Equal(new[] { "_Unit_c0001", "_Unit_c0002" }, team.Select(u => u.unitData.m_id));
        Assert.Equal(new[] { new CGridVector(-6, -2), new CGridVector(-6, 2) }, team.Select(u => u.m_position));
        Assert.Equal(2, Enemies().Length);
        Assert.All(Enemies(), e => Assert.True(Mathf.Abs(e.m_position.x.unit - 6) <= 3 && Mathf.Abs(e.m_position.y.unit) <= 4));
        Assert.Equal(2, Player1.m_teamDiversity);
        // 300 gauge to start and none added at the turn's start: 3 cards, 3 of the 6 left in the
        // deck.
        Assert.Equal(3, Player1.m_cardInHand.Count);
        Assert.Equal(3, Player1.m_cardInDeck.Count);
        Assert.Equal(12, Manager.m_currentTurnData.m_currentSP);
        Assert.Equal("Wave 1 / 2", CBUI_Menu.Instance.WaveNumber.text);
        Assert.Contains(unit.m_id + " _Unit_c0001/hpNum \"159\"", Game.Screen());
        // F12: after the wave's entrance (a look at each new enemy) the camera has come to the
        // unit whose turn it is; Q and E turn the rig up to its limit (45) either way.
        Game.Frames(60);
        Assert.True((CB_Camera.Instance.transform.position - unit.unitView.transform.position).magnitude < 0.2f);
        for (int i = 0; i < 10; i++)
            Game.Key(KeyCode.Q);
        Game.Frames(60);
        Assert.Equal(15f, CB_Camera.Instance.transform.eulerAngles.y, 0);
        for (int i = 0; i < 20; i++)
            Game.Key(KeyCode.E);
        Game.Frames(60);
        Assert.Equal(345f, CB_Camera.Instance.transform.eulerAngles.y, 0);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F1: from the lobby's stage select (chapter 2, "Gate", team 1), CBattleScene.load fades out,
    // passes InterScene, loads the level's scene and builds the battle system; the lobby's global
    // manager stays, the scene's copy goes; the team picked in the lobby is the one that spawns.
    [Fact]
    public void TheLobbyStartsTheBattleByLevelId()
    {
        TestGame.Play("Lobby");
        Game.Frames(120);
        var global = CGlobalManager.Instance;
        foreach (string path in new[] { "Lobby/BottomMenu/_tab/Contents0/_missionBtn", "Lobby/StageSelectPage/Map/_Chapter_c01/Btn",
            "Lobby/StageSelectPage/Panel/ScrollViewContent/StageListItem1", "Lobby/StageSelectPage/Panel/StageDetail/StageEnterBtn" })
            Assert.True(Game.Click(path), path);
        Until(() => SceneManager.GetActiveScene().name == "Battle_c00");
        TurnOf("_Unit_c0001");
        Assert.Equal("_Stage_c01s01n", CGlobalManager.Battle.BattleParam.levelId);
        Assert.Same(global, CGlobalManager.Instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<CGlobalManager>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<CB_Manager>());
        var team = Player1.m_units.Select(id => Manager.TrueWorldData.GetUnitObject(id)).ToArray();
        Assert.Equal(new[] { "_Unit_c0001", "_Unit_c0004" }, team.Select(u => u.unitData.m_id));
        Assert.Single(Enemies());
        Assert.Empty(EngineHost.Exceptions);
    }

    // F2: the queue ticks every delay down; the wait card's SP becomes the unit's delay.
    [Fact]
    public void WaitingEndsTheTurnAndTheQueueMovesByDelay()
    {
        Play();
        var sword = TurnOf("_Unit_c0001");
        Assert.Equal(0, Manager.m_currentTurnData.m_turnNumber);
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));

        var bow = TurnOf("_Unit_c0002");
        // Base delays 10, 11, 14, 14: eleven ticks; the sword unit's wait put it at 3, now 2.
        Assert.Equal(1, Manager.m_currentTurnData.m_turnNumber);
        Assert.Equal(11, Manager.TrueWorldData.TimeTick);
        Assert.Equal(2, sword.m_delay.m_delay);
        Assert.All(Enemies(), e => Assert.Equal(3, e.m_delay.m_delay));
        Assert.Equal(new[] { bow.m_id, sword.m_id }, Manager.TrueWorldData.m_unitQueueId.Take(2));
        // F12: the camera stays on the bow (within the battle's camera bound).
        Assert.True((CB_Camera.Instance.transform.position - bow.unitView.transform.position).magnitude < 0.2f);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F3: a move by dragging the unit and confirming, a card played on a floor point, a card
    // out of reach refused, a second move refused.
    [Fact]
    public void ThePlayerMovesPlaysCardsAndEndsTheTurn()
    {
        Play();
        var sword = TurnOf("_Unit_c0001");
        DragUnit(sword, new CGridVector(-2, -2));
        Assert.Contains(TestGame.BattleUI + "MoveConfirm", Game.Screen());
        Assert.True(Game.Click(TestGame.BattleUI + "MoveConfirm/confrimBtn"));
        Game.Frames(30);
        Assert.Equal(new CGridVector(-2, -2), sword.m_position);
        Assert.Equal(10, Manager.m_currentTurnData.m_currentSP);

        Game.Key(KeyCode.M);
        Assert.Contains("ErrorMessage/Message \"Only one move per turn.\"", Game.Screen());

        // The sword reaches 2.5 from the unit: aimed at the far enemy it strikes at its reach.
        var far = Enemies().OrderBy(e => (e.m_position - sword.m_position).magnitude.unit).Last();
        int sword1 = Card("_Card_sw001v1").actionContainer.m_id;
        PlayCard("_Card_sw001v1", far.m_position);
        Assert.Equal(6, Manager.m_currentTurnData.m_currentSP);
        Assert.Equal(60, far.m_hp);
        Assert.DoesNotContain(sword1, Player1.m_cardInHand);
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));

        var bow = TurnOf("_Unit_c0002");
        var near = Enemies().OrderBy(e => (e.m_position - bow.m_position).magnitude.unit).First();
        PlayCard("_Card_bw001v1", near.m_position);
        Assert.Equal(8, Manager.m_currentTurnData.m_currentSP);
        Assert.True(near.m_hp < 60);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F4: drawing by gauge up to the hand cap, a discard onto the bin replacing the card for the
    // unit's DiscardSP, a card of another class refused, the cards kept shown as the hand shrinks.
    [Fact]
    public void CardsAreDrawnDiscardedAndCheckedForClass()
    {
        Play();
        TurnOf("_Unit_c0001");
        Game.Key(Card("_Card_bw001v1").keybind);
        Assert.Contains("ErrorMessage/Message \"This unit cannot use that weapon.\"", Game.Screen());
        Assert.Equal(12, Manager.m_currentTurnData.m_currentSP);

        var card = Card("_Card_sw001v1");
        int id = card.actionContainer.m_id;
        Game.Drag(card.gameObject, CBUI_RubbishBin.Instance.gameObject);
        Game.Frames(30);
        // Two classes in the team: a discard costs 3; the hand keeps 3 cards, the card replaced.
        Assert.Equal(9, Manager.m_currentTurnData.m_currentSP);
        Assert.Equal(3, Player1.m_cardInHand.Count);
        Assert.DoesNotContain(id, Player1.m_cardInHand);
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));

        // Each turn's end adds 100 (its start none): the hand reaches its cap of
        // 7 - 4 + 2 classes = 5, every card shown once.
        TurnOf("_Unit_c0002");
        Assert.Equal(4, Player1.m_cardInHand.Count);
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        TurnOf("_Unit_c0001");
        Assert.Equal(5, Player1.m_cardInHand.Count);
        var shown = CBUI_CardBar.Instance.m_cards.Where(c => c.gameObject.activeSelf && c.m_Mode != CBUI_Card.EMode.BLANK).ToArray();
        Assert.Equal(Player1.m_cardInHand.OrderBy(i => i), shown.Select(c => c.actionContainer.m_id).OrderBy(i => i));
        Assert.Equal(5, shown.Select(c => c.keybind).Distinct().Count());

        // Cards played from the first four slots leave gaps that the next hands close up: the
        // card kept in the fifth slot stays shown once the hand shrinks to three.
        foreach (var turn in new[] { new[] { "_Unit_c0001", "_Card_sw001v1" }, new[] { "_Unit_c0002", "_Card_bw001v1" } })
        {
            TurnOf(turn[0]);
            foreach (var c in CBUI_CardBar.Instance.m_cards.Take(4).Where(c => c.gameObject.activeSelf && c.m_Mode == CBUI_Card.EMode.ON && c.actionContainer.m_actionData.m_desc.m_id == turn[1]).ToArray())
            {
                Aim(Enemies()[0].m_position, 0);
                Game.Key(c.keybind);
                Aim(Enemies()[0].m_position, 10);
                Game.Click();
                Game.Frames(200);
            }
            Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        }
        TurnOf("_Unit_c0001");
        shown = CBUI_CardBar.Instance.m_cards.Where(c => c.gameObject.activeSelf && c.m_Mode != CBUI_Card.EMode.BLANK).ToArray();
        Assert.Equal(3, Player1.m_cardInHand.Count);
        Assert.Equal(Player1.m_cardInHand.OrderBy(i => i), shown.Select(c => c.actionContainer.m_id).OrderBy(i => i));

        // The bow unit's death takes its card out of the hand, and the bar drops it at once.
        Manager.KillUnit(Player1.m_units[1]);
        shown = CBUI_CardBar.Instance.m_cards.Where(c => c.gameObject.activeSelf && c.m_Mode != CBUI_Card.EMode.BLANK).ToArray();
        Assert.Equal(2, Player1.m_cardInHand.Count);
        Assert.Equal(Player1.m_cardInHand.OrderBy(i => i), shown.Select(c => c.actionContainer.m_id).OrderBy(i => i));
        Assert.Empty(EngineHost.Exceptions);
    }

    // F5: the bow's line and the sword's circle hit by area; damage is BaseStat + StrMul * Str
    // minus Def; a unit at 0 HP dies and leaves the world, and its model the field 1.7 s after
    // its Dead state begins.
    [Fact]
    public void LineAndCircleHitsDealDamageAndKill()
    {
        Play();
        TurnOf("_Unit_c0001");
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        var bow = TurnOf("_Unit_c0002");
        var target = Enemies().OrderBy(e => (e.m_position - bow.m_position).magnitude.unit).First();
        var other = Enemies().First(e => e != target);
        // The line runs 12 from the bow towards the target, 1 wide: the other enemy, away from
        // it, is not hit.
        PlayCard("_Card_bw001v1", target.m_position);
        // 5 + 1.0 * 26 (Str at level 5) - 2 (Def at level 1)
        Assert.Equal(31, target.m_hp);
        Assert.Equal(60, other.m_hp);
        // F13: the target's HUD shows the HP left once the hit's animation (0.5 s) is over; the
        // battle's music plays, the bow's attack line and the target's pain line have played.
        Game.Frames(40);
        Assert.Contains(target.m_id + " _Unit_e0001/hpNum \"31\"", Game.Screen());
        Assert.True(CB_BGMControl.Instance.BGMAudioSource.isPlaying);
        Assert.Contains(bow.unitView.GetVoiceById("Attack"), EngineHost.Played);
        Assert.Contains(target.unitView.GetVoiceById("Damage"), EngineHost.Played);
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));

        // The sword waits for an enemy to come within a move and a strike, walks up and strikes
        // it with its circle of 1.5 at the action point: 10 + 1.0 * 28 - 2.
        CB_UnitObject sword, struck;
        while (true)
        {
            Until(() => CBUI_ActionSelection.Instance.InSelection);
            Game.Frames(60);
            sword = Manager.m_currentUnit;
            struck = Enemies().OrderBy(e => (e.m_position - sword.m_position).magnitude.unit).First();
            if (sword.unitData.m_id == "_Unit_c0001" && (struck.m_position - sword.m_position).magnitude.unit < 7f)
                break;
            Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        }
        int hp = struck.m_hp;
        var stand = CGridVector.NearestGrid(sword.m_position, struck.m_position + (sword.m_position - struck.m_position).normalized * 2.4f);
        if ((stand - sword.m_position).magnitude.unit >= 1f)
        {
            DragUnit(sword, stand);
            Assert.True(Game.Click(TestGame.BattleUI + "MoveConfirm/confrimBtn"));
            Game.Frames(30);
        }
        PlayCard("_Card_sw001v1", struck.m_position);
        // 10 + 1.0 * 28 - Def (2, or 0 under the bow's armour break).
        Assert.Equal(Mathf.Max(0, hp - 38 + struck.GetStatus("Def").Int), struck.m_hp);
        var dead = new[] { target, other }.Where(e => e.m_hp == 0).ToArray();
        Assert.All(dead, e => Assert.Equal("Dead", e.GetStatus("Health").String));
        Assert.All(dead, e => Assert.DoesNotContain(e, Manager.TrueWorldData.m_activeTargetableUnits));
        var view = Assert.Single(dead).unitView;
        Until(() => view.reference.animationHelper.animator.GetCurrentAnimatorStateInfo(0).IsName("Dead"));
        float died = Time.time;
        Until(() => !view.gameObject.activeSelf);
        Assert.Equal(1.7f, Time.time - died, 1);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F6: the bow's hit leaves its armour break (a _db_buff row): Def -2 on the target for two
    // of its turns, so the next hit deals 2 more.
    [Fact]
    public void TheArmourBreakLowersDefenceForTwoTurns()
    {
        Play();
        TurnOf("_Unit_c0001");
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        var bow = TurnOf("_Unit_c0002");
        var target = Enemies().OrderBy(e => (e.m_position - bow.m_position).magnitude.unit).First();
        PlayCard("_Card_bw001v1", target.m_position);
        Assert.Equal(31, target.m_hp);
        Assert.Equal(0, target.GetStatus("Def").Int);
        Assert.Contains(target.m_buff, b => b.m_buffClassName == "StatChange");
        // Its HUD shows the buff's icon (_db_buff's ArmorBreak on the buff icon board) and turns,
        // once the hit's animation (0.5 s) is over.
        Game.Frames(40);
        var icon = target.unitView.hud.buffs[0];
        Assert.NotNull(icon.icon.sprite);
        Assert.Same(CAssetLoader.GetAsset<CSpriteBoard>("_sprite_BuffIcon").GetASpriteById("ArmorBreak"), icon.icon.sprite);
        Assert.Equal("2", icon.TurnText.text);
        PlayCard("_Card_bw001v1", target.m_position);
        // 5 + 26 - 0: the second arrow kills.
        Assert.Equal(0, target.m_hp);

        var other = Enemies().Single();
        Assert.Equal(2, other.GetStatus("Def").Int);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F7: enemies on AI_BASIC come at the nearest player unit (a move, or their card when in
    // reach) on their own turns.
    [Fact]
    public void EnemiesComeAtTheTeamOnTheirTurns()
    {
        Play();
        TurnOf("_Unit_c0001");
        var team = Player1.m_units.Select(id => Manager.TrueWorldData.GetUnitObject(id)).ToArray();
        Func<CB_UnitObject, float> gap = e => team.Min(u => (u.m_position - e.m_position).magnitude.unit);
        var enemies = Enemies();
        var before = enemies.Select(gap).ToArray();
        int hp = team.Sum(u => u.m_hp);
        // Base delay 14: both enemies have acted once the clock passes 14.
        while (Manager.TrueWorldData.TimeTick <= 14)
        {
            Until(() => CBUI_ActionSelection.Instance.InSelection);
            Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
            Game.Frames(2);
        }
        for (int i = 0; i < enemies.Length; i++)
            Assert.True(gap(enemies[i]) < before[i] || team.Sum(u => u.m_hp) < hp);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F7: the second wave's unit runs the simple AI (the _ai_simple graph): it takes the
    // nearest target and walks at it or uses its card on it.
    [Fact]
    public void TheSimpleAiWalksAtItsTargetOrStrikes()
    {
        Play();
        TurnOf("_Unit_c0001");
        foreach (var e in Enemies())
            e.Kill();
        Until(() => Enemies().Length == 1 && Enemies()[0].unitView.GetComponent<CB_UnitView_AI_Simple>() != null);
        var ai = Enemies()[0];
        var team = Player1.m_units.Select(id => Manager.TrueWorldData.GetUnitObject(id)).ToArray();
        float gap = team.Min(u => (u.m_position - ai.m_position).magnitude.unit);
        int hp = team.Sum(u => u.m_hp);
        int tick = Manager.TrueWorldData.TimeTick + ai.m_delay.m_delay;
        while (Manager.TrueWorldData.TimeTick <= tick)
        {
            Until(() => CBUI_ActionSelection.Instance.InSelection);
            Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
            Game.Frames(2);
        }
        Assert.True(team.Min(u => (u.m_position - ai.m_position).magnitude.unit) < gap || team.Sum(u => u.m_hp) < hp);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F10: the menu's speed button sets the game speed (saved), give up goes to the lobby; it shows
    // the level's chapter. M11: its language buttons: zh-tw, jp (no package: zh-tw's strings), en.
    [Fact]
    public void TheMenuSetsTheSpeedAndGivesUp()
    {
        const string Box = "GlobalManager/UIOverlay/Items/MessageBox(Clone)";
        Play();
        TurnOf("_Unit_c0001");
        Assert.DoesNotContain(TestGame.BattleUI + "Menu/", Game.Screen());
        Assert.True(Game.Click(TestGame.BattleUI + "MenuToggle"));
        Assert.Contains(TestGame.BattleUI + "Menu/ChapterName \"Chapter 1\"", Game.Screen());
        Assert.True(Game.Click(TestGame.BattleUI + "Menu/Speed1Btn"));
        Assert.Equal(1.5f, Time.timeScale);
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("GameSetting_GameSpeedF"));
        Assert.Contains(TestGame.BattleUI + "Menu/Speed2Btn", Game.Screen());
        foreach (string language in new[] { "ZhTw", "Jp" })
        {
            Assert.True(Game.Click(TestGame.BattleUI + "Menu/" + language));
            Assert.True(Game.Click(TestGame.BattleUI + "Menu/GiveupBtn"));
            Until(() => Game.Screen().Contains(Box + "/Message \"要放棄這場戰鬥嗎？\""));
            Assert.Contains(Box + "/Yes \"是\"", Game.Screen());
            Game.Frames(20);
            Assert.True(Game.Click(Box + "/No"));
            Game.Frames(70);
        }
        Assert.True(Game.Click(TestGame.BattleUI + "Menu/En"));
        Assert.True(Game.Click(TestGame.BattleUI + "Menu/GiveupBtn"));
        Until(() => Game.Screen().Contains(Box + "/Message \"Give up this battle?\""));
        Assert.Contains(Box + "/Yes \"YES\"", Game.Screen());
        Game.Frames(20);
        Assert.True(Game.Click(Box + "/Yes"));
        Until(() => SceneManager.GetActiveScene().name == "Lobby");
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F8: the wave's last death brings the next wave; past the last wave the player wins.
    [Fact]
    public void WavesFollowOneAnotherUntilTheWin()
    {
        Play();
        TurnOf("_Unit_c0001");
        var first = Enemies();
        first[0].Kill();
        Game.Frames(60);
        Assert.Single(Enemies());
        first[1].Kill();
        Until(() => Enemies().Length == 1 && !first.Contains(Enemies()[0]));
        var wave2 = Enemies()[0];
        Assert.True(Mathf.Abs(wave2.m_position.x.unit - 8) <= 2 && Mathf.Abs(wave2.m_position.y.unit) <= 3);
        Until(() => CBUI_Menu.Instance.WaveNumber.text == "Wave 2 / 2");
        Assert.NotEqual(CB_Manager.EGamePhase.ENDED, Manager.gamePhase);

        wave2.Kill();
        Until(() => Manager.gamePhase == CB_Manager.EGamePhase.ENDED);
        Until(() => Screen(TestGame.BattleUI + "Manager/Victory").Length > 0);
        Assert.True(Manager.ExtraTarget.ExtraTargets.All(t => t.Status));
        Assert.Empty(EngineHost.Exceptions);
    }

    // F9: after the win a tap on the victory goes to the result screen: the stars' flags and
    // their bars, the stage flag, the chapter's experience, the pose on the victory scene's
    // spot; Quit goes to the lobby.
    [Fact]
    public void TheWinLeadsToTheResultScreenAndBackToTheLobby()
    {
        Play();
        // The team's units are owned, as the lobby leaves them.
        var info = CGlobalManager.Instance.PlayerInfo;
        var units = info.UnitInventory;
        Run(info.Inventroy.Load(), units.Load(), info.WeaponInventory.Load());
        units.AddUnit("_Unit_c0001");
        units.AddUnit("_Unit_c0002");
        Run(info.Inventroy.Save(), units.Save(), info.WeaponInventory.Save());
        TurnOf("_Unit_c0001");
        var sword = units.GetUnitByUnitId("_Unit_c0001");
        int exp = sword.TotalExp;
        foreach (var e in Enemies())
            e.Kill();
        Until(() => Enemies().Length == 1);
        Enemies()[0].Kill();
        Until(() => Manager.gamePhase == CB_Manager.EGamePhase.ENDED);
        Game.Frames(120);
        Assert.True(Game.Click(TestGame.BattleUI + "Manager/Victory"));
        Until(() => SceneManager.GetActiveScene().name == "BattleResult");
        Until(() => GameObject.Find("VictoryPose(Clone)") != null && GameObject.Find("_VictoryPose") != null);
        Game.Frames(300);

        var inventory = CGlobalManager.Instance.PlayerInfo.Inventroy;
        Assert.True(inventory.ItemExist("_Stage_c00s01nStar0"));
        Assert.True(inventory.ItemExist("_Stage_c00s01nStar1"));
        Assert.Equal(2, inventory.GetAItemByItemId("_Stage_c00s01n").Quantity);
        Assert.Equal(exp + 100, units.GetUnitByUnitId("_Unit_c0001").TotalExp);
        Assert.Contains("BattleResult/RewardItem/ItemViewTrs/ItemView(Clone)/Text \"2\"", Game.Screen());
        Assert.Contains("BattleResult/StageName \"First Steps\"", Game.Screen());
        Assert.Empty(EngineHost.Exceptions);

        Assert.True(Game.Click("BattleResult/QuitButton"));
        Until(() => SceneManager.GetActiveScene().name == "Lobby");
    }

    // F9: with no Player1 unit left the battle is lost; the retry box's NO goes to the lobby.
    [Fact]
    public void LosingAsksToRetryAndNoGoesToTheLobby()
    {
        const string Box = "GlobalManager/UIOverlay/Items/MessageBox(Clone)";
        Play();
        TurnOf("_Unit_c0001");
        foreach (int id in Player1.m_units.ToArray())
            Manager.TrueWorldData.GetUnitObject(id).Kill();
        Until(() => Game.Screen().Contains(Box + "/Message \"Defeated. Try again?\""));
        Assert.Equal(CB_Manager.EGamePhase.ENDED, Manager.gamePhase);
        Assert.False(Manager.ExtraTarget.ExtraTargets.Single(t => t.Target == "NoTeammateDead").Status);
        Game.Frames(20);
        Assert.True(Game.Click(Box + "/No"));
        Until(() => SceneManager.GetActiveScene().name == "Lobby");
        Assert.Equal(1f, Time.timeScale);
    }
}
