/*
 * Tests that the player's save files survive a save and load, and the rules the save manager
 * keeps. Title boots the title scene with unit, action and recipe databases built from the inline
 * text below, then passes the five Load operations of the current player info to MetaGame.Run.
 * Each test changes that player info, saves it, and checks the files, ids and values that come
 * back.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// M9: the player's save files (JsonUtility under persistentDataPath/sv) through the save manager.
public class SaveTests
{
    /// <summary>
    /// The one unit lists two default weapons. Adding it therefore also creates weapons with ids 2
    /// and 3, after the unit's own id 1, as the round-trip test expects.
    /// </summary>
    const string Units = "UnitList:\n- { ID: _Unit_s, Class: [Sword], Rarity: 1, Size: 0.5, Block: true, BaseDelay: 10, MoveDistance: 3, HpMax: 100, Str: 10, Int: 10, Def: 10, Res: 10, PrefabID: p, Param: { DefWeapons: [_Card_s, _Card_u] } }\n";
    const string Actions = "ActionList:\n- { Desc: { ID: _Card_s, UnitClass: [Sword], Rarity: 1 }, ActionType: Hit }\n- { Desc: { ID: _Card_u, UnitClass: [Sword], Rarity: 1 }, ActionType: Hit, m_param: { UnlimitedStock: true } }\n";
    /// <summary>
    /// Forging this recipe uses 2 _Item_Ore. In the round-trip test, 5 ore minus 2 leaves the 3
    /// checked after reload, and the one-minute Time comes back as the request's TimeNeed.
    /// </summary>
    const string Recipes = "RecipeList:\n- { ID: _Recipe_s, Type: Furnace, Time: \"00:01:00\", FurnaceLevel: 1, Product: _Card_s, Material: [{ Item: _Item_Ore, Quantity: 2 }], BlueprintId: \"\" }\n";

    static CPlayerInfo Title()
    {
        // Each lambda builds one database from its text under the asset name given with it.
        MetaGame.Title(
            () => MetaGame.Database<CB_Database_Unit, CB_UnitList>("_db_unit", Units),
            () => MetaGame.Database<CB_Database_Action, CB_ActionList>("_db_action", Actions),
            () => MetaGame.Database<CB_Database_Recipe, CRecipeList>("_db_recipe", Recipes));
        CPlayerInfo info = CGlobalManager.Instance.PlayerInfo;
        // The player info must be loaded before a test uses it, so the five Load operations run
        // here.
        MetaGame.Run(info.Inventroy.Load(), info.UnitInventory.Load(), info.WeaponInventory.Load(), info.TeamFormation.Load(), info.Forge.Load());
        return info;
    }

    // M9: a unit with its default weapons, a team, materials and a forge request are saved and
    // read back in a new session; the title's lobby-or-first-stage choice sees the team file.
    [Fact]
    public void SaveFilesRoundTripAcrossSessions()
    {
        CPlayerInfo info = Title();
        Assert.False(info.TeamFormation.SaveExist());
        var unit = info.UnitInventory.AddUnit("_Unit_s");
        // This exp is expected to give level 34, the cap, after reload.
        unit.TotalExp = 370371;
        info.UnitInventory.SetUnit(unit);
        info.Inventroy.AddItem("_Item_Ore", 5);
        var team = info.TeamFormation.GetTeam(1);
        team.TeamName = "Meta";
        team.Units[0].UnitInvId = unit.InvId;
        info.TeamFormation.SetTeam(team);
        // A non-null result means the forge request was made and the 2 ore were taken.
        Assert.NotNull(info.Forge.Forge(CDatabase.getRecipe("_Recipe_s")));
        MetaGame.Run(info.Inventroy.Save(), info.UnitInventory.Save(), info.WeaponInventory.Save(), info.TeamFormation.Save(), info.Forge.Save());
        Assert.True(info.TeamFormation.SaveExist());

        // Same data folder, and unlike TestGame.Play it is not emptied, so the new session reads
        // the files saved just above.
        Game.Setup(TestGame.DataFolder);
        SceneManager.LoadScene("Title");
        Game.Frames(1);
        info = CGlobalManager.Instance.PlayerInfo;
        MetaGame.Run(info.Inventroy.Load(), info.UnitInventory.Load(), info.WeaponInventory.Load(), info.TeamFormation.Load(), info.Forge.Load());
        unit = Assert.Single(info.UnitInventory.GetAllUnit());
        Assert.Equal(new[] { "_Unit_s", "1", "2", "3" }, new[] { unit.UnitId, unit.InvId, unit.WeaponInvIds[0], unit.WeaponInvIds[1] });
        Assert.Equal(34, unit.GetLevel());
        Assert.Equal("_Card_u", info.WeaponInventory.GetWeaponByInvId("3").ActionId);
        Assert.Equal(3, info.Inventroy.GetAItemByItemId("_Item_Ore").Quantity);
        // Four teams come back, though only team 1 was set.
        Assert.Equal(4, info.TeamFormation.GetTeamCount());
        team = info.TeamFormation.GetTeam(1);
        Assert.Equal("Meta", team.TeamName);
        Assert.Equal(new[] { "_Card_s", "_Card_u" }, team.Units[0].GetWeaponsAsActionId());
        var request = Assert.Single(info.Forge.GetAllForgeRequest());
        Assert.Equal("1", request.ForgeRequestId);
        Assert.Equal("_Recipe_s", request.RecipeId);
        Assert.Equal(TimeSpan.FromMinutes(1), request.TimeNeed);
        Assert.Empty(EngineHost.Exceptions);
    }

    // M9: a save is written only when marked dirty; Load reads the file once, ReLoad again; items,
    // units and weapons take their ids from one counter; a unit's level follows its exp.
    [Fact]
    public void SaveRules()
    {
        CPlayerInfo info = Title();
        var inventory = CGlobalManager.Instance.SaveManager.GetLoadOperation<CSaveManager.Inventory_SaveFile>();
        MetaGame.Run(info.Inventroy.Save());
        // Nothing has been changed yet, so Save writes no file.
        Assert.False(inventory.FileExist());

        var unit = info.UnitInventory.AddUnit("_Unit_s");
        Assert.Equal("1", unit.InvId);
        Assert.Equal("1", info.UnitInventory.AddUnit("_Unit_s").InvId);
        Assert.Equal("3", info.WeaponInventory.AddWeapon("_Card_u").InvId);
        Assert.Equal("4", info.WeaponInventory.AddWeapon("_Card_s").InvId);
        info.Inventroy.AddItem("_Item_Ore", 1);
        Assert.Equal("5", info.Inventroy.GetAItemByItemId("_Item_Ore").InvId);
        MetaGame.Run(info.Inventroy.Save());
        Assert.True(inventory.FileExist());

        // This writes g_Id 9 straight through the save manager, around the player info. Load keeps
        // the 5 it has already read, and only ReLoad sees the 9.
        MetaGame.Run(CGlobalManager.Instance.SaveManager.Save(new CSaveManager.Inventory_SaveFile { g_Id = 9 }));
        MetaGame.Run(info.Inventroy.Load());
        Assert.Equal(5, inventory.Data.g_Id);
        MetaGame.Run(inventory.ReLoad());
        Assert.Equal(9, inventory.Data.g_Id);

        // The exp given for a level reaches it (units join at 5; 34 is the cap); exp stops past
        // the cap.
        foreach (int level in new[] { 1, 5, 34 })
            Assert.Equal(level, CPlayerInfo.GetUnitLevelFromTotalExp(CPlayerInfo.GetTotalExplFromLevel(level)));
        // Exp far past the cap still gives level 34.
        unit.TotalExp = int.MaxValue;
        Assert.Equal(34, unit.GetLevel());
        Assert.Empty(EngineHost.Exceptions);
    }
}
