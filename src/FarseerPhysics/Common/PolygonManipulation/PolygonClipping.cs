/*
 * Errors a polygon clip can report, and the three clip operations: intersect, union and
 * difference.
 */
namespace FarseerPhysics.Common.PolygonManipulation
{
    public enum PolyClipError
    {
        None,
        DegeneratedOutput,
        NonSimpleInput,
        BrokenResult,
    }

    internal enum PolyClipType
    {
        Intersect,
        Union,
        Difference,
    }
}
