/*
 * Draws a string as a row of sprite renderers, one per character, looking each character up in a
 * character-to-sprite asset. The renderers are placed by alignment using the asset's spacing. They
 * are cloned from the first one when the text grows and hidden when it shrinks. Changing the text
 * or alignment redraws it, and changing the asset rebuilds the lookup on the next draw.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class CUI_TextView : MonoBehaviour {


    public enum Align
    {
        Right,
        Left,
        Middle
    }


	[SerializeField]
	[InlineEditor(InlineEditorModes.GUIOnly)]
    private CUI_TextViewAsset _TextAsset;
    public CUI_TextViewAsset TextAsset
    {
        get
        {
            return _TextAsset;
        }
        set
        {
            _TextAsset = value;
            // Clearing the cache makes the next lookup rebuild it from the new asset.
            _charSpriteMap = null;
        }
    }


	public List<SpriteRenderer> Digit;

    private Dictionary<char, Sprite> _charSpriteMap;
    private Dictionary<char,Sprite> CharSpriteMap{
        get
        {

            // Built on first use; if a character appears twice in the asset, its later sprite
            // wins.
            if(_charSpriteMap == null)
            {
                _charSpriteMap = new Dictionary<char, Sprite>();
                for(int i=0;i<TextAsset.Characters.Count;i++)
                {
                    _charSpriteMap[TextAsset.Characters[i].character] = TextAsset.Characters[i].sprite;
                }
                
            }
            return _charSpriteMap;
        }
    }

    public string m_text
    {
        get { return _text; }
        set { SetText(value); }
    }

    public Align m_align
    {
        get { return _align; }
        set { _align = value; SetText(_text); }
    }

	[SerializeField]
	private string _text;
	[SerializeField]
	private Align _align;
	[SerializeField]
	private Color _ccolor = new Color(1,1,1,1);
	public Color Color{ 
		get {
            return _ccolor; 
		} 
		set{ 
			_ccolor = value;
			for(int i=0;i<Digit.Count;i++)
			{
				Digit[i].color = _ccolor;
			}
		} 
	}

	// Use this for initialization
	void Start () {
		SetText (_text);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetText(string text)
	{
		_text = text;
		// text must not be null, since its Length is read here.
		for (int i = 0; i < text.Length; i++ ) {
			// Walks the text from the end, so Digit[i] holds the i-th character from the right.
			char character = text [text.Length - i - 1];
			if(Digit.Count <= i)
			{
                // Extra renderers are cloned from the first one under the same parent, so Digit
                // needs at least one entry.
                Digit.Add(Instantiate(Digit[0].gameObject).GetComponent<SpriteRenderer>());
                Digit [i].transform.SetParent (Digit[0].transform.parent,false);
                Digit[i].transform.localRotation = Quaternion.identity;
                Digit[i].transform.localScale = Vector3.one;
            }
		
            if (CharSpriteMap.ContainsKey(character))
            {
                Digit[i].sprite = CharSpriteMap[character];
                Digit[i].gameObject.gameObject.SetActive(true);
            }
            else
            {
                // A character missing from the asset is hidden but keeps its slot and spacing.
                Digit[i].gameObject.gameObject.SetActive(false);
            }

            // With spacing S and text 123: Right puts 3 at 0, 2 at -S and 1 at -2S; Left puts 1 at
            // 0 and 3 at 2S; Middle puts 2 at 0, with 1 and 3 at -S and S.
            if (_align == Align.Right)
            {
                Digit[i].transform.localPosition = new Vector3(-i * TextAsset.TextSpace, 0, 0);
            }
            else if (_align == Align.Left)
            {
                Digit[i].transform.localPosition = new Vector3((text.Length- i-1) * TextAsset.TextSpace, 0, 0);
            }
            else if (_align == Align.Middle)
            {
                Digit[i].transform.localPosition = new Vector3((text.Length - 1.0f) / 2.0f * TextAsset.TextSpace - i * TextAsset.TextSpace, 0, 0);
            }
        }
		for (int i = text.Length; i < Digit.Count; i++ ) {
			Digit[i].gameObject.SetActive(false);
		}
        // Reapplies the tint so newly cloned renderers match the others.
        Color = _ccolor;
        
    }
}
