/*
 * Drives a two-part flag graphic, and also runs in edit mode. Setting FlagColor tints both base
 * sprites. Setting Length stretches the upper base and upper frame along Y and moves the lower
 * base and lower frame down by that amount. Both setters touch the renderers only when the value
 * differs, so editing the serialized fields directly does not update the visuals.
 */
using UnityEngine;


[ExecuteInEditMode]
public class CBUI_UnitFlagBase : MonoBehaviour
{
    [SerializeField, Header("Config")] private SpriteRenderer _baseUp;
    [SerializeField] private SpriteRenderer _baseDown;

    [SerializeField] private Transform _frameUp;
    [SerializeField] private Transform _frameDown;

    [SerializeField] private Color _FlagColor = Color.white;
    [SerializeField] private float _Length = 100f;

    public Color FlagColor
    {
        get
        {
            return _FlagColor;
        }
        set
        {
            if (value != _FlagColor)
            {
                _FlagColor = value;
                _baseDown.color = _FlagColor;
                _baseUp.color = _FlagColor;
            }
        }
    }

    public float Length
    {
        get
        {
            return _Length;
        }

        set
        {
            if (value != _Length)
            {
                _Length = value;
                // With Length 100, the lower base sits at y -100 and the upper pieces are scaled
                // 100 on Y, so the lower parts line up with the far end of the stretched upper
                // parts.
                _baseDown.transform.localPosition = new Vector3(0, -_Length, 0);
                _baseUp.transform.localScale = new Vector3(1, _Length, 1);
                _frameUp.transform.localScale = new Vector3(1, _Length, 1);
                // The lower frame is also pushed to z -1, while the lower base stays at z 0.
                _frameDown.transform.localPosition = new Vector3(0, -_Length, -1);
            }
        }
    }
}
