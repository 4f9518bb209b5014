/*
 * Debug drawing options as powers of two that combine with bitwise OR; for example, Shape | AABB
 * is 5.
 */
using System;

namespace FarseerPhysics
{
    [Flags]
    public enum DebugViewFlags
    {
        Shape = 1,
        Joint = 2,
        AABB = 4,
        Pair = 8,
        CenterOfMass = 16,
        DebugPanel = 32,
        ContactPoints = 64,
        ContactNormals = 128,
        PolygonPoints = 256,
        PerformanceGraph = 512,
        Controllers = 1024,
    }
}
