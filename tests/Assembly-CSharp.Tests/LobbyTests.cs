using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The lobby's jobs (M3-M7) from the Lobby scene, played as the editor plays it.
public class LobbyTests
{
    const string Box = "GlobalManager/UIOverlay/Items/MessageBox(Clone)/Message";
    const string Detail = "Lobby/StageSelectPage/Panel/StageDetail/";
    const string Formation = "Lobby/TeamPage/TeamFormationPage/";
    const string Forge = "Lobby/ForgePage/ForgeRequest/";

    static CPlayerInfo Player { get { return CGlobalManager.Instance.PlayerInfo; } }
    static string Url { get { return CGlobalManager.Lobby.UrlHistory.LastUrl.url; } }

    // The lobby up: its pages set up, the last URL replayed, the fade out done.
    static void Play()
    {
        TestGame.Play("Lobby");
        Game.Frames(60);
    }

    // The game started again on the same saves and settings, as a player coming back.
    static void Restart()
    {
        Game.Setup(TestGame.DataFolder);
        SceneManager.LoadScene("Lobby");
        Game.Frames(61);
    }

    static string Save(string name)
    {
        return Path.Combine(TestGame.DataFolder, "persistent", "sv", name);
    }

    static void Click(string path)
    {
        Assert.True(Game.Click(path), path);
    }

    // A click on one of a list's clones.
    static void Click(Component item)
    {
        Game.Click(item.gameObject);
    }

    // A card dragged onto a deck slot: pressed, the pointer over the slot, released.
    static void Drag(Component card, Component slot)
    {
        EngineHost.MouseButton(0, true);
        EngineHost.SendMessage(card.gameObject, "OnMouseDown");
        Game.Frames(1);
        EngineHost.SendMessage(slot.gameObject, "OnMouseEnter");
        EngineHost.MouseButton(0, false);
        Game.Frames(1);
        EngineHost.SendMessage(card.gameObject, "OnMouseUp");
        Game.Frames(1);
    }

    static void DismissBox()
    {
        Game.Frames(20);
        Click("GlobalManager/UIOverlay/Items/MessageBox(Clone)/Ok");
        Game.Frames(60);
    }

    static T Find<T>(string path) where T : Component
    {
        return GameObject.Find("/" + path).GetComponent<T>();
    }

    // M3
    [Fact]
    public void BootGrantsTheStartingCurrencyAndTheMenusNavigate()
    {
        Play();
        Assert.Contains("Lobby/ResourcesBar/Stone \"25\"", Game.Screen());
        Assert.Contains("\"_Item_Bar_Magic001\"", File.ReadAllText(Save("s3f0002")));

        Click("Lobby/BottomMenu/_tab/Contents0/_teamBtn");
        Assert.Equal("Lobby/Team", Url);
        Click("Lobby/TeamPage/Main/TeamBtn");
        Assert.Equal("Lobby/Team/TeamFormation", Url);
        Assert.DoesNotContain("Lobby/TeamPage/Main", Game.Screen());
        Click("Lobby/TopMenu/_backBtn");
        Assert.Equal("Lobby/Team", Url);
        Assert.Contains("Lobby/TeamPage/Main/TeamBtn", Game.Screen());
        Click("Lobby/TopMenu/_homeBtn");
        Assert.Equal("Lobby", Url);

        Click("Lobby/BottomMenu/_tab/Contents0/_questBtn");
        Assert.Contains(Box + " \"Not released yet.\"", Game.Screen());
        Assert.Equal("Lobby", Url);
        Assert.Empty(EngineHost.Exceptions);
    }

