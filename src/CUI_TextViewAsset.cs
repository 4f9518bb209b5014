/*
 * Data asset for CUI_TextView that holds the sprite for each character and the spacing between
 * character slots.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class CUI_TextViewAsset : CScriptableObject
{

    [System.Serializable]
    public class CharacterData
    {
		/// <summary>
		/// Both fields share horizontal group G, so the inspector shows each character and sprite
		/// pair on one row.
		/// </summary>
		[HorizontalGroup("G", 0), HideLabel]
        public char character;
		[HorizontalGroup("G", 0), HideLabel, InlineEditor(InlineEditorModes.LargePreview)]
		public Sprite sprite;
    }
    /// <summary>
    /// CUI_TextView uses this as the x step between neighbouring characters.
    /// </summary>
    public float TextSpace = 20;
    public List<CharacterData> Characters = new List<CharacterData>();

    // Use this for initialization
    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {

    }

	public override List<Object> getSubObject()
	{
		return null;
	}
}
