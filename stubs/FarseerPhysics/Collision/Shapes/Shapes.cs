// Stand-in for Farseer's Shape, CircleShape and EdgeShape (geometry only; no mass, no fixtures).
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        public float Radius { get; set; }
    }

    public class CircleShape : Shape
    {
        public FVector2 Position { get; set; }

        public CircleShape(float radius, float density)
        {
            Radius = radius;
        }
    }

    public class EdgeShape : Shape
    {
        public FVector2 Vertex1;
        public FVector2 Vertex2;

        public EdgeShape(FVector2 start, FVector2 end)
        {
            // Farseer gives edges the polygon skin radius (Settings.PolygonRadius).
            Radius = 0.01f;
            Vertex1 = start;
            Vertex2 = end;
        }
    }
}
