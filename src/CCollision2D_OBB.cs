using CMath;
using UnityEngine;

/// <summary>
/// An oriented box: half-extents along its own x and y, turned by its rotation about its centre,
/// all in local space; the location and rotation of each query place it, as for
/// CCollision2D_Circle. Farseer has no box shape, so the tests are plain geometry done in the box's
/// own frame. Touching counts, as with the circles.
/// </summary>
public class CCollision2D_OBB : CCollision2D
{
    CGridUnit m_halfY;
    CGridUnit m_halfX;
    CGridVector m_center;
    CRotation m_rotation;

    public CCollision2D_OBB(CGridUnit halfY, CGridUnit halfX, CGridVector center, CRotation rotation)
    {
        m_halfY = halfY;
        m_halfX = halfX;
        m_center = center;
        m_rotation = rotation;
    }

    /// <summary>
    /// Takes a world point into the box's frame: location and rotation are undone first, then the
    /// box's own centre and rotation, so the box becomes the rectangle |x| &lt;= halfX, |y| &lt;= halfY.
    /// </summary>
    Vector2 ToBoxSpace(CGridVector location, CRotation rotation, CGridVector point)
    {
        Vector2 p = Rotate(new Vector2(point.x.unit - location.x.unit, point.y.unit - location.y.unit), -rotation.radian);
        p = new Vector2(p.x - m_center.x.unit, p.y - m_center.y.unit);
        return Rotate(p, -m_rotation.radian);
    }

    /// <summary>
    /// Counter-clockwise, as Farseer's transforms turn: +x turned by 90 degrees becomes +y.
    /// </summary>
    static Vector2 Rotate(Vector2 v, float radian)
    {
        float c = Mathf.Cos(radian);
        float s = Mathf.Sin(radian);
        return new Vector2(c * v.x - s * v.y, s * v.x + c * v.y);
    }

    /// <summary>
    /// True when the circle lies wholly inside the box, e.g. half-extents 2 by 1 and a circle of
    /// radius 1 at the centre: 1 &lt;= 2 and 1 &lt;= 1, so true.
    /// </summary>
    public override bool Inscribe(CGridVector location, CRotation rotation, CGridVector point, CGridUnit radius)
    {
        Vector2 p = ToBoxSpace(location, rotation, point);
        return Mathf.Abs(p.x) + radius.unit <= m_halfX.unit && Mathf.Abs(p.y) + radius.unit <= m_halfY.unit;
    }

    public override bool Overlap(CGridVector location, CRotation rotation, CGridVector point, CGridUnit radius)
    {
        Vector2 p = ToBoxSpace(location, rotation, point);
        // The box point nearest the circle centre is the centre clamped into the box.
        float dx = p.x - Mathf.Clamp(p.x, -m_halfX.unit, m_halfX.unit);
        float dy = p.y - Mathf.Clamp(p.y, -m_halfY.unit, m_halfY.unit);
        return dx * dx + dy * dy <= radius.unit * radius.unit;
    }

    public override bool EdgeCross(CGridVector location, CRotation rotation, CGridVector point1, CGridVector point2)
    {
        // Segment endpoints are taken as world coordinates, as for the circle. A segment lying
        // wholly inside the box counts as crossing it.
        Vector2 a = ToBoxSpace(location, rotation, point1);
        Vector2 b = ToBoxSpace(location, rotation, point2);

        // Separating axes: the box's x and y, then the segment's normal.
        if (Mathf.Min(a.x, b.x) > m_halfX.unit || Mathf.Max(a.x, b.x) < -m_halfX.unit)
        {
            return false;
        }
        if (Mathf.Min(a.y, b.y) > m_halfY.unit || Mathf.Max(a.y, b.y) < -m_halfY.unit)
        {
            return false;
        }
        float nx = a.y - b.y;
        float ny = b.x - a.x;
        return Mathf.Abs(nx * a.x + ny * a.y) <= m_halfX.unit * Mathf.Abs(nx) + m_halfY.unit * Mathf.Abs(ny);
    }
}
