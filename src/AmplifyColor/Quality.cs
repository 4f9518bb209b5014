/*
 * Two quality levels for colour grading: Mobile and Standard.
 */
namespace AmplifyColor
{
    public enum Quality
    {
        Mobile,
        Standard,
    }
}
