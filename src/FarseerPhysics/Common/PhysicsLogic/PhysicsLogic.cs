/*
 * A flag set of physics logic kinds, and a per-body record with Max and Min values.
 */
using System;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Common.PhysicsLogic
{
    [Flags]
    public enum PhysicsLogicType
    {
        Explosion = 1,
    }

    internal struct ShapeData
    {
        public Body Body;
        public float Max;
        public float Min;
    }
}
