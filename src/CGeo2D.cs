using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public abstract class CGeo2D : MonoBehaviour {
    public abstract Color m_color { get; set; }

    [Header("Edit uv to fit atla texture")]
    [Tooltip("turn on if want to sample from part of atla tex only")]
    public bool shouldOverrideDefaultUVToCustomAtlaRect;//do edit uv to fit custom atla texture. defaultUVRect = new Rect(0,0,1,1)
    public Rect normalizedCustomUVRect = new Rect(0, 0, 1, 1);

    /// <summary>
    /// Maps each uv from the unit square into normalizedCustomUVRect: scale by width and height,
    /// then offset. Example: uv (0.5, 1) with rect (0.25, 0, 0.5, 0.5) becomes (0.5, 0.5).
    /// </summary>
    protected void overrideDefaultUVToAtlaUVIfNeeded(ref Vector2[] defaultUVArray) {
        if (shouldOverrideDefaultUVToCustomAtlaRect) {
            for (int i = 0; i < defaultUVArray.Length; i++) {
                Vector2 defaultUV = defaultUVArray[i];
                defaultUV.x *= normalizedCustomUVRect.width;
                defaultUV.y *= normalizedCustomUVRect.height;
                defaultUV.x += normalizedCustomUVRect.x;
                defaultUV.y += normalizedCustomUVRect.y;
                defaultUVArray[i] = defaultUV;
            }
        }
    }
}
