/*
 * Shows the sprite for the player's language on a SpriteRenderer when the object starts or is
 * enabled. Inspector buttons preview each language in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

[RequireComponent(typeof(SpriteRenderer))]
public class CLocalization_SpriteRenderer : MonoBehaviour {
	public SpriteRenderer spriteRenderer;
    [InlineEditor]
    public CLocalizationSprite sprite;

    [Button("zhtw", ButtonSizes.Medium)]
    void SetZhtw()
    {
        // Scans the whole list, so with duplicate entries the last one is shown, whereas GetSprite
        // picks the first.
        for(int i = 0; i < sprite.Sprites.Count; i++)
        {
            if(sprite.Sprites[i].Language == "zh-tw")
            {
                spriteRenderer.sprite = sprite.Sprites[i].Sprite;
            }
        }
    }

    [Button("en", ButtonSizes.Medium)]
    void SetEn()
    {
        for (int i = 0; i < sprite.Sprites.Count; i++)
        {
            if (sprite.Sprites[i].Language == "en")
            {
                spriteRenderer.sprite = sprite.Sprites[i].Sprite;
            }
        }
    }

    [Button("jp", ButtonSizes.Medium)]
    void SetJp()
    {
        for (int i = 0; i < sprite.Sprites.Count; i++)
        {
            if (sprite.Sprites[i].Language == "jp")
            {
                spriteRenderer.sprite = sprite.Sprites[i].Sprite;
            }
        }
    }

    void Reset()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Start () {
        // A missing language entry makes GetSprite return null, which clears the renderer.
        spriteRenderer.sprite = sprite.GetSprite();
    }

    void OnEnable()
    {
        spriteRenderer.sprite = sprite.GetSprite();
    }

    /// <summary>
    /// Reapplies the sprite after a language switch by rerunning Start.
    /// </summary>
    public void LanguageChanged()
	{
		Start();
	}
}
