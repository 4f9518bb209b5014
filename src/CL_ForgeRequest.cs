/*
 * Forge request panel that switches between two views: the furnace level with the request list, or
 * the item list for starting a new forge. SetUp prepares the request list and then the item list
 * before loading the furnace's target level. AddForgeRequest changes navigation, and
 * RedeemForgeRequest changes player forge data. Both then refresh the item list and the furnace
 * bar.
 */
using System.Collections;
using UnityEngine;

public class CL_ForgeRequest : CLobbyPageBase
{
	public CL_ForgeRequest_FurnaceLevel FurnaceLevel;
	public CL_ForgeRequest_RequestList RequestList;
	public CL_ForgeRequest_ItemList ItemList;

	public new const string URL = "ForgeRequest";

	public override void Go(string parent, string url, CSON cson)
	{
		base.Go(parent, url, cson);

		var param = CSON.FromCSON<URLParam>(cson);

		var b = CUI_URL.UrlBrokenDown(url);

		switch (b[0])
		{
			// Reached from AddForgeRequest through GoToSubPage. In this view the item list
			// replaces the furnace and the request list.
			case "ForgeItemList":

                ItemList.Go(CUI_URL.CombineUrl(parent, b[0]), b[1], cson);
                this.Show(true, false);
                FurnaceLevel.Show(false, param.Animated);
                RequestList.Show(false, param.Animated);

                break;

            default:


                CL_WeaponStoreCameraControl.Instance.CurrentPage = CL_WeaponStoreCameraControl.EPageName.Forge;



                Show(true, param.Animated);

                FurnaceLevel.Show(true, param.Animated);
				RequestList.Show(true, param.Animated);

				ItemList.Show(false, param.Animated);

				break;
		}
	}


    public override IEnumerator SetUp()
    {



        yield return CLobbyManager.Instance.StartCoroutine(RequestList.SetUp(this));
        yield return CLobbyManager.Instance.StartCoroutine(ItemList.SetUp());

        FurnaceLevel.SetForgeLevel();

    }

    public override void Show(bool show, bool anim)
    {
        if (show)
        {

            // Hiding leaves this object active and hides only the three child panels.
            this.gameObject.SetActive(show);



        }
        else
        {

            RequestList.Show(show, anim);
            FurnaceLevel.Show(show, anim);
            ItemList.Show(show, anim);


        }
    }

    public class URLParam
    {
        public bool Animated;
    }

    public void AddForgeRequest(int index)
    {
        // The chosen request index travels in the CSON under the key "ForgeRequest". GoToSubPage
        // records Lobby/Forge/ForgeRequest/ForgeItemList in history and re-enters Go, which takes
        // the ForgeItemList branch.
        CSON c = new CSON();
        c["Animated"].Boolean = true;
        c[URL].Int = index;
        GoToSubPage("ForgeItemList", c);

        ItemList.ResetAllItems();
        FurnaceLevel.SetForgeLevel();

    }

    public void RedeemForgeRequest(CPlayerInfo.CForge.ForgeRequest forgeRequest)
    {
        var result = CGlobalManager.Instance.PlayerInfo.Forge.RedeemForge(forgeRequest);

        if (result)
        {
            // The three saves start as separate coroutines and are not awaited, so the item list
            // and furnace bar refresh before the saves finish.
            CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Forge.Save());
            CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.WeaponInventory.Save());
            CLobbyManager.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Save());
            ItemList.ResetAllItems();
            FurnaceLevel.SetForgeLevel();
        }
        else
        {
            Debug.Log("Can not redeem");
        }

    }

}
