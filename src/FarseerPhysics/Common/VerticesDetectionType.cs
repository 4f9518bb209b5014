/*
 * Two vertex detection modes: integrated or separated.
 */
namespace FarseerPhysics.Common
{
    public enum VerticesDetectionType
    {
        Integrated,
        Separated,
    }
}
