/*
 * A line shape's length and width, both measured in grid units.
 */
using CMath;

namespace IxriTro.Discription.Standard
{
    //LineGridShape
    public struct CLineInfo
    {
        public CGridUnit length;
        public CGridUnit width;
    }

}
