/*
 * Button choices: none, right, left or middle.
 */
namespace NSPlayerUI.InputPanels
{
    public enum Button
    {
        NONE,
        RIGHT,
        LEFT,
        MIDDLE,
    }
}
