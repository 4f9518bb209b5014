// Stand-in for Farseer's fixed-size struct arrays FixedArray2<T> and FixedArray3<T>.
using System;

namespace FarseerPhysics.Common
{
    public struct FixedArray2<T>
    {
        public T Value0;
        public T Value1;

        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Value0;
                    case 1: return Value1;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Value0 = value; break;
                    case 1: Value1 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

    /// <summary>
    /// There is no indexer here, unlike Farseer's FixedArray3.
    /// </summary>
    public struct FixedArray3<T>
    {
        public T Value0;
        public T Value1;
        public T Value2;
    }
}
