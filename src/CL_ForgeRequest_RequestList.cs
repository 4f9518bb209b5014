/*
 * Panel of forge request slots, one per the player's maximum number of requests. Slots with an
 * active request show progress, and the remaining slots show an "add" page. The header shows the
 * active count against the maximum. Add and redeem actions from slots are forwarded to the owning
 * CL_ForgeRequest, and redeeming rebuilds the panel. SetUp loads forge data before storing the
 * owner and building the slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;

public class CL_ForgeRequest_RequestList : MonoBehaviour
{
    private CUI_AnimatorController _anim;
    private CUI_AnimatorController animController
    {
        get{
             if (_anim == null)
                _anim = new CUI_AnimatorController(animator, 0, "Speed", "Play");
            return _anim;
        }
    }
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Text forgeNumber;
    public List<CL_ForgeRequest_RequestListItem> Requests = new List<CL_ForgeRequest_RequestListItem>();
    public float ITEM_HEIGHT = 200;
    CL_ForgeRequest _ForgeRequest;

    /// <summary>
    /// Only the slot index is passed on, so the owner decides which slot the new request fills.
    /// </summary>
    public void AddForgeRequest(CL_ForgeRequest_RequestListItem listItem)
    {
        _ForgeRequest.AddForgeRequest(listItem.Index);
    }

    public void RedeemForgeRequest(CL_ForgeRequest_RequestListItem listItem)
    {
        _ForgeRequest.RedeemForgeRequest(listItem.ForgeRequest);
        SetRequestList();
    }

    public IEnumerator SetUp(CL_ForgeRequest ForgeRequest)
    {
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Forge.Load());
        _ForgeRequest = ForgeRequest;
        SetRequestList();
    }

    public void SetRequestList()
    {
        int maxForgeRequest = CGlobalManager.Instance.PlayerInfo.Forge.MaxForgeRequest();
        var list = CGlobalManager.Instance.PlayerInfo.Forge.GetAllForgeRequest();
        forgeNumber.text = CLocalizationManager.GetString(new string[] { "Forge", "Forging" }) + ": " + list.Count + "/" + maxForgeRequest;
        // Grows the slot pool by cloning Requests[0], so at least one template slot must exist.
        for (int i = Requests.Count; i < maxForgeRequest; i++)
        {
            var clone = GameObject.Instantiate(Requests[0].gameObject).GetComponent<CL_ForgeRequest_RequestListItem>();
            clone.transform.SetParent(Requests[0].transform.parent);
            clone.transform.Reset();
            Requests.Add(clone);
        }
        // Slots are stacked ITEM_HEIGHT apart going down. The first list.Count slots receive
        // requests in list order, and the rest get null, which shows the add page. For example,
        // with a maximum of 3 and one request, slot 0 shows progress and slots 1 and 2 show add.
        for (int i = 0; i < maxForgeRequest && i < Requests.Count; i++)
        {
            Requests[i].transform.localPosition = Requests[0].transform.localPosition + new Vector3(0, -ITEM_HEIGHT * i, 0);
            if (i < list.Count)
            {
                Requests[i].SetUp(i, this, list[i]);
            }
            else
            {
                Requests[i].SetUp(i, this, null);
            }
        }

        var transform = Requests[0].transform.parent.GetComponent<RectTransform>();
        var size = transform.sizeDelta;
        // Content height is slots times ITEM_HEIGHT plus 50. For example, 3 × 200 + 50 = 650.
        size.y = ITEM_HEIGHT * maxForgeRequest + 50;
        transform.sizeDelta = size;
    }

    /// <summary>
    /// Uses the same animator mapping as the list page: -1 or 0 shows the panel, and 1 hides it.
    /// </summary>
    public void Show(bool show, bool anim)
    {
        if (show)
            if (anim)
                animController.Play(-1);
            else
                animController.SetLocation(0);
        else
        {
            if (anim)
                animController.Play(1);
            else
                animController.SetLocation(1);
        }
    }
}
