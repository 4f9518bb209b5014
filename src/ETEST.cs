/*
 * An enum with two members, TEST1 and TEST2, and nothing else.
 */
#region ETEST
public enum ETEST
{
    TEST1,
    TEST2,
}
#endregion
