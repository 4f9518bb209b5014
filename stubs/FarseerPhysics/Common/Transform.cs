// Stand-in for Farseer's FarseerPhysics.Common.Transform and Rot (a position p and a rotation q).
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public struct Rot
    {
        /// Sine and cosine of the angle.
        public float s;
        public float c;
    }

    public struct Transform
    {
        public FVector2 p;
        public Rot q;

        public void SetIdentity()
        {
            p = new FVector2(0, 0);
            q.s = 0;
            q.c = 1;
        }

        public void Set(FVector2 position, float angle)
        {
            p = position;
            q.s = (float)Math.Sin(angle);
            q.c = (float)Math.Cos(angle);
        }
    }
}