    // M3: a page visited twice in a row is one history entry; coming back to the lobby replays the
    // last page; back walks the pages and ends on the bare lobby; the store camera follows the
    // pages, and its view is paused and blurred behind the stage select until the bare lobby.
    [Fact]
    public void BackWalksTheHistoryToTheBareLobby()
    {
        Play();
        var camera = CL_WeaponStoreCameraControl.Instance;
        Click("Lobby/BottomMenu/_tab/Contents0/_missionBtn");
        Assert.Equal(CL_WeaponStoreCameraControl.EPageName.Map, camera.CurrentPage);
        Game.Frames(70);
        Assert.Equal(C4CameraPauseBlurRenderer.State.BlurFinBlit, C4CameraPauseBlurRenderer.Instance.ProcessState);
        Click("Lobby/StageSelectPage/Map/_Chapter_c00/Btn");
        Click("Lobby/StageSelectPage/Map/_Chapter_c00/Btn");
        Click("Lobby/StageSelectPage/Panel/ScrollViewContent/StageListItem1");
        Assert.Equal(new[] { "Lobby/StageSelect", "Lobby/StageSelect/StagePanel", "Lobby/StageSelect/StagePanel/StageDetail" },
            CGlobalManager.Lobby.UrlHistory.Urls.Select(u => u.url));

        // Coming back to the lobby (from a battle or the lottery) replays the last page.
        CGlobalManager.Lobby.load();
        Game.Frames(180);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        Assert.Contains(Detail + "StageName \"First Steps\"", Game.Screen());

        Click("Lobby/TopMenu/_backBtn");
        Assert.Equal("Lobby/StageSelect/StagePanel", Url);
        Click("Lobby/TopMenu/_backBtn");
        Assert.Equal("Lobby/StageSelect", Url);
        Click("Lobby/TopMenu/_backBtn");
        Assert.Equal("Lobby", Url);
        camera = CL_WeaponStoreCameraControl.Instance;
        Assert.Equal(CL_WeaponStoreCameraControl.EPageName.Entrance, camera.CurrentPage);
        Game.Frames(300);
        Assert.True((camera.Camera.transform.position - camera.Pages[0].position).magnitude < 0.01f);
        Assert.Equal(C4CameraPauseBlurRenderer.State.Disable, C4CameraPauseBlurRenderer.Instance.ProcessState);
        Assert.Empty(EngineHost.Exceptions);
    }

    // M3: the bottom menu's open state and "new" badges persist; a tab moves the camera only on
    // the bare lobby; the starting currency is granted once.
    [Fact]
    public void TheBottomMenuKeepsItsStateAndTheGrantIsOnce()
    {
        Play();
        Click("Lobby/BottomMenu/ToogleOpen");
        Assert.Equal(100, PlayerPrefs.GetInt("CL_BottomMenu.Opened"));
        Click("Lobby/BottomMenu/_tab/Tabs1/OffState/OffStateButton");
        Assert.Equal(CL_WeaponStoreCameraControl.EPageName.Studio, CL_WeaponStoreCameraControl.Instance.CurrentPage);
        Assert.DoesNotContain("Lobby/BottomMenu/_Tab2New", Game.Screen());
        Click("Lobby/BottomMenu/_tab/Tabs0/OffState/OffStateButton");
        Click("Lobby/BottomMenu/_tab/Contents0/_missionBtn");
        Click("Lobby/BottomMenu/_tab/Tabs2/OffState/OffStateButton");
        Assert.Equal(CL_WeaponStoreCameraControl.EPageName.Map, CL_WeaponStoreCameraControl.Instance.CurrentPage);

        Restart();
        string screen = Game.Screen();
        Assert.True(CL_BottomMenu.Instance.IsOpened);
        Assert.DoesNotContain("_missionNew", screen);
        Assert.DoesNotContain("_Tab3New", screen);
        Assert.Contains("Lobby/BottomMenu/_tab/Contents0/_teamNew", screen);
        Assert.Contains("Lobby/ResourcesBar/Stone \"25\"", screen);
        Assert.Equal(1, Count(File.ReadAllText(Save("s3f0002")), "_Item_Bar_Magic001"));
        Assert.Empty(EngineHost.Exceptions);
    }

    static int Count(string text, string word)
    {
        return text.Split(new[] { word }, StringSplitOptions.None).Length - 1;
    }

