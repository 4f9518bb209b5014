/*
 * Scrolls texture offsets on chosen materials of the attached Renderer every frame. On the first
 * Update it sizes a material cache from targetMaterialIndexs, then fills any empty slot from the
 * Renderer's materials list. Each offset grows by deltaTime times its own speed times
 * overallSpeed, is wrapped with % 1, and is written to its shader texture property on every cached
 * material.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class C4AnimateStandardShaderUV : MonoBehaviour
{
    public Vector2 mainUVOffsetSpeed;
    public Vector2 secondaryUVoffsetSpeed;
    public Vector2 maskUVOffssetSpeed;
    public Vector2 lerpByVerticalUV_OffsetSpeed;
    public Vector2 distortionUVOffsetSpeed;

    Vector2 finalMainUVOffset;
    Vector2 finalSecondaryUVOffset;
    Vector2 finalMaskUVOffset;
    Vector2 finalLerpByVerticalUVOffset;
    Vector2 finalDistortionUVOffsetSpeed;

    public int[] targetMaterialIndexs = new int[1];

    public float overallSpeed = 1f;

    Material[] mats;
    void Update()
    {
        if (mats == null)
        {
            // The cache is sized only once, so changing the length of targetMaterialIndexs after
            // the first frame does not resize it.
            mats = new Material[targetMaterialIndexs.Length];
        }

        for (int i = 0; i < mats.Length; i++)
        {
            // Unity's bool test on an object also treats destroyed materials as empty, so such
            // slots are fetched again by index.
            if (!mats[i])
            {
                mats[i] = GetComponent<Renderer>().materials[targetMaterialIndexs[i]];
            }
        }

        finalMainUVOffset += (Time.deltaTime * mainUVOffsetSpeed) * overallSpeed;
        finalSecondaryUVOffset += (Time.deltaTime * secondaryUVoffsetSpeed) * overallSpeed;
        finalMaskUVOffset += (Time.deltaTime * maskUVOffssetSpeed) * overallSpeed;
        finalLerpByVerticalUVOffset += (Time.deltaTime * lerpByVerticalUV_OffsetSpeed) * overallSpeed;
        finalDistortionUVOffsetSpeed += (Time.deltaTime * distortionUVOffsetSpeed) * overallSpeed;

        // C# % keeps the sign, so offsets stay strictly between -1 and 1. For example 1.25 becomes
        // 0.25 and -1.25 becomes -0.25, which stops the float from growing without bound.
        finalMainUVOffset.x %= 1;
        finalMainUVOffset.y %= 1;

        finalSecondaryUVOffset.x %= 1;
        finalSecondaryUVOffset.y %= 1;

        finalMaskUVOffset.x %= 1;
        finalMaskUVOffset.y %= 1;

        finalLerpByVerticalUVOffset.x %= 1;
        finalLerpByVerticalUVOffset.y %= 1;

        finalDistortionUVOffsetSpeed.x %= 1;
        finalDistortionUVOffsetSpeed.y %= 1;

        for (int i = 0; i < mats.Length; i++)
        {
            // Writing only when a speed is non-zero leaves channels that are not animated at
            // whatever offset the material already has.
            if (mainUVOffsetSpeed.sqrMagnitude != 0)
            {
                mats[i].SetTextureOffset("_MainTex", finalMainUVOffset);
            }


            if (secondaryUVoffsetSpeed.sqrMagnitude != 0)
            {
                mats[i].SetTextureOffset("_SecondTex", finalSecondaryUVOffset);
            }

            if (maskUVOffssetSpeed.sqrMagnitude != 0)
            {
                mats[i].SetTextureOffset("_DefineMaskTex", finalMaskUVOffset);
            }

            if (lerpByVerticalUV_OffsetSpeed.sqrMagnitude != 0)
            {
                mats[i].SetTextureOffset("_EdgeFadeOutTex", finalLerpByVerticalUVOffset);
            }

            if (finalDistortionUVOffsetSpeed.sqrMagnitude != 0)
            {
                mats[i].SetTextureOffset("_PlanarReflectionDistortionTex", finalDistortionUVOffsetSpeed);
            }
        }




    }
}
