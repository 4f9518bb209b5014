/*
 * A singleton that reads or toggles whether its required SpriteRenderer draws, looking the
 * renderer up on every call.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class C4ScreebSpaceSpriteMaskController : CSingleton<C4ScreebSpaceSpriteMaskController>
{
    public bool GetSpriteRendererEnabled()
    {
        return GetComponent<SpriteRenderer>().enabled;
    }

    public void SetScreenSpaceSpriteMaskOnOff(bool shouldRender)
    {
        GetComponent<SpriteRenderer>().enabled = shouldRender;
    }
}