    // M4
    [Fact]
    public void TheStageDetailStartsTheBattleWithTheChosenTeam()
    {
        Play();
        Click("Lobby/BottomMenu/_tab/Contents0/_missionBtn");
        Click("Lobby/StageSelectPage/Map/_Chapter_c00/Btn");
        Assert.Contains("StageListItem1/StageName \"First Steps\"", Game.Screen());
        Click("Lobby/StageSelectPage/Panel/ScrollViewContent/StageListItem1");
        string screen = Game.Screen();
        foreach (string shown in new[] { "ChapterNumber \"Chapter 1\"", "ChapterName \"The Store\"", "StageName \"First Steps\"", "SuggestedLevel \"1\"",
            "Wave \"2\"", "WinWay0 \"Clear every wave\"", "ExtraTarget1 \"No teammate falls\"", "Team/TeamName \"Team 1\"", "Team/Units1/levelText \"5\"" })
            Assert.Contains(Detail + shown, screen);

        Click(Detail + "StageEnterBtn");
        Assert.Equal("_Stage_c00s01n", CGlobalManager.Battle.BattleParam.levelId);
        var team = CGlobalManager.Battle.BattleParam.teamData[0].teamData;
        Assert.Equal(EB_Team.Player1, team.m_teamName);
        Assert.Equal(new[] { "_Unit_c0001", "_Unit_c0004" }, team.m_unit.Select(u => u.m_unitId));
        Assert.Equal(new[] { 5, 5 }, team.m_unit.Select(u => u.m_level));
        Assert.Equal(new[] { "_Card_wd001v1" }, team.m_unit[1].m_card);
        Assert.Equal("Lobby/StageSelect/StagePanel", Url);
        Assert.Empty(EngineHost.Exceptions);
        Game.Frames(300);
        Assert.Equal("Battle_c00", SceneManager.GetActiveScene().name);
    }

    // M4: a stage is listed when it is the first of its difficulty or its "Clear" stage is
    // unlocked, shown locked until that stage is cleared; stars are the "<stage>Star<i>" items.
    [Fact]
    public void StagesUnlockInTurnAndShowTheirStars()
    {
        Play();
        Click("Lobby/BottomMenu/_tab/Contents0/_missionBtn");
        Click("Lobby/StageSelectPage/Map/_Chapter_c01/Btn");
        string screen = Game.Screen();
        Assert.Contains("StageListItem0/StageName \"Courtyard\"", screen);
        Assert.Contains("StageListItem0/Locked", screen);
        Assert.Contains("StageListItem1/StageName \"Gate\"", screen);
        Assert.DoesNotContain("StageListItem1/Locked", screen);
        Assert.DoesNotContain("StageListItem2", screen);
        Assert.DoesNotContain("\"Keep\"", screen);
        Click("Lobby/StageSelectPage/Panel/ScrollViewContent/StageListItem0/Locked");
        Assert.Contains(Box + " \"Clear Gate[NORMAL] first.\"", Game.Screen());
        DismissBox();

        // As the battle result records a cleared stage and its stars.
        foreach (string item in new[] { "_Stage_c01s01n", "_Stage_c01s01nStar0", "_Stage_c01s01nStar2" })
            Player.Inventroy.AddItem(item, 1);
        Click("Lobby/StageSelectPage/Panel/NormalLevelBtn/button");
        screen = Game.Screen();
        Assert.Contains("StageListItem0/StageName \"Keep\"", screen);
        Assert.Contains("StageListItem0/Locked", screen);
        Assert.DoesNotContain("StageListItem1/Locked", screen);
        Assert.Contains("StageListItem2/StageName \"Gate\"", screen);
        Assert.Contains("StageListItem2/Stars0", screen);
        Assert.DoesNotContain("StageListItem2/Stars1", screen);
        Assert.Contains("StageListItem2/Stars2", screen);

        Click("Lobby/StageSelectPage/Panel/HardLevelBtn/button");
        screen = Game.Screen();
        Assert.Contains("StageListItem0/TeamLv \"8\"", screen);
        Assert.DoesNotContain("StageListItem1", screen);
        Assert.Contains("Lobby/StageSelectPage/Panel/HardContent", screen);
        Assert.DoesNotContain("Lobby/StageSelectPage/Panel/NormalContent", screen);
        // Two chapters: the one arrow shown leads to the other.
        Click("Lobby/StageSelectPage/Panel/" + (GameObject.Find("/Lobby/StageSelectPage/Panel/LeftArrow") != null ? "LeftArrow" : "RightArrow"));
        Assert.Contains("Lobby/StageSelectPage/Panel/ChapterNumber \"Chapter 1\"", Game.Screen());
        Assert.Empty(EngineHost.Exceptions);
    }

