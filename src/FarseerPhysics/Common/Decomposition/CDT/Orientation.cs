/*
 * Winding of three points: clockwise, counter-clockwise, or collinear.
 */
namespace FarseerPhysics.Common.Decomposition.CDT
{
    public enum Orientation
    {
        CW,
        CCW,
        Collinear,
    }
}
