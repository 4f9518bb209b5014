/*
 * Toolbar kinds as combinable flags; with both set, the value is 3.
 */
using System;

namespace NSPlayerUI.ToolBars
{
    [Flags]
    public enum Type
    {
        None = 0,
        ModelMotion = 1,
        CameraMotion = 2,
    }
}