    // M4: the team arrows wrap around the four teams, the choice is kept, and an empty team
    // can't enter.
    [Fact]
    public void TheTeamChoiceWrapsAndAnEmptyTeamCantEnter()
    {
        Play();
        Click("Lobby/BottomMenu/_tab/Contents0/_teamBtn");
        Click("Lobby/TeamPage/Main/TeamBtn");
        Click(Formation + "RightTeamArrow");
        Click(Formation + "ClearTeamBtn");
        Assert.Equal(0, Player.TeamFormation.GetTeam(1).GetTeamMemberCount());

        Click("Lobby/BottomMenu/_tab/Contents0/_missionBtn");
        Click("Lobby/StageSelectPage/Map/_Chapter_c00/Btn");
        Click("Lobby/StageSelectPage/Panel/ScrollViewContent/StageListItem1");
        Click(Detail + "LeftTeam");
        Assert.Contains(Detail + "Team/TeamName \"Team 4\"", Game.Screen());
        Assert.Equal(3, PlayerPrefs.GetInt("StageDetail_TeamIndex"));
        Click(Detail + "RightTeam");
        Click(Detail + "RightTeam");
        string screen = Game.Screen();
        Assert.Contains(Detail + "Team/TeamName \"Team 2\"", screen);
        Assert.DoesNotContain(Detail + "Team/Units0/levelText", screen);

        Click(Detail + "StageEnterBtn");
        Assert.Contains(Box + " \"This team has no units.\"", Game.Screen());
        Assert.True(string.IsNullOrEmpty(CGlobalManager.Battle.BattleParam.levelId));
        Assert.Empty(EngineHost.Exceptions);
    }

    // M5
    [Fact]
    public void StarterUnitsFillTheDefaultTeamsAndASlotTakesAnotherUnit()
    {
        Play();
        var units = Player.UnitInventory.GetAllUnit();
        Assert.Equal(new[] { "_Unit_c0001", "_Unit_c0002", "_Unit_c0003", "_Unit_c0004" }, units.Select(u => u.UnitId));
        Assert.All(units, u => Assert.Equal(660, u.TotalExp));
        Assert.All(units, u => Assert.Equal(5, u.GetLevel()));
        Assert.Equal("_Card_sw001v1", Player.WeaponInventory.GetWeaponByInvId(units[0].WeaponInvIds.Single()).ActionId);
        Assert.Equal(4, Player.TeamFormation.GetTeamCount());
        Assert.All(Player.TeamFormation.GetAllTeam(), t => Assert.Equal(new[] { units[0].InvId, units[3].InvId, "", "" }, t.Units.Select(u => u.UnitInvId)));

        Click("Lobby/BottomMenu/_tab/Contents0/_teamBtn");
        Click("Lobby/TeamPage/Main/TeamBtn");
        var team = Find<CL_TeamFormationPage>(Formation.TrimEnd('/')).Teams[0];
        Assert.Equal("5", team.Units[0].lvText.m_text);
        Click(team.Units[2].UnitEditButton);
        Assert.Equal("Lobby/Team/TeamFormation/EditUnit", Url);
        var select = CUnitSelectPage.Instance;
        Assert.Equal("Lv.5 / 34", select.UnitItems[2].lvText.text);
        Click(select.UnitItems[2].Button);

        Assert.Equal("Lobby/Team/TeamFormation", Url);
        Assert.Equal(units[1].InvId, Player.TeamFormation.GetTeam(0).Units[2].UnitInvId);
        Assert.Contains("\"" + units[1].InvId + "\"", File.ReadAllText(Save("s3f0001")));
        Assert.Equal("5", team.Units[2].lvText.m_text);

        // The team renamed: the name field ends its edit.
        Find<CL_TeamFormationPage>(Formation.TrimEnd('/')).TeamNameInput.onEndEdit.Invoke("Vanguard");
        Assert.Equal("Vanguard", Player.TeamFormation.GetTeam(0).TeamName);
        Assert.Contains("\"Vanguard\"", File.ReadAllText(Save("s3f0001")));
        Assert.Empty(EngineHost.Exceptions);
    }

