/*
 * Holds the spatial basics of battle objects. CRotation stores only a yaw in degrees and converts
 * it to and from radians, Y-axis Euler vectors and quaternions. CB_Object gives each object an id,
 * a grid position, a rotation, a radius and a blocking flag, and leaves the collision shape to
 * subclasses.
 */
using Sirenix.OdinInspector;
using System.Collections.Concurrent;
using UnityEngine;
using CMath;

[System.Serializable]
public struct CRotation
{
    public float degree;

    private CRotation(float degree)
    {
        this.degree = degree;
    }
    public static CRotation zero { get { return new CRotation(0); } }

    /// <summary>
    /// 라디안 각도
    /// </summary>
    public float radian
    {
        get
        {
            // Degrees to radians: 90 gives 90 / 180 * π = π/2.
            return degree / 180 * Mathf.PI;
        }
        set
        {
            this.degree = value / Mathf.PI * 180;
        }
    }
    public Quaternion ToQuaternion()
    {
        return Quaternion.Euler(0, degree, 0);
    }
    public Vector3 ToEuler()
    {
        return new Vector3(0, this.degree, 0);
    }
    public static CRotation FromEuler(Vector3 el)
    {
        return new CRotation(el.y);
    }
    public static CRotation FromRadian(float radian)
    {
        var rotation = CRotation.zero;
        rotation.radian = radian;
        return rotation;
    }
    public static CRotation FromDegree(float degree)
    {
        var rotation = CRotation.zero;
        rotation.degree = degree;
        return rotation;
    }
    public static CRotation LookAt(CGridVector from, CGridVector to)
    {
        // Atan2(dy, dx) gives the angle from 'from' to 'to' in radians, measured from the x axis.
        // For example, dx = 1 and dy = 1 give π/4, which is 45 degrees.
        return CRotation.FromRadian(Mathf.Atan2(to.y.unit - from.y.unit, to.x.unit - from.x.unit));
    }
}
[System.Serializable]
public abstract class CB_Object
{
    /// <summary>
    /// Starts at -1 until an id is assigned.
    /// </summary>
    public int m_id = -1;
    public CGridVector m_position;
    public CRotation m_rotation;
    public CGridUnit m_radius;
    public bool m_block;
    public abstract CCollision2D m_Collision { get; }
    protected CB_Object() { }
}
