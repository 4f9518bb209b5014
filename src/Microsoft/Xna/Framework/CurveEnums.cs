/*
 * Curve options: continuity between keys, behaviour outside the key range, and tangent presets.
 */
namespace Microsoft.Xna.Framework
{
    public enum CurveContinuity
    {
        Smooth,
        Step,
    }

    public enum CurveLoopType
    {
        Constant,
        Cycle,
        CycleOffset,
        Oscillate,
        Linear,
    }

    public enum CurveTangent
    {
        Flat,
        Linear,
        Smooth,
    }
}
