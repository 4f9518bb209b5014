/*
 * Shape kinds numbered 0 to 3; TypeCount is four and Unknown is -1.
 */
namespace FarseerPhysics.Collision.Shapes
{
    public enum ShapeType
    {
        Unknown = -1,
        Circle = 0,
        Edge = 1,
        Polygon = 2,
        Chain = 3,
        TypeCount = 4,
    }
}
