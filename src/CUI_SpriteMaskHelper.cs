/*
 * Applies one sprite mask interaction to every listed sprite renderer; subclasses may override it.
 */
using UnityEngine;

public class CUI_SpriteMaskHelper : MonoBehaviour {
	public SpriteRenderer[] SpriteRenderers;

    public virtual void SetSpriteMaskInteraction(SpriteMaskInteraction interaction)
    {
		for(int i=0;i<SpriteRenderers.Length;i++)
		{
			SpriteRenderers[i].maskInteraction = interaction;
		}
    }
}