    // M5: a unit already in the team swaps slots with its weapons; the empty choice clears a
    // slot and the filled slots close up; a slot's saved weapons that don't fit its new unit's
    // class are dropped.
    [Fact]
    public void EditingASlotSwapsClearsAndValidates()
    {
        Play();
        var units = Player.UnitInventory.GetAllUnit();
        Click("Lobby/BottomMenu/_tab/Contents0/_teamBtn");
        Click("Lobby/TeamPage/Main/TeamBtn");
        var team = Find<CL_TeamFormationPage>(Formation.TrimEnd('/')).Teams[0];
        Click(team.Units[0].WeaponEditButton);
        Click(team.Units[0].WeaponSaveButton);
        Assert.Equal(units[0].WeaponInvIds, Player.TeamFormation.GetTeam(0).Units[0].WeaponInvIds);

        Click(team.Units[1].UnitEditButton);
        Click(CUnitSelectPage.Instance.UnitItems[1].Button);
        var slots = Player.TeamFormation.GetTeam(0).Units;
        Assert.Equal(new[] { units[3].InvId, units[0].InvId }, slots.Take(2).Select(u => u.UnitInvId));
        Assert.Empty(slots[0].WeaponInvIds);
        Assert.Equal(units[0].WeaponInvIds, slots[1].WeaponInvIds);

        Click(team.Units[1].UnitEditButton);
        Click(CUnitSelectPage.Instance.UnitItems[3].Button);
        slots = Player.TeamFormation.GetTeam(0).Units;
        Assert.Equal(units[2].InvId, slots[1].UnitInvId);
        Assert.Empty(slots[1].WeaponInvIds);

        Click(team.Units[0].UnitEditButton);
        Click(CUnitSelectPage.Instance.UnitItems[0].Button);
        Assert.Equal(new[] { units[2].InvId, "", "", "" }, Player.TeamFormation.GetTeam(0).Units.Select(u => u.UnitInvId));
        Assert.Empty(EngineHost.Exceptions);
    }

    // M5: the unit picker shows twelve entries a page, owned units in unit-database order after
    // the empty choice.
    [Fact]
    public void TheUnitPickerPagesByTwelve()
    {
        Play();
        // As the lottery adds the units it draws.
        foreach (string unit in new[] { "c0007", "c0008", "c0009", "c0010", "c0011", "c0012", "c0014", "c0017", "c0018", "c0020", "c0021", "c0029" })
            Player.UnitInventory.AddUnit("_Unit_" + unit);
        var owned = CB_Database_Unit.Get().unitData.Select(u => u.m_id).Where(id => Player.UnitInventory.GetUnitByUnitId(id) != null).ToList();
        Click("Lobby/BottomMenu/_tab/Contents0/_teamBtn");
        Click("Lobby/TeamPage/Main/TeamBtn");
        Click(Find<CL_TeamFormationPage>(Formation.TrimEnd('/')).Teams[0].Units[2].UnitEditButton);
        var select = CUnitSelectPage.Instance;
        Assert.Equal(11, select.UnitItems.Count(i => i.lvText.gameObject.activeSelf));
        Assert.DoesNotContain("UnitSelectPage/LeftArrow", Game.Screen());

        Click("UnitSelectPage/RightArrow");
        Assert.Equal(5, select.UnitItems.Count(i => i.lvText.gameObject.activeSelf));
        Assert.Contains("UnitSelectPage/LeftArrow", Game.Screen());
        Assert.DoesNotContain("UnitSelectPage/RightArrow", Game.Screen());
        Click(select.UnitItems[2].Button);
        Assert.Equal(Player.UnitInventory.GetUnitByUnitId(owned[13]).InvId, Player.TeamFormation.GetTeam(0).Units[2].UnitInvId);
        Assert.Empty(EngineHost.Exceptions);
    }

