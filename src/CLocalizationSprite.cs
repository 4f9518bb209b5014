/*
 * Holds one sprite per language code and returns the sprite for a given language or the player's
 * current one, or null when none is listed. Unlike text lookup, there is no fallback language.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;

public class CLocalizationSprite : CScriptableObject
{
    public const string EN = "en";
    public const string ZHTW = "zh-tw";
    public const string JP = "jp";

    public List<SpriteData> Sprites = new List<SpriteData>();

    [System.Serializable]
    public class SpriteData
    {
        [ValueDropdown("AllIds"), HorizontalGroup("G", Width = 0), HideLabel]
        public string Language;
        [HorizontalGroup("G", Width = 0), HideLabel,]
        [InlineEditor(InlineEditorModes.SmallPreview)]
        public Sprite Sprite;

        /// <summary>
        /// Supplies the choices for the Odin dropdown on Language. GetSprite matches entries only
        /// when this code equals CPlayerSetting.Language.
        /// </summary>
        public static string[] AllIds
        {
            get
            {
                return new string[] { EN,ZHTW,JP};
            }
        }
    }

    public override List<UnityEngine.Object> getSubObject()
    {
        return null;
    }


    public Sprite GetSprite(string language)
    {
        // When the list has duplicates, the first entry with the language wins.
        for (int i = 0; i < Sprites.Count; i++)
        {
            if (Sprites[i].Language == language)
            {
                return Sprites[i].Sprite;
            }
        }
        return null;
    }

    public Sprite GetSprite()
    {
        for (int i = 0; i < Sprites.Count; i++)
        {
            if (Sprites[i].Language == CPlayerSetting.Language)
            {
                return Sprites[i].Sprite;
            }
        }
        return null;
    }

}
