/*
 * Controller kinds as combinable bit flags, and whether gravity scales linearly or with squared
 * distance.
 */
using System;

namespace FarseerPhysics.Controllers
{
    [Flags]
    public enum ControllerType
    {
        GravityController = 1,
        VelocityLimitController = 2,
        AbstractForceController = 4,
        BuoyancyController = 8,
    }

    public enum GravityType
    {
        Linear,
        DistanceSquared,
    }
}