    // M5: the weapon picker lists owned cards of the unit's class that no deck of the team holds
    // (a card taken out of the deck is offered again, after another unit's deck was edited too);
    // a deck takes no more copies of a card than its deck limit; the deck is saved.
    [Fact]
    public void TheWeaponPickerFiltersAndKeepsTheDeckLimit()
    {
        Play();
        // As the lottery or the forge adds weapons.
        foreach (string card in new[] { "_Card_sw001v1", "_Card_bw001v1", "_Card_sw002v1", "_Card_sw002v1" })
            Player.WeaponInventory.AddWeapon(card);
        Click("Lobby/BottomMenu/_tab/Contents0/_teamBtn");
        Click("Lobby/TeamPage/Main/TeamBtn");
        var formation = Find<CL_TeamFormationPage>(Formation.TrimEnd('/'));
        Click(formation.Teams[0].Units[1].WeaponEditButton);
        Click(formation.Teams[0].Units[1].WeaponSaveButton);
        var unit = formation.Teams[0].Units[0];
        Click(unit.WeaponEditButton);
        Assert.Equal("Lobby/Team/TeamFormation/EditWeapon", Url);
        var cells = formation.WeaponSelect.GetComponentsInChildren<CWeaponSelectPage_WeaponItem>();
        Assert.Equal(new[] { "_Card_sw001v1", "_Card_sw002v1" }, cells.Select(c => c.ActionData.m_desc.m_id).OrderBy(id => id));
        Assert.Contains("WeaponCount \"x2\"", Game.Screen());
        var slot = unit.WeaponDeck.GetComponentInChildren<CL_TeamFormation_UnitItem_WeaponItem>();

        Drag(cells.Single(c => c.ActionData.m_desc.m_id == "_Card_sw002v1"), slot);
        string first = unit.WeaponDeck.GetWeaponList().Single();
        Assert.Equal("_Card_sw002v1", Player.WeaponInventory.GetWeaponByInvId(first).ActionId);
        cells = formation.WeaponSelect.GetComponentsInChildren<CWeaponSelectPage_WeaponItem>();
        Assert.Contains("WeaponCount \"x1\"", Game.Screen());
        Assert.Contains("WeaponCount \"x2\"", Game.Screen());
        Drag(cells.Single(c => c.ActionData.m_desc.m_id == "_Card_sw002v1"), slot);
        Assert.Contains(Box + " \"A deck holds at most 1 of this weapon.\"", Game.Screen());
        Assert.Equal(new[] { first }, unit.WeaponDeck.GetWeaponList());
        DismissBox();

        Click(unit.WeaponSaveButton);
        Assert.Equal("Lobby/Team/TeamFormation", Url);
        Assert.Equal(new[] { first }, Player.TeamFormation.GetTeam(0).Units[0].WeaponInvIds);
        Assert.Contains("\"" + first + "\"", File.ReadAllText(Save("s3f0001")));
        Assert.Empty(EngineHost.Exceptions);
    }

    // M6
    [Fact]
    public void TheUnitListOpensTheUnitDetail()
    {
        Play();
        Click("Lobby/BottomMenu/_tab/Contents0/_teamBtn");
        Click("Lobby/TeamPage/Main/CharListBtn");
        Assert.Equal("Lobby/Team/UnitList", Url);
        Click(CUnitSelectPage.Instance.UnitItems[0].Button);
        Assert.Equal("Lobby/Team/UnitList/UnitDetail", Url);
        string screen = Game.Screen();
        // _Unit_c0001 at level 5: HpMax 120|1 ~ 600|50 gives 120 + 480·4/49.
        foreach (string shown in new[] { "UnitName \"Aldo\"", "UnitTitle \"Swordsman\"", "Lv \"5/34\"", "Hp \"159\"", "Siz \"2\"", "Mov \"6\"", "ActiveSkillName \"No active skill\"",
            "PassiveSkillName \"No passive skill\"" })
            Assert.Contains("Lobby/TeamPage/UnitListPage/UnitDetail/" + shown, screen);

        Click("Lobby/TeamPage/UnitListPage/UnitDetail/Show3D");
        Assert.Contains("Unit3DWrap/Unit3DController/spawnParent/_unit_c0001(Clone)", Game.Screen());
        Assert.Empty(EngineHost.Exceptions);
    }

    // M6: the model is put on the layer of the camera's mask, and another unit's detail replaces it.
    [Fact]
    public void TheDetailModelTakesTheMaskLayerAndIsReplaced()
    {
        Play();
        Click("Lobby/BottomMenu/_tab/Contents0/_teamBtn");
        Click("Lobby/TeamPage/Main/CharListBtn");
        Click(CUnitSelectPage.Instance.UnitItems[0].Button);
        Click("Lobby/TopMenu/_backBtn");
        Assert.Equal("Lobby/Team/UnitList", Url);
        Click(CUnitSelectPage.Instance.UnitItems[3].Button);
        Assert.Contains("UnitDetail/UnitName \"Dara\"", Game.Screen());
        var parent = UnityEngine.Object.FindObjectOfType<CL_UnitDetail_3DController>(true).spawnParent;
        Assert.Equal(new[] { "_unit_c0004(Clone)" }, parent.Cast<Transform>().Select(t => t.name));
        var model = parent.Cast<Transform>().Single();
        Assert.Equal(8, model.gameObject.layer);
        Assert.All(model.Cast<Transform>(), t => Assert.Equal(8, t.gameObject.layer));
        Assert.Empty(EngineHost.Exceptions);
    }

