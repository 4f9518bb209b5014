/*
 * Loads every localization package from the assigned binary assets into one list that
 * CLocalizationManager searches. Get fetches the database asset by name, and Load must run before
 * LocalizationPackages holds anything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class CB_Database_Localization : CScriptableObject
{
    [NonSerialized]
    public List<CLocalizationPackage> LocalizationPackages = new List<CLocalizationPackage>();

    public List<TextAsset> m_Data = new List<TextAsset>();

    public static CB_Database_Localization Get()
    {
        return CAssetLoader.GetAsset<CB_Database_Localization>("_db_localization");
    }

    public void Load()
    {
        LocalizationPackages.Clear();
        for (int i = 0; i < m_Data.Count; i++)
        {
            using (MemoryStream memory_stream = new MemoryStream(m_Data[i].bytes))
            {
                CLocalizationPackageList localization_package_list =
                    ProtoBuf.Serializer.Deserialize<CLocalizationPackageList>(memory_stream);
                for (int j = 0; j < localization_package_list.packageList.Count; j++)
                {
                    LocalizationPackages.Add(localization_package_list.packageList[j]);
                }
            }
        }
    }

    public override List<UnityEngine.Object> getSubObject()
    {
        return null;
    }
}
