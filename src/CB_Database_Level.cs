/*
 * Level table. Load reads each blob in m_Data as a CB_LevelList and appends its levels to AllRows
 * in blob order, and the indexer returns the first level with the given ID, or null. Get fetches
 * the table through its asset key.
 */
using System.IO;
using ProtoBuf;

/// <summary>
/// 讀取關卡表格.
/// </summary>
public class CB_Database_Level : IB_Database<CB_LevelData>
{
    public static CB_Database_Level Get()
    {
        CB_Database_Level database = CAssetLoader.GetAsset<CB_Database_Level>("_db_level");
        return database;
    }

    public override void Load()
    {
        // Cleared first, so a repeated Load replaces the rows instead of appending to them.
        AllRows.Clear();
        for (int i = 0; i < m_Data.Count; i++)
        {
            using (MemoryStream ms = new MemoryStream(m_Data[i].bytes))
            {
                CB_LevelList db = Serializer.Deserialize<CB_LevelList>(ms);
                for (int j = 0; j < db.levelList.Count; j++)
                {
                    AllRows.Add(db.levelList[j]);
                }
            }
        }
    }

    /// <summary>
    /// 索引值.
    /// </summary>
    /// <param name="id">指定id值.</param>
    public override CB_LevelData this[string id]
    {
        get
        {
            for (int i = 0; i < AllRows.Count; i++)
            {
                if (AllRows[i].m_id == id) { return AllRows[i]; }
            }
            return null;
        }
    }
}
