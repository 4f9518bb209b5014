/*
 * Recipe table. Load turns each blob in m_Data into a CRecipeList and appends its recipes to
 * AllRows, and the indexer does a linear search for the first recipe whose ID matches. Get fetches
 * the table through its asset key.
 */
using System.IO;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// 載入配方.
/// </summary>
public class CB_Database_Recipe : IB_Database<CRecipeData>
{
    public static CB_Database_Recipe Get()
    {
        return CAssetLoader.GetAsset<CB_Database_Recipe>("_db_recipe");
    }

    public override CRecipeData this[string id]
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
        // Cleared so that reloading does not duplicate recipes.
        AllRows.Clear();

        for (int i = 0; i < m_Data.Count; i++)
        {
            using (MemoryStream ms = new MemoryStream(m_Data[i].bytes))
            {
                CRecipeList db = Serializer.Deserialize<CRecipeList>(ms);
                for (int j = 0; j < db.recipeList.Count; j++)
                {
                    AllRows.Add(db.recipeList[j]);
                }
            }
        }
    }
}
