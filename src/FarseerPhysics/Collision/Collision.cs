/*
 * Plain data for 2D collision: contact ids, manifolds of contact points, ray cast input and
 * output, clip vertices, and axis and reference face records. The types carry data only and have
 * no methods.
 */
using System.Runtime.InteropServices;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    internal enum ContactFeatureType : byte
    {
        Vertex = 0,
        Face = 1,
    }

    public struct ContactFeature
    {
        public byte IndexA;
        public byte IndexB;
        public byte TypeA;
        public byte TypeB;
    }

    /// <summary>
    /// Features and Key both sit at offset 0, so Key copies or compares all four feature bytes as
    /// one 32-bit value. Which byte lands where in Key depends on the platform's byte order.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct ContactID
    {
        [FieldOffset(0)]
        public ContactFeature Features;

        [FieldOffset(0)]
        public uint Key;
    }

    public struct ManifoldPoint
    {
        public ContactID Id;
        public FVector2 LocalPoint;
        public float NormalImpulse;
        public float TangentImpulse;
    }

    public enum ManifoldType
    {
        Circles,
        FaceA,
        FaceB,
    }

    public struct Manifold
    {
        public FVector2 LocalNormal;
        public FVector2 LocalPoint;
        /// <summary>
        /// PointCount says how many entries of Points are in use.
        /// </summary>
        public int PointCount;
        public FixedArray2<ManifoldPoint> Points;
        public ManifoldType Type;
    }

    public struct RayCastInput
    {
        /// <summary>
        /// MaxFraction bounds how far along the segment from Point1 to Point2 a hit may lie, as a
        /// fraction of that segment's length.
        /// </summary>
        public float MaxFraction;
        public FVector2 Point1;
        public FVector2 Point2;
    }

    public struct RayCastOutput
    {
        public float Fraction;
        public FVector2 Normal;
    }

    public struct ClipVertex
    {
        public ContactID ID;
        public FVector2 V;
    }

    public enum PointState
    {
        Null,
        Add,
        Persist,
        Remove,
    }

    public enum EPAxisType
    {
        Unknown,
        EdgeA,
        EdgeB,
    }

    public struct EPAxis
    {
        public int Index;
        public float Separation;
        public EPAxisType Type;
    }

    public struct ReferenceFace
    {
        public int i1;
        public int i2;
        public FVector2 v1;
        public FVector2 v2;
        public FVector2 normal;
        public FVector2 sideNormal1;
        public float sideOffset1;
        public FVector2 sideNormal2;
        public float sideOffset2;
    }
}
