/*
 * A serializable preset entry pairing a category with a path, both set through the constructor.
 */
using System;

namespace Xft
{
    [Serializable]
    public class XffectPresetData
    {
        public string Category;
        public string Path;

        public XffectPresetData(string c, string p)
        {
            Category = c;
            Path = p;
        }
    }
}
