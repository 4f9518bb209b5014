// Stand-in for Farseer's FarseerPhysics.Collision.Collision: the circle-circle and edge-circle contact manifolds.
using System;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    public static class Collision
    {
        /// <summary>
        /// One Circles point when the circles overlap or touch; PointCount 0 otherwise.
        /// </summary>
        public static void CollideCircles(ref Manifold manifold, CircleShape circleA, ref Transform xfA, CircleShape circleB, ref Transform xfB)
        {
            manifold.PointCount = 0;

            FVector2 pA = Mul(ref xfA, circleA.Position);
            FVector2 pB = Mul(ref xfB, circleB.Position);
            float radius = circleA.Radius + circleB.Radius;
            if ((pB - pA).LengthSquared() > radius * radius)
            {
                return;
            }

            manifold.Type = ManifoldType.Circles;
            manifold.LocalPoint = circleA.Position;
            manifold.LocalNormal = new FVector2(0, 0);
            manifold.PointCount = 1;
            ManifoldPoint p0 = manifold.Points[0];
            p0.LocalPoint = circleB.Position;
            p0.Id.Key = 0;
            manifold.Points[0] = p0;
        }

        /// <summary>
        /// One point when the circle reaches the segment: a Circles point at the nearer end vertex
        /// (regions beyond A or B), or a FaceA point with the edge normal toward the circle.
        /// </summary>
        public static void CollideEdgeAndCircle(ref Manifold manifold, EdgeShape edgeA, ref Transform xfA, CircleShape circleB, ref Transform xfB)
        {
            manifold.PointCount = 0;

            // The circle centre in the edge's frame.
            FVector2 Q = MulT(ref xfA, Mul(ref xfB, circleB.Position));
            FVector2 A = edgeA.Vertex1;
            FVector2 B = edgeA.Vertex2;
            FVector2 e = B - A;

            // Barycentric coordinates of Q along the edge.
            float u = Dot(e, B - Q);
            float v = Dot(e, Q - A);
            float radius = edgeA.Radius + circleB.Radius;

            ContactFeature cf;
            cf.IndexB = 0;
            cf.TypeB = (byte)ContactFeatureType.Vertex;

            FVector2 P;
            if (v <= 0)
            {
                P = A;
                cf.IndexA = 0;
                cf.TypeA = (byte)ContactFeatureType.Vertex;
            }
            else if (u <= 0)
            {
                P = B;
                cf.IndexA = 1;
                cf.TypeA = (byte)ContactFeatureType.Vertex;
            }
            else
            {
                float den = Dot(e, e);
                P = new FVector2((u * A.X + v * B.X) / den, (u * A.Y + v * B.Y) / den);
                cf.IndexA = 0;
                cf.TypeA = (byte)ContactFeatureType.Face;
            }

            if ((Q - P).LengthSquared() > radius * radius)
            {
                return;
            }

            if (cf.TypeA == (byte)ContactFeatureType.Vertex)
            {
                manifold.Type = ManifoldType.Circles;
                manifold.LocalNormal = new FVector2(0, 0);
                manifold.LocalPoint = P;
            }
            else
            {
                FVector2 n = new FVector2(-e.Y, e.X);
                if (Dot(n, Q - A) < 0)
                {
                    n = new FVector2(-n.X, -n.Y);
                }
                float length = (float)Math.Sqrt(n.LengthSquared());
                manifold.Type = ManifoldType.FaceA;
                manifold.LocalNormal = new FVector2(n.X / length, n.Y / length);
                manifold.LocalPoint = A;
            }

            manifold.PointCount = 1;
            ManifoldPoint p0 = manifold.Points[0];
            p0.Id.Key = 0;
            p0.Id.Features = cf;
            p0.LocalPoint = circleB.Position;
            manifold.Points[0] = p0;
        }

        static float Dot(FVector2 a, FVector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        /// Local point v placed in the world by T.
        static FVector2 Mul(ref Transform T, FVector2 v)
        {
            return new FVector2(T.q.c * v.X - T.q.s * v.Y + T.p.X, T.q.s * v.X + T.q.c * v.Y + T.p.Y);
        }

        /// World point v brought into T's frame.
        static FVector2 MulT(ref Transform T, FVector2 v)
        {
            float px = v.X - T.p.X;
            float py = v.Y - T.p.Y;
            return new FVector2(T.q.c * px + T.q.s * py, -T.q.s * px + T.q.c * py);
        }
    }
}
