/*
 * Data for a simplex-based distance query between two shapes. It holds a cache of simplex vertex
 * indices and a metric that later calls can reuse, the result with its closest points and
 * iteration count, and the internal simplex vertex record.
 */
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    public struct SimplexCache
    {
        public ushort Count;
        public FixedArray3<byte> IndexA;
        public FixedArray3<byte> IndexB;
        public float Metric;
    }

    public struct DistanceOutput
    {
        public float Distance;
        public int Iterations;
        public FVector2 PointA;
        public FVector2 PointB;
    }

    internal struct SimplexVertex
    {
        public float A;
        public int IndexA;
        public int IndexB;
        public FVector2 W;
        public FVector2 WA;
        public FVector2 WB;
    }
}
