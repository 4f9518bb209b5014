/*
 * Default motion kinds: normal, hand, walk and run.
 */
namespace NSPlayerUI.DefaultMotionPanels
{
    public enum Type
    {
        Normal,
        Hand,
        Walk,
        Run,
    }
}
