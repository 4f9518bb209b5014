using System.IO;
using IxriTro.Discription.Standard;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using YamlDotNet.RepresentationModel;

// M14: CSON, the game's key/value document.
public class CsonTests
{
    [Fact]
    public void PlaygroundShowsTheEnumReadBack()
    {
        EngineHost.Reset(Path.Combine(Path.GetTempPath(), "cson-tests"));
        var go = new GameObject("Playground");
        var text = go.AddComponent<Text>();
        go.AddComponent<Playground>().text = text;
        EngineHost.Step();
        Assert.Equal("TEST2", text.text);
    }

    [Fact]
    public void ReflectionRoundTripKeepsFieldsUnderTheirKeys()
    {
        var t = new testClass { int1 = 2, string1 = "jjj", intP = 7, test = new CSON() };
        t.test["jj"].Int = 1;
        t.intArr.Add(10);
        t.intArr2[2] = 4;
        t.m_length = new CMath.CGridUnit(5f);

        CSON cson = CSON.ToCSON<testClass>(t);
        Assert.Equal(2, cson.GetInt("ii", 0));
        Assert.Equal("jjj", cson.GetString("ss", null));
        Assert.Equal(7, cson.GetInt("iP", 0));

        // Through the protobuf wire form, as database params travel.
        var stream = new MemoryStream();
        ProtoBuf.Serializer.Serialize(stream, cson);
        stream.Position = 0;
        testClass back = CSON.FromCSON<testClass>(ProtoBuf.Serializer.Deserialize<CSON>(stream));

        Assert.Equal(2, back.int1);
        Assert.Equal("jjj", back.string1);
        Assert.Equal(7, back.intP);
        Assert.Equal(new[] { 10 }, back.intArr);
        Assert.Equal(new[] { 0, 0, 4 }, back.intArr2);
        Assert.Equal(1, back.test["jj"].Int);
        Assert.Equal(0f, back.m_length.unit);
    }

    // A document from YAML through the game's own importer, as database params are made.
    static CSON Yaml(string text)
    {
        var yaml = new YamlStream();
        yaml.Load(new StringReader(text));
        return CSON.LoadCSONByYaml(yaml.Documents[0].RootNode);
    }

