/*
 * The result of a time-of-impact query, a state plus a time T, and the kinds of separation
 * function.
 */
namespace FarseerPhysics.Collision
{
    public enum TOIOutputState
    {
        Unknown,
        Failed,
        Overlapped,
        Touching,
        Seperated,
    }

    public struct TOIOutput
    {
        public TOIOutputState State;
        public float T;
    }

    public enum SeparationFunctionType
    {
        Points,
        FaceA,
        FaceB,
    }
}
