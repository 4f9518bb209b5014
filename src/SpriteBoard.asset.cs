/*
 * Scriptable asset that holds a list of id and sprite pairs edited in the inspector, with lookups
 * by id. Ids need not be unique. One lookup picks a random match, one returns the first match, and
 * one returns all matches.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class CSpriteBoard : CScriptableObject
{
    /// <summary>
    /// The Odin attributes lay out the id and a small sprite preview side by side in one row.
    /// </summary>
    [System.Serializable]
    public class SpriteboardData
    {
        [HorizontalGroup("G")]
        [BoxGroup("G/Left")]
        [HideLabel]
        public string Id;
        [HorizontalGroup("G")]
        [HideLabel]
        [InlineEditor(InlineEditorModes.SmallPreview)]
        public Sprite Sprite;
    }

    public List<SpriteboardData> SpriteBoard = new List<SpriteboardData>();
    //=========================================================
    public override List<Object> getSubObject()
    {
        // Reports no sub-objects by returning null.
        return null;
    }

    public Sprite GetRandomSpriteById(string id)
    {
        var list = GetAllSpriteById(id);
        if (list.Count == 0)
            return null;
        // The integer Random.Range excludes its upper bound, so the index is always from 0 to
        // Count-1.
        return list[UnityEngine.Random.Range(0, list.Count)].Sprite;
    }

    public List<SpriteboardData> GetAllSpriteById(string id)
    {
        List<SpriteboardData> reuslt = new List<SpriteboardData>();
        for (int i = 0; i < SpriteBoard.Count; i++)
        {
            // Ids are compared with ordinal, case-sensitive string equality, and a null id matches
            // entries whose Id is null.
            if (SpriteBoard[i].Id == id)
            {
                reuslt.Add(SpriteBoard[i]);
            }
        }
        return reuslt;
    }

    public Sprite GetASpriteById(string id)
    {
        List<SpriteboardData> reuslt = new List<SpriteboardData>();
        for (int i = 0; i < SpriteBoard.Count; i++)
        {
            // Returns the first entry in list order whose id matches, or null if none matches.
            if (SpriteBoard[i].Id == id)
            {
                return SpriteBoard[i].Sprite;
            }
        }
        return null;
    }
}
