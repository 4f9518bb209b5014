/*
 * Stage difficulty levels from normal up to lunatic, plus NONE.
 */
#region EStageLevelName
public enum EStageLevelName
{
    NONE,
    NORMAL,
    HARD,
    LUNATIC,
}
#endregion
