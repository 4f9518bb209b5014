/*
 * Loads the game constants from a binary asset into GameConstant the first time Get is called,
 * then returns the same cached instance.
 */
using UnityEngine;
using System.IO;

public class CGameSetting : CScriptableObject
{
    private static CGameSetting gamesetting;

    public static CGameSetting Get()
    {
        if (gamesetting == null)
        {
            gamesetting = CAssetLoader.GetAsset<CGameSetting>("_db_gamesetting");
            // Load is called on the fetched asset without a null check, so the asset must be
            // found.
            gamesetting.Load();
        }
        return gamesetting;
    }

    [System.NonSerialized]
    public CSON GameConstant = new CSON();

    public TextAsset m_Data;

    public void Load()
    {
        GameConstant = new CSON();
        using (MemoryStream memory_stream = new MemoryStream(m_Data.bytes))
        {
            CSON con = ProtoBuf.Serializer.Deserialize<CSON>(memory_stream);
            GameConstant = con;
        }
    }

    public override System.Collections.Generic.List<Object> getSubObject()
    {
        return null;
    } 

}
