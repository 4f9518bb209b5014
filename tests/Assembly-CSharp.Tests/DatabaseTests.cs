/*
 * Tests that the eight YAML-defined databases, the asset lookup and the settings assets load and
 * answer as the game expects. Title builds a title session whose databases come from YAML text,
 * and each test then reads rows through the static CDatabase getters or the asset loaders. Dispose
 * runs after every test, and its new session keeps one test's registered databases and assets from
 * reaching the next.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using YamlDotNet.RepresentationModel;

// M13: the databases, the asset lookup and the settings assets.
public class DatabaseTests : IDisposable
{
    /// <summary>
    /// One unit row. The "a|b ~ c|d" values are curves checked by DatabaseLookups, and "Level: 5~"
    /// limits the first skill to level 5 and up, while the second skill has no limit.
    /// </summary>
    const string Units = @"UnitList:
- ID: _Unit_m
  Class: [Sword]
  Rarity: 1
  Size: 0.5
  Block: true
  BaseDelay: 30|1 ~ 20|50
  MoveDistance: 3
  HpMax: 100|1 ~ 1090|100
  Str: 10
  Int: 10
  Def: 10
  Res: 10
  PrefabID: p
  Param: { Skill: [{ ActionId: _Card_a, Level: 5~ }, { ActionId: _Card_b }] }
";

    static void Title(string units = Units)
    {
        // Each lambda registers one database under its asset id, built from a YAML list.
        // Cross-references such as the recipe's product _Card_m and the chapter stage _Stage_m
        // point at rows defined in the other lists here.
        MetaGame.Title(
            () => MetaGame.Database<CB_Database_Unit, CB_UnitList>("_db_unit", units),
            () => MetaGame.Database<CB_Database_Action, CB_ActionList>("_db_action", "ActionList:\n- { Desc: { ID: _Card_m, UnitClass: [Sword], Rarity: 1 }, ActionType: Hit, m_param: { DeckLimit: 2 } }\n"),
            () => MetaGame.Database<CB_Database_Level, CB_LevelList>("_db_level", "LevelList:\n- { ID: _Stage_m, Type: Wave, SceneName: MetaField, Param: { Wave: [{}, {}] } }\n"),
            () => MetaGame.Database<CB_Database_Buff, CB_Database_BuffList>("_db_buff", "BuffList:\n- { ID: _Buff_m, Param: { Type: Poison } }\n"),
            () => MetaGame.Database<CB_Database_ActionAnimation, CB_Database_ActionAnimationList>("_db_actionanimation", "ActionAnimationList:\n- { ID: _AA_m, Param: { Time: 0.5 } }\n"),
            () => MetaGame.Database<CB_Database_Item, CB_ItemList>("_db_item", "ItemList:\n- { ID: _Item_Ore, Type: item, Icon: _icon_ore }\n"),
            () => MetaGame.Database<CB_Database_Recipe, CRecipeList>("_db_recipe", "RecipeList:\n- { ID: _Recipe_m, Type: Furnace, Time: \"00:01:00\", FurnaceLevel: 1, Product: _Card_m, Material: [{ Item: _Item_Ore, Quantity: 2 }], BlueprintId: \"\" }\n"),
            () => MetaGame.Database<CB_Database_Chapter, CB_ChapterList>("_db_chapter", "ChapterList:\n- { ID: C1, Order: 1, ChapterNumber: \"1\", Stages: [{ ID: _Stage_m, StageLevelName: HARD, TeamLevel: 3, Win: [Clear] }] }\n"));
    }

    public void Dispose()
    {
        // xUnit disposes the class after each test, so the session set up by Title or
        // RegisterAsset is dropped here.
        MetaGame.NewSession();
    }

    // M13: the databases, imported from YAML, load through the title's CDatabase.OnEnable; each of
    // the eight lookups finds its row, and a page's own Get() sees the same rows.
    [Fact]
    public void DatabasesLoadThroughTheGlobalManager()
    {
        // The shipped data holds the title's first stage, and its chapter stage for the result.
        TestGame.Play("Title");
        // These ids come from the shipped data loaded by the Title scene, not from the YAML above.
        Assert.NotNull(CDatabase.getLevelData("_Stage_c00s01n"));
        Assert.NotNull(CDatabase.Chapter.getChapterStageData("_Stage_c00s01n"));
        Assert.Empty(EngineHost.Exceptions);

        // Replaces the shipped databases with the YAML rows, so every lookup below resolves
        // against Title's lists.
        Title();
        Assert.Equal("Sword", CDatabase.getUnitData("_Unit_m").m_class[0]);
        Assert.Equal(2, CDatabase.getActionData("_Card_m").m_param.GetInt("DeckLimit", 0));
        Assert.Equal(2, CDatabase.getLevelData("_Stage_m").m_param.GetArray("Wave").Count);
        Assert.Equal("Poison", CDatabase.getBuffData("_Buff_m").m_buffData.GetString("Type", null));
        Assert.Equal(0.5f, CDatabase.getActionAnimationData("_AA_m").m_ActionAnimationData.GetFloat("Time", 0));
        Assert.Equal("_icon_ore", CDatabase.getItemData("_Item_Ore").m_iconId);
        Assert.Equal("_Card_m", CDatabase.getRecipe("_Recipe_m").m_product);
        CB_ChapterStageData stage = CDatabase.Chapter.getChapterStageData("_Stage_m");
        Assert.Equal(EStageLevelName.HARD, stage.m_stageLevelName);
        Assert.Same(CDatabase.Chapter.getChapterData("C1"), stage.ChapterData);
        Assert.Same(stage.ChapterData, Assert.Single(CDatabase.Chapter.getAllChapterData()));
        Assert.Single(CB_Database_Recipe.Get().AllRows);
        Assert.Empty(EngineHost.Exceptions);
    }

    // M13: the first row of an id wins; getActionData gives a copy each time, and null for an
    // unknown id; getUnitDataWithLevel reads the curves at the level (between, at and past their
    // points) and keeps only the skills the level allows.
    [Fact]
    public void DatabaseLookups()
    {
        // The unit list is given twice, the second copy with PrefabID q, to show how duplicate ids
        // resolve.
        MetaGame.Title(
            () => MetaGame.Database<CB_Database_Unit, CB_UnitList>("_db_unit", Units, Units.Replace("PrefabID: p", "PrefabID: q")),
            () => MetaGame.Database<CB_Database_Action, CB_ActionList>("_db_action", "ActionList:\n- { Desc: { ID: _Card_m }, ActionType: Hit, m_param: { DeckLimit: 2 } }\n"));
        // Both duplicate rows are kept in the list, yet the lookup below returns the first one's
        // prefab, p.
        Assert.Equal(2, CGlobalManager.Database.UnitDatabase.unitData.Count);
        Assert.Equal("p", CDatabase.getUnitData("_Unit_m").m_prefabId);

        // The returned row is a copy, so this write must not show up in the next lookup.
        CDatabase.getActionData("_Card_m").m_param.SetInt("DeckLimit", 9);
        Assert.Equal(2, CDatabase.getActionData("_Card_m").m_param.GetInt("DeckLimit", 0));
        Assert.Null(CDatabase.getActionData("_Card_none"));

        // Each call builds a new levelled row rather than handing out a shared one.
        Assert.NotSame(CDatabase.getUnitDataWithLevel("_Unit_m", 1), CDatabase.getUnitDataWithLevel("_Unit_m", 1));
        // Worked example: HpMax 100|1 ~ 1090|100 gives 100 at level 1, 100 + 990 × 49/99 = 590 at
        // level 50, 1090 at level 100, and stays at 1090 past it. BaseDelay 30|1 ~ 20|50 is
        // expected to read 30 at levels 1 and 49 and 20 at levels 50 and 99.
        var hp = new[] { 1, 50, 100, 120 };
        var delay = new[] { 1, 49, 50, 99 };
        for (int i = 0; i < hp.Length; i++)
        {
            Assert.Equal(new[] { 100, 590, 1090, 1090 }[i], CDatabase.getUnitDataWithLevel("_Unit_m", hp[i]).m_hpMax);
            Assert.Equal(new[] { 30, 30, 20, 20 }[i], CDatabase.getUnitDataWithLevel("_Unit_m", delay[i]).m_baseDelay);
        }
        // At level 4 the "5~" skill is dropped, leaving only _Card_b. At level 5 both skills are
        // kept.
        Assert.Equal(1, CDatabase.getUnitDataWithLevel("_Unit_m", 4).m_param.GetArray("Skill").Count);
        Assert.Equal(2, CDatabase.getUnitDataWithLevel("_Unit_m", 5).m_param.GetArray("Skill").Count);
    }

    /// <summary>
    /// Wraps an asset in a CAssetPackage so GetAsset has to unwrap it through m_object.
    /// </summary>
    static CAssetPackage Package(UnityEngine.Object asset)
    {
        var package = ScriptableObject.CreateInstance<CAssetPackage>();
        package.m_object = asset;
        return package;
    }

    // M13: an asset id is looked up in the loader's cache, then as a plain asset of the type, then
    // as a package holding one; the async loader finds packaged objects.
    [Fact]
    public void AssetLookupOrder()
    {
        TestGame.Play("Title");
        Sprite plain = new Sprite(), packed = new Sprite();
        EngineHost.RegisterAsset("_sprite_plain", plain);
        EngineHost.RegisterAsset("_sprite_packed", Package(packed));
        Assert.Same(plain, CAssetLoader.GetAsset<Sprite>("_sprite_plain"));
        Assert.Same(packed, CAssetLoader.GetAsset<Sprite>("_sprite_packed"));
        // A plain asset of another type is not returned, and an empty id gives null.
        Assert.Null(CAssetLoader.GetAsset<Texture2D>("_sprite_plain"));
        Assert.Null(CAssetLoader.GetAsset<Sprite>(""));
        var loader = new CAssetLoader.ObjectLoader<Sprite>();
        MetaGame.Run(loader.GetAsset("_sprite_packed"));
        Assert.Same(packed, loader.obj);

        // Once LoadOnCache has cached the packed sprite, re-registering the id has no effect until
        // CleanCache empties the cache and the new package is found.
        MetaGame.Run(CAssetLoader.LoadOnCache("_sprite_packed"));
        EngineHost.RegisterAsset("_sprite_packed", Package(new Sprite()));
        Assert.Same(packed, CAssetLoader.GetAsset<Sprite>("_sprite_packed"));
        CAssetLoader.CleanCache();
        Assert.NotSame(packed, CAssetLoader.GetAsset<Sprite>("_sprite_packed"));
    }

    // M13: the battle settings (_st_battle) and the game constants (_db_gamesetting, a CSON) are
    // read from their assets; without them their getters throw.
    [Fact]
    public void SettingsAssets()
    {
        // A fresh engine and session leave _st_battle and _db_gamesetting unregistered, so both
        // getters throw.
        EngineHost.Reset(Path.Combine(TestGame.DataFolder, "persistent"));
        MetaGame.NewSession();
        Assert.Throws<NullReferenceException>(() => CB_Setting.MAX_SP);
        Assert.Throws<NullReferenceException>(() => CGameSetting.Get());

        var battle = ScriptableObject.CreateInstance<CB_Setting>();
        // m_MAX_SP is private, so reflection sets it. MAX_CARD is never set here and reads 7 from
        // the new instance.
        typeof(CB_Setting).GetField("m_MAX_SP", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(battle, 9);
        EngineHost.RegisterAsset("_st_battle", battle);
        Assert.Equal(new[] { 9, 7 }, new[] { CB_Setting.MAX_SP, CB_Setting.MAX_CARD });

        var yaml = new YamlStream();
        yaml.Load(new StringReader("ActionId: { Move: _card_move, Wait: _card_wait }\nStatMultiple: { A: { Value: 1.5 } }\n"));
        var bytes = new MemoryStream();
        // The constants go from YAML to CSON, then to protobuf bytes, and are wrapped as the text
        // asset that CGameSetting reads back into GameConstant.
        ProtoBuf.Serializer.Serialize(bytes, CSON.LoadCSONByYaml(yaml.Documents[0].RootNode));
        var constants = ScriptableObject.CreateInstance<CGameSetting>();
        constants.m_Data = EngineHost.NewTextAsset("_db_gamesetting", bytes.ToArray());
        EngineHost.RegisterAsset("_db_gamesetting", constants);
        Assert.Equal("_card_wait", CGameSetting.Get().GameConstant.GetObject("ActionId").GetString("Wait", ""));
        Assert.Equal(1.5f, CGameSetting.Get().GameConstant.GetObject("StatMultiple").GetObject("A").GetFloat("Value", 0));
    }
}
