/*
 * The tangent sides of a curve key, and the available tangent editing modes.
 */
namespace CurveExtended
{
    public enum TangentDirection
    {
        Left,
        Right,
    }

    public enum TangentMode
    {
        Editable,
        Smooth,
        Linear,
        Stepped,
    }
}
