/*
 * Chapter table. Load rebuilds AllRows from serialized CB_ChapterList blobs, the indexer finds a
 * chapter by ID, and GetChapterStageData searches every chapter's stages and links the stage it
 * finds back to its chapter.
 */
using System.IO;
using ProtoBuf;
using UnityEngine;

public class CB_Database_Chapter : IB_Database<CB_ChapterData>
{
    public static CB_Database_Chapter Get()
    {
        CB_Database_Chapter database = CAssetLoader.GetAsset<CB_Database_Chapter>("_db_chapter");
        return database;
    }
    
    // 從db讀取資料.
    public override void Load()
    {
        // Cleared first, so calling Load again replaces the rows instead of adding duplicates;
        // chapters keep the order of the blobs and of each list.
        AllRows.Clear();
        for (int i = 0; i < m_Data.Count; i++)
        {
            using (MemoryStream ms = new MemoryStream(m_Data[i].bytes))
            {
                CB_ChapterList db = Serializer.Deserialize<CB_ChapterList>(ms);
                for (int j = 0; j < db.list.Count; j++)
                {
                    AllRows.Add(db.list[j]);
                }
            }
        }
    }

    /// <summary>
    /// 獲取id.
    /// </summary>
    /// <param name="id">指定id.</param>
    public override CB_ChapterData this[string id]
    {
        get
        {
            // Linear search: the first chapter with a matching ID wins, and null means there is
            // none.
            for (int i = 0; i < AllRows.Count; i++)
            {
                if (AllRows[i].m_id == id) { return AllRows[i]; }
            }
            return null;
        }
    }

    public CB_ChapterStageData GetChapterStageData(string id)
    {
        foreach (CB_ChapterData chapter in AllRows)
        {
            for (int i = 0; i < chapter.m_stage.Count; i++)
            {
                if (chapter.m_stage[i].m_id == id)
                {
                    // Sets the stage's back-reference before returning it, which
                    // CB_ChapterStageData.ChapterData relies on; only the first matching stage is
                    // returned.
                    chapter.m_stage[i].ChapterData = chapter;
                    return chapter.m_stage[i];
                }
            }
        }
        return null;
    }
}
