/*
 * Contact state bits that combine with bitwise OR; None, zero, means no bit is set.
 */
using System;

namespace FarseerPhysics.Dynamics.Contacts
{
    [Flags]
    public enum ContactFlags
    {
        None = 0,
        Island = 1,
        Touching = 2,
        Enabled = 4,
        Filter = 8,
        BulletHit = 16,
        TOI = 32,
    }
}
