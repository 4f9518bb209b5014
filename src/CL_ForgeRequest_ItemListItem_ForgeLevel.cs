/*
 * Labels a furnace-level header as "Level " followed by the number.
 */
using UnityEngine;
using UnityEngine.UI;

public class CL_ForgeRequest_ItemListItem_ForgeLevel : MonoBehaviour
{
    public Text LevelText;

    public void SetLevel(int level)
    {
        LevelText.text = "Level " + level;
    }
}
