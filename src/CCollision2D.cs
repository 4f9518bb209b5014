/*
 * Circle collision tests built on Farseer shapes, with the circle placed by a grid location and
 * rotation. Overlap and EdgeCross hand the circle and a probe shape to Farseer's collision
 * routines and report a contact when the resulting manifold has points. Inscribe uses plain
 * distance arithmetic instead. The static manifold and transforms are scratch state shared by
 * every instance, so each test resets them before use.
 */
using Microsoft.Xna.Framework;
using UnityEngine;
using CMath;

[System.Serializable]
public abstract class CCollision2D
{
    protected static FarseerPhysics.Collision.Manifold manifold  = new FarseerPhysics.Collision.Manifold();
    protected static FarseerPhysics.Common.Transform hostTransfrom = new FarseerPhysics.Common.Transform();
    protected static FarseerPhysics.Common.Transform nullTransfrom = new FarseerPhysics.Common.Transform();

    public abstract bool Overlap(CGridVector location, CRotation rotation, CGridVector point, CGridUnit radius);
    public abstract bool EdgeCross(CGridVector location, CRotation rotation, CGridVector point1, CGridVector point2);
    public abstract bool Inscribe(CGridVector location, CRotation rotation, CGridVector point, CGridUnit radius);
}

public class CCollision2D_Circle : CCollision2D
{
    FarseerPhysics.Collision.Shapes.CircleShape circleShape;

    public CCollision2D_Circle()
    {
        // Radius 1 with density 0, centred at the shape's default position.
        circleShape = new FarseerPhysics.Collision.Shapes.CircleShape(1, 0);
    }

    public CCollision2D_Circle(CGridUnit radius) : this(CGridVector.zero, radius)
    {
    }

    public CCollision2D_Circle(Vector3 center, CGridUnit radius) : this(center.ToGridVector(), radius)
    {
    }

    public CCollision2D_Circle(CGridVector center, CGridUnit radius)
    {
        circleShape = new FarseerPhysics.Collision.Shapes.CircleShape(radius.unit, 0);
        circleShape.Position = center.ToFVector2();
    }

    public CGridVector m_center
    {
        get
        {
            return circleShape.Position.ToGridVector();
        }
        set
        {
            circleShape.Position = value.ToFVector2();
        }
    }
    public CGridUnit m_radius
    {
        get
        {
            return new CGridUnit(circleShape.Radius);
        }
        set
        {
            circleShape.Radius = value.unit;
        }
    }

    /// <summary>
    /// True when one circle lies inside the other; rotation is not used here, and location is added
    /// to the centre without rotating it. Example: host radius 3 at the origin, probe radius 1 at
    /// (1,0): 1 ≤ (3−1)² = 4, so true.
    /// </summary>
    public override bool Inscribe(CGridVector location, CRotation rotation, CGridVector point, CGridUnit radius)
    {
        FVector2 p1 = circleShape.Position + location.ToFVector2();
        float r1 = circleShape.Radius;
        FVector2 p2 = point.ToFVector2();
        float r2 = radius.unit;

        return (p1 - p2).LengthSquared() <= (r1 - r2) * (r1 - r2);
    }

    public override bool Overlap(CGridVector location, CRotation rotation, CGridVector point, CGridUnit radius)
    {  
        // The host circle is placed by location and rotation, while the probe circle below stays
        // in world coordinates under the identity transform.
        hostTransfrom.SetIdentity();
        hostTransfrom.Set(location.ToFVector2(),rotation.radian);

        FarseerPhysics.Collision.Shapes.CircleShape shape = new FarseerPhysics.Collision.Shapes.CircleShape(radius.unit, 0);
        shape.Position = point.ToFVector2();

        nullTransfrom.SetIdentity();
        // A fresh manifold clears the contact points left by the previous call.
        manifold = new FarseerPhysics.Collision.Manifold();
        FarseerPhysics.Collision.Collision.CollideCircles(ref manifold, circleShape, ref hostTransfrom, shape, ref nullTransfrom);

        return manifold.PointCount > 0 ;
    }

    public override bool EdgeCross(CGridVector location, CRotation rotation, CGridVector point1, CGridVector point2)
    {
        // The edge endpoints are world coordinates, so the edge is given the identity transform.
        FarseerPhysics.Collision.Shapes.EdgeShape edgeShape = new FarseerPhysics.Collision.Shapes.EdgeShape(point1.ToFVector2(), point2.ToFVector2());

        hostTransfrom.SetIdentity();
        hostTransfrom.Set(location.ToFVector2(), rotation.radian);

        nullTransfrom.SetIdentity();

        manifold = new FarseerPhysics.Collision.Manifold();
        FarseerPhysics.Collision.Collision.CollideEdgeAndCircle(ref manifold, edgeShape, ref nullTransfrom, circleShape, ref hostTransfrom);

        return manifold.PointCount > 0;
    }
}