    // M7
    [Fact]
    public void AForgeRequestTakesItsMaterialsAndIsSaved()
    {
        Play();
        Player.Inventroy.AddItem("_Item_Ore001", 2); // as a battle reward
        Click("Lobby/BottomMenu/_tab/Tabs1/OffState/OffStateButton");
        Click("Lobby/BottomMenu/_tab/Contents1/_forgeBtn");
        Assert.Equal("Lobby/Forge/ForgeRequest", Url);
        string screen = Game.Screen();
        Assert.Contains(Forge + "RequestList/forgeNumber \"Forging: 0/6\"", screen);
        Assert.Contains(Forge + "FurnaceLevel/ForgeLevelNumber \"1\"", screen);

        Click(Forge + "RequestList/Content/Request0/Wrap/PageContents0/AddForgeRequest");
        Assert.Equal("Lobby/Forge/ForgeRequest/ForgeItemList", Url);
        Click(Forge + "ItemList/Furnace/FurnaceItem0");
        screen = Game.Screen();
        Assert.Contains(Forge + "ItemList/ItemDetail/MaterialTrs0/ItemView(Clone)/Text \"2/1\"", screen);
        Assert.Contains(Forge + "ItemList/ItemDetail/TimeNeed \"00:01:00\"", screen);
        Click(Forge + "ItemList/ItemDetail/ForgeCountRightBtn");
        screen = Game.Screen();
        Assert.Contains(Forge + "ItemList/ItemDetail/ForgeCountText \"2\"", screen);
        Assert.Contains(Forge + "ItemList/ItemDetail/MaterialTrs0/ItemView(Clone)/Text \"2/2\"", screen);
        Assert.DoesNotContain(Forge + "ItemList/ItemDetail/ForgeCountRightBtn", screen);

        Click(Forge + "ItemList/ItemDetail/ForgeButton");
        Assert.Equal("Lobby/Forge/ForgeRequest", Url);
        Game.Frames(3);
        Assert.Contains(Forge + "RequestList/forgeNumber \"Forging: 2/6\"", Game.Screen());
        Assert.Contains("PageContents1/ProgressPage/TimeLeft \"00:00:5", Game.Screen());
        Assert.Equal(new[] { "1", "2" }, Player.Forge.GetAllForgeRequest().Select(r => r.ForgeRequestId));
        Assert.Equal(TimeSpan.FromMinutes(1), Player.Forge.GetForgeRequest("1").TimeNeed);
        Assert.False(Player.Inventroy.ItemExist("_Item_Ore001"));
        Assert.Equal(2, Count(File.ReadAllText(Save("s3f0005")), "_Recipe_sw001v1"));
        Assert.Contains("\"_Item_Ore001\",\"Quantity\":0", File.ReadAllText(Save("s3f0002")));
        Assert.Empty(EngineHost.Exceptions);
    }

