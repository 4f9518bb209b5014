using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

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
}
