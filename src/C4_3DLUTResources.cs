/*
 * Singleton that exposes a serialized identity 3D LUT texture; its setter ignores assigned values.
 */
using UnityEngine;

public class C4_3DLUTResources : CSingleton<C4_3DLUTResources> {

    [SerializeField, ReadOnly] Texture2D identity3DLutTex;
    public Texture2D Identity3DLutTex
    {
        get
        {
            return identity3DLutTex;
        }

        private set
        {

        }
    }
}
