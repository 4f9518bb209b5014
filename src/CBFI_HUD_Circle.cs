/*
 * Rebuilds three rings only when the size changes: base at size, front 0.048 larger, shadow 0.13
 * larger. Front and shadow keep their current colours.
 */
using UnityEngine;

public class CBFI_HUD_Circle : MonoBehaviour
{
    public CGeo2D_Cricle HudBase;

    public CGeo2D_Cricle HudBaseFront;
    public CGeo2D_Cricle HudBaseShadow;

    private float _size = -1f;

    public void SetSize(float size)
    {
        if (_size != size)
        {
            _size = size;
            HudBase.Init(_size, 0.05f, 1f, Color.white);
            HudBaseShadow.Init(_size + 0.13f, 0.25f, 1f, HudBaseShadow.m_color);
            HudBaseFront.Init(_size + 0.048f, 0.05f, 0.25f, HudBaseFront.m_color);
        }
    }
}
