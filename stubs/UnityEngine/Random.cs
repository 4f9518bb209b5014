// Stands in for Unity's UnityEngine.Random (seeded by EngineHost).
namespace UnityEngine
{
    public static class Random
    {
        internal static System.Random s_Random = new System.Random();

        // Max exclusive.
        public static int Range(int min, int max)
        {
            return min < max ? s_Random.Next(min, max) : min;
        }

        // Max inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static float value
        {
            get { return (float)(s_Random.Next(0, 0x1000001) / (double)0x1000000); }
        }
    }
}
