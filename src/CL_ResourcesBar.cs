/*
 * Shows the player's quantity of one inventory item in the Stone text, or "0" when the inventory
 * has no such item; the text only changes when UpdateResourcesCount is called.
 */
using UnityEngine;

public class CL_ResourcesBar : CSingleton<CL_ResourcesBar>
{
    public TMPro.TextMeshPro Stone;

    public void UpdateResourcesCount()
    {
        CPlayerInfo.CInventroy.Item item = CGlobalManager.Instance.PlayerInfo.Inventroy.GetAItemByItemId( "_Item_Bar_Magic001" );
        if ( item != null )
        {
            Stone.text = item.Quantity.ToString();
        }
        else
        {
            Stone.text = "0";
        }
    }
}
