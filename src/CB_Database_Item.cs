/*
 * Item table. Load deserializes each blob in m_Data as a CB_ItemList and appends its items to
 * AllRows in order, and the indexer returns the first item whose ID matches, or null. Get fetches
 * the table through its asset key.
 */
using System.IO;
using ProtoBuf;
using UnityEngine;


public class CB_Database_Item : IB_Database<CItemData>
{
    public static CB_Database_Item Get()
    {
        CB_Database_Item database = CAssetLoader.GetAsset<CB_Database_Item>("_db_item");
        return database;
    }

    /// <summary>
    /// 獲取id.
    /// </summary>
    /// <param name="id">指定id.</param>
    public override CItemData this[string id]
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

    public override void Load()
    {
        // Cleared so that reloading does not duplicate rows.
        AllRows.Clear();
        for (int i = 0; i < m_Data.Count; i++)
        {
            using (MemoryStream ms = new MemoryStream(m_Data[i].bytes))
            {
                CB_ItemList db = Serializer.Deserialize<CB_ItemList>(ms);
                for (int j = 0; j < db.ItemList.Count; j++)
                {
                    AllRows.Add(db.ItemList[j]);
                }
            }
        }
    }
}
