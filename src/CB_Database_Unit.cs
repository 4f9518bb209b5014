/*
 * Holds unit data records read from protobuf-serialized text assets and finds them by string id.
 * Get fetches the asset named "_db_unit" through CAssetLoader. Load must then be called, because
 * unitData is not serialized and starts empty, and the indexer only searches what Load has added.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;
using System.IO;

public class CB_Database_Unit : CScriptableObject
{
    //-----↓--[Pelsavo_Lv1]本流用のリスト------------------------------------
    [System.NonSerialized]
    public List<CB_Database_UnitData> unitData = new List<CB_Database_UnitData>();

    //-----↓--[Pelsavo_Lv2]ダミー(Convertが無いとエラー)------------------------------------
    public List<TextAsset> m_Data;

    //-----↓--[Pelsavo_Lv5]使用ファイルを取得------------------------------------
    public static CB_Database_Unit Get()
    {
        return CAssetLoader.GetAsset<CB_Database_Unit>("_db_unit"); 

    }

    //-----↓--[Pelsavo_Lv5]OnEnable管理------------------------------------
    public void OnEnable()
    {

    }

    //-----↓--[Pelsavo_Lv4]リスト読み込み------------------------------------
    public void Load()
    {
        // Clearing first means a second Load rebuilds the list instead of appending duplicates.
        unitData.Clear();

        for (int i = 0; i < m_Data.Count; i++)
        {
            using (MemoryStream file = new MemoryStream(m_Data[i].bytes))
            {
                CB_UnitList dataBase = Serializer.Deserialize<CB_UnitList>(file);

                for (int j = 0; j < dataBase.unitList.Count; ++j)
                {
                    unitData.Add(dataBase.unitList[j]);
                }
            }
        }
    }

    //----↓--[Pelsavo_Lv4]リストの項目のID検索による取得-------
    public CB_Database_UnitData this[string id]
    {
        get
        {
            for (int i = 0; i < unitData.Count; i++)
            {
                // A linear search returns the first match. If an id repeats across assets, the
                // entry from the earlier asset in m_Data wins, and an unknown id yields null.
                if (unitData[i].m_id == id) return unitData[i];
            }
            return null;
        }
    }

    //-----↓--[Pelsavo_Lv2]ダミー取得------------------------------------
    public override List<UnityEngine.Object> getSubObject()
    {
        return null;
    }


}