    // M7: a recipe above the furnace level or short of materials forges nothing; a blueprint
    // recipe is listed only with its blueprint; the class chips filter the list.
    [Fact]
    public void TheForgeChecksLevelMaterialsAndBlueprints()
    {
        Play();
        Click("Lobby/BottomMenu/_tab/Tabs1/OffState/OffStateButton");
        Click("Lobby/BottomMenu/_tab/Contents1/_forgeBtn");
        Click(Forge + "RequestList/Content/Request0/Wrap/PageContents0/AddForgeRequest");
        var list = Find<CL_ForgeRequest_ItemList>(Forge + "ItemList");
        Assert.DoesNotContain(Forge + "ItemList/BluePrint/BluePrintItem0", Game.Screen());
        var items = list.GetComponentsInChildren<CL_ForgeRequest_ItemListItem>();
        Assert.Equal(2, items.Length);

        Player.Inventroy.AddItem("_Item_Ore001", 5);
        Click(items[1]);
        Click(Forge + "ItemList/ItemDetail/ForgeButton");
        Assert.Contains(Box + " \"The furnace level is too low.\"", Game.Screen());
        DismissBox();
        Assert.Equal("Lobby/Forge/ForgeRequest/ForgeItemList", Url);
        Assert.Equal(5, Player.Inventroy.GetAItemByItemId("_Item_Ore001").Quantity);

        var ore = Player.Inventroy.GetAItemByItemId("_Item_Ore001");
        ore.Quantity = 0;
        Player.Inventroy.SetItem(ore);
        Click(items[0]);
        Click(Forge + "ItemList/ItemDetail/ForgeButton");
        Assert.Contains(Box + " \"Not enough materials.\"", Game.Screen());
        DismissBox();
        Assert.Empty(Player.Forge.GetAllForgeRequest());

        Player.Inventroy.AddItem("_Item_Blueprint_sw002", 1);
        Click(Forge + "ItemList/Sword/Button");
        Assert.Contains(Forge + "ItemList/BluePrint/BluePrintItem0", Game.Screen());
        Assert.Equal(new[] { "_Card_sw001v1", "_Card_sw002v1" }, list.GetComponentsInChildren<CL_ForgeRequest_ItemListItem>().Select(Product));
        Click(Forge + "ItemList/Sword/Button");
        Click(Forge + "ItemList/Bow/Button");
        Assert.Equal(new[] { "_Card_bw001v1" }, list.GetComponentsInChildren<CL_ForgeRequest_ItemListItem>().Select(Product));
        Assert.Empty(EngineHost.Exceptions);
    }

    static string Product(CL_ForgeRequest_ItemListItem item)
    {
        return ((CRecipeData)typeof(CL_ForgeRequest_ItemListItem).GetField("_recipe", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(item)).m_product;
    }

    // M7: a request finishes when its time has passed (here: the game started again an hour
    // later); redeeming gives the weapon, and forge experience once per recipe.
    [Fact]
    public void AFinishedRequestIsRedeemedForItsWeapon()
    {
        Play();
        Player.Inventroy.AddItem("_Item_Ore001", 2);
        Click("Lobby/BottomMenu/_tab/Tabs1/OffState/OffStateButton");
        Click("Lobby/BottomMenu/_tab/Contents1/_forgeBtn");
        Click(Forge + "RequestList/Content/Request0/Wrap/PageContents0/AddForgeRequest");
        Click(Forge + "ItemList/Furnace/FurnaceItem0");
        Click(Forge + "ItemList/ItemDetail/ForgeCountRightBtn");
        Click(Forge + "ItemList/ItemDetail/ForgeButton");
        Game.Frames(3);
        Assert.DoesNotContain("FinishPage", Game.Screen());

        var start = Player.Forge.GetForgeRequest("1").TimeStart;
        File.WriteAllText(Save("s3f0005"), File.ReadAllText(Save("s3f0005")).Replace(start.ToString(), start.AddHours(-1).ToString()));
        Restart();
        Click("Lobby/BottomMenu/_tab/Tabs1/OffState/OffStateButton");
        Click("Lobby/BottomMenu/_tab/Contents1/_forgeBtn");
        Game.Frames(3);
        Assert.Contains("Request0/Wrap/PageContents1/FinishPage/RedeemBtn", Game.Screen());
        Click(Forge + "RequestList/Content/Request0/Wrap/PageContents1/FinishPage/RedeemBtn");
        Assert.Equal(30, Player.Forge.ForgeExp);
        Game.Frames(3);
        Click(Forge + "RequestList/Content/Request0/Wrap/PageContents1/FinishPage/RedeemBtn");
        Assert.Equal(30, Player.Forge.ForgeExp);
        Assert.Contains(Forge + "RequestList/forgeNumber \"Forging: 0/6\"", Game.Screen());
        Assert.Equal(3, Player.WeaponInventory.GetWeaponByActionId("_Card_sw001v1").Length);
        Assert.NotNull(Player.Forge.GetHistory("2"));
        Assert.Contains("\"ForgeExp\":30", File.ReadAllText(Save("s3f0005")));
        Assert.Equal(3, Count(File.ReadAllText(Save("s3f0004")), "_Card_sw001v1"));
        Assert.Empty(EngineHost.Exceptions);
    }
}
