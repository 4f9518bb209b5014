/*
 * Builds a UV transform each frame that rotates UVs by rotationInDegree around rotationCenter,
 * then scales and offsets them. It passes the result to the renderer's material as the uvMatrix
 * property. UVs are treated as (u, v, 1), so column 2 holds the 2D translation.
 */
using UnityEngine;
public class UVRotationLearn : MonoBehaviour
{
	public float rotationInDegree;
	public Vector2 rotationCenter = new Vector2(0.5f, 0.5f);
    public Vector2 finalUVOffset = new Vector2(0.0f, 0.0f);
    public Vector2 finalUVScale = new Vector2(1.0f, 1.0f);

    void Start()
	{
	}
	void Update()
	{
        Matrix4x4 step1_offsetAll_toRotateCenter = Matrix4x4.identity;
        const int LAST_COL = 2;
        const int LAST_ROW = 2;
        // The single-int indexer is column-major (index = row + column*4), so this entry is row 0,
        // column 2: the u translation.
        step1_offsetAll_toRotateCenter[0 + LAST_COL * 4] = -rotationCenter.x;
        step1_offsetAll_toRotateCenter[1 + LAST_ROW * 4] = -rotationCenter.y;

        float rotationInRad = Mathf.Deg2Rad * rotationInDegree;
        Matrix4x4 step2_rotate_uv = Matrix4x4.identity;
        // Standard 2D rotation in the upper-left 2x2 block.
        step2_rotate_uv[0 + 0 * 4] = Mathf.Cos(rotationInRad);
        step2_rotate_uv[0 + 1 * 4] = -Mathf.Sin(rotationInRad);
        step2_rotate_uv[1 + 0 * 4] = Mathf.Sin(rotationInRad);
        step2_rotate_uv[1 + 1 * 4] = Mathf.Cos(rotationInRad);

        Matrix4x4 step3_offsetAll_toOriginCenter = Matrix4x4.identity;
        step3_offsetAll_toOriginCenter[0 + LAST_COL * 4] = rotationCenter.x;
        step3_offsetAll_toOriginCenter[1 + LAST_ROW * 4] = rotationCenter.y;

        Matrix4x4 finalScale_Mat = Matrix4x4.identity;
        finalScale_Mat[0, 0] = finalUVScale.x;
        finalScale_Mat[1, 1] = finalUVScale.y;

        Matrix4x4 finalOffset_Mat = Matrix4x4.identity;
        finalOffset_Mat[0 + LAST_COL * 4] = finalUVOffset.x;
        finalOffset_Mat[1 + LAST_ROW * 4] = finalUVOffset.y;

        // Applied right to left: move the center to the origin, rotate, move back, scale, then
        // offset. Example: 90° around (0.5, 0.5) maps (1, 0.5) to (0.5, 1).
        Matrix4x4 finalMatrix = finalOffset_Mat*finalScale_Mat*(step3_offsetAll_toOriginCenter * step2_rotate_uv * step1_offsetAll_toRotateCenter);
        // Renderer.material gives this renderer its own material instance, so other renderers
        // sharing the material are not changed.
        GetComponent<Renderer>().material.SetMatrix("uvMatrix", finalMatrix);
    }
}
