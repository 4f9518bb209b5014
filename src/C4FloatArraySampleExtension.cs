/*
 * Samples a float array at a normalized position t by linear interpolation between neighboring
 * elements. A t below 0 clamps to the first element, and a t that reaches the last slot clamps to
 * the last element.
 */
using UnityEngine;

public static class C4FloatArraySampleExtension
{
    public static float Sample(this float[] floatArray, float t)
    {
        int arrayLength = floatArray.Length;
        if (arrayLength == 0)
        {
            Debug.LogError("Unable to sample array - it has no elements");
            return 0f;
        }

        if (arrayLength == 1)
        {
            return floatArray[0];
        }

        // Example: with 5 elements and t=0.6, rawIndex is 2.4, so the result lies 40% of the way
        // from element 2 to element 3.
        float rawIndex = t * (arrayLength-1);
        int roundDown = Mathf.FloorToInt(rawIndex);
        int roundUp = Mathf.FloorToInt(rawIndex + 1f);

        // At t=1, roundUp equals the length, so this returns the last element instead of reading
        // past the end.
        if(roundUp >= arrayLength)
        {
            return floatArray[arrayLength - 1];
        }
        if(roundDown < 0)
        {
            return floatArray[0];
        }

        return Mathf.Lerp(floatArray[roundDown], floatArray[roundUp], rawIndex - roundDown);
    }
}
