/*
 * Hands out sequential integer IDs from whichever instance was constructed most recently.
 */
using System;

[Serializable]
public class CGlobalID
{
    [UnityEngine.SerializeField]
    int currentID;

    public static int Get()
    {
        // Returns the current value, then increments, so the first call yields the stored start
        // value.
        return Instance.currentID++;
    }

    public const int NO_ID = -1;
    public CGlobalID()
    {
        Instance = this;
    }

    private static CGlobalID Instance;
}