    // The importer types untagged scalars int, float, bool, else string; a tag forces the type,
    // and a value that does not parse as it stays a string; mappings are objects, sequences
    // arrays; anything but a mapping is no document.
    [Fact]
    public void YamlImporterTypesScalars()
    {
        CSON cson = Yaml("I: 3\nF: 3.5\nB: true\nS: abc\nTI: !i 4\nTF: !f 2\nTS: !s 5\nTG: !g 1.5\nTB: !b false\nTA: !a _sprite\nBad: !i x\nO: { K: 1 }\nA: [1, { K: 2 }, [3]]\n");
        var type = new[] { "I", "F", "B", "S", "TI", "TF", "TS", "TG", "TB", "TA", "Bad", "O", "A" };
        var expected = new[] { CSON.Element.EElementType.INTEGER, CSON.Element.EElementType.FLOAT, CSON.Element.EElementType.BOOLEAN, CSON.Element.EElementType.STRING,
            CSON.Element.EElementType.INTEGER, CSON.Element.EElementType.FLOAT, CSON.Element.EElementType.STRING, CSON.Element.EElementType.GRID, CSON.Element.EElementType.BOOLEAN,
            CSON.Element.EElementType.ASSET, CSON.Element.EElementType.STRING, CSON.Element.EElementType.OBJECT, CSON.Element.EElementType.ARRAY };
        for (int i = 0; i < type.Length; i++)
            Assert.Equal(expected[i], cson[type[i]].ElementType);
        Assert.Equal(3.5f, cson.GetFloat("F", 0));
        Assert.Equal("5", cson.GetString("TS", null));
        Assert.Equal(1.5f, cson.GetGridUnit("TG", CMath.CGridUnit.zero).unit);
        Assert.Equal("_sprite", cson["TA"].GetAssetId());
        Assert.Equal(1, cson.GetObject("O").GetInt("K", 0));
        CSON array = cson.GetArray("A");
        Assert.Equal(new[] { 1, 2, 3 }, new[] { array[0].Int, array[1].Object.GetInt("K", 0), array[2].Array[0].Int });
        Assert.Null(CSON.LoadCSONByYaml(new YamlScalarNode("x")));

        // The data reads the same on a machine whose decimal separator is a comma.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            cson = Yaml("F: 3.5\nTF: !f 2.5\n");
            Assert.Equal(new[] { 3.5f, 2.5f }, new[] { cson.GetFloat("F", 0), cson.GetFloat("TF", 0) });
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    // GetObject/GetArray give a detached empty document for a missing or other-typed key (writes
    // to it are lost) and the element's own one otherwise; typed getters give the default for
    // another type (GetFloat takes an int); the indexer adds a missing key.
    [Fact]
    public void GettersAndMisses()
    {
        CSON cson = Yaml("Area: { Type: CIRCLE }\nCount: 3\nRate: 0.5\n");
        cson.GetObject("None").SetInt("X", 1);
        cson.GetArray("Area").SetInt("X", 1);
        cson.GetObject("Area").SetInt("Radius", 2);
        Assert.False(cson.ContainsKey("None"));
        Assert.Equal(CSON.Element.EElementType.OBJECT, cson["Area"].ElementType);
        Assert.Equal(new[] { "CIRCLE", "2", "" }, new[] { cson["Area"].Object.GetString("Type", null), cson["Area"].Object["Radius"].String, cson.GetObject("Area").GetString("X", "") });
        Assert.Equal(new[] { 3f, 0.5f, 7f }, new[] { cson.GetFloat("Count", 0), cson.GetFloat("Rate", 0), cson.GetFloat("None", 7) });
        Assert.Equal(-1, cson.GetInt("Rate", -1));
        Assert.True(cson.ContainsKey("Area", "Count"));
        Assert.False(cson.ContainsKey("Area", "Gone"));
        cson["Gone"].Int = 1;
        Assert.True(cson.ContainsKey("Area", "Gone"));
    }

    // RepaceElement lays a document over defaults (as a buff's own values over its database row):
    // keys replace, objects merge key by key, arrays index by index, new keys are added, and the
    // result shares nothing with the overlay; Clone is deep; Push appends.
    [Fact]
    public void ReplaceCloneAndPush()
    {
        CSON defaults = Yaml("Type: Poison\nTurn: 3\nValue: { Base: 10, Rate: 0.5 }\nTags: [a, b]\n");
        CSON overlay = Yaml("Turn: 5\nValue: { Rate: 1.0 }\nTags: [c]\nExtra: x\n");
        defaults.RepaceElement(overlay);
        overlay.GetObject("Value").SetFloat("Rate", 9f);
        Assert.Equal(new[] { "Poison", "5", "x" }, new[] { defaults.GetString("Type", null), defaults["Turn"].String, defaults.GetString("Extra", null) });
        Assert.Equal(new[] { 10f, 1f }, new[] { defaults.GetObject("Value").GetFloat("Base", 0), defaults.GetObject("Value").GetFloat("Rate", 0) });
        Assert.Equal(new[] { "c", "b" }, new[] { defaults.GetArray("Tags")[0].String, defaults.GetArray("Tags")[1].String });

        CSON copy = defaults.Clone();
        copy.GetObject("Value").SetInt("Base", 1);
        copy.GetArray("Tags")[0].String = "d";
        Assert.Equal(10f, defaults.GetObject("Value").GetFloat("Base", 0));
        Assert.Equal("c", defaults.GetArray("Tags")[0].String);
        var element = new CSON.Element();
        element.String = "e";
        defaults.GetArray("Tags").Push(element);
        Assert.Equal(3, defaults.GetArray("Tags").Count);
    }

    // FromCSON reads enums from their names (an unknown name, or a number, leaves the default),
    // booleans and grid units by their own types only, and calls a class's ICSONReadiable hook
    // after its fields (a skill keeps its whole document, and ToCSON writes it back).
    [Fact]
    public void FromCsonEnumsAndHooks()
    {
        CAreaInfo area = CActionReader.ReadAreaInfo(Yaml("Type: LINE\nMove: true\nMoveDistance: !g 2\n"));
        Assert.Equal(CAreaInfo.EAreaType.LINE, area.areaType);
        Assert.True(area.movable);
        Assert.Equal(2f, area.moveDistance.unit);
        Assert.Equal(CAreaInfo.EAreaType.NONE, CActionReader.ReadAreaInfo(Yaml("Type: SQUARE\n")).areaType);
        Assert.Equal(CAreaInfo.EAreaType.NONE, CActionReader.ReadAreaInfo(Yaml("Type: 1\nMoveDistance: 2\n")).areaType);
        Assert.Equal(0f, CActionReader.ReadAreaInfo(Yaml("MoveDistance: 2\n")).moveDistance.unit);

        CB_Skill skill = CSON.FromCSON<CB_Skill>(Yaml("ActionId: _Card_a\nCoolDown: 3\nCurrentCoolDown: 1\nLevel: 5~\n"));
        Assert.Equal("_Card_a", skill.Actionid);
        Assert.Equal(new[] { 3, 1 }, new[] { skill.FullCoolDown, skill.CoolDown });
        Assert.Equal("5~", skill.Param.GetString("Level", null));
        skill.CoolDown = 2;
        CSON saved = CSON.ToCSON<CB_Skill>(skill);
        Assert.Equal("5~", saved.GetString("Level", null));
        Assert.Equal(2, saved.GetInt("CurrentCoolDown", 0));
    }
}
