/*
 * Core data for Farseer bodies and the world step. It covers body and world flags, body kinds, and
 * the broadphase proxy record for one child of a fixture. It also covers per-body position and
 * velocity and the time step, which SolverData bundles together for the solver.
 */
using System;
using FarseerPhysics.Collision;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    [Flags]
    public enum BodyFlags
    {
        None = 0,
        Island = 1,
        Awake = 2,
        AutoSleep = 4,
        Bullet = 8,
        FixedRotation = 16,
        Enabled = 32,
        IgnoreGravity = 64,
        IgnoreCCD = 128,
    }

    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }

    [Flags]
    public enum WorldFlags
    {
        /// <summary>
        /// WorldFlags skips the values 2 and 8, so only bits 1, 4 and 16 carry meaning.
        /// </summary>
        NewFixture = 1,
        ClearForces = 4,
        SubStepping = 16,
    }

    public struct FixtureProxy
    {
        public AABB AABB;
        public int ChildIndex;
        public Fixture Fixture;
        public int ProxyId;
    }

    public struct Position
    {
        public FVector2 c;
        public float a;
    }

    public struct Velocity
    {
        public FVector2 v;
        public float w;
    }

    public struct TimeStep
    {
        public float dt;
        public float dtRatio;
        public float inv_dt;
    }

    public struct SolverData
    {
        public TimeStep step;
        public Position[] positions;
        public Velocity[] velocities;
    }
}
