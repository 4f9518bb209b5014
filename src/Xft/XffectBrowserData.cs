/*
 * A ScriptableObject asset holding a preset list, which starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Xft
{
    [Serializable]
    public class XffectBrowserData : ScriptableObject
    {
        public List<XffectPresetData> Presets = new List<XffectPresetData>();
    }

}
