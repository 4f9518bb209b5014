/*
 * Lobby unit list that hosts the shared unit-select singleton and hands off to the detail page. Go
 * stores the parent URL and routes on the first segment. The detail URL forwards the remainder to
 * UnitDetail.Go, and anything else hides the detail and shows the list. Choosing a unit hides the
 * list, records a history entry, and navigates to the detail page through Go.
 */
using UnityEngine;
using UnityEngine.UI;

public class CL_UnitListPage : MonoBehaviour, IUI_URL
{
    public Transform unitSelectTrs;
    public CL_UnitDetailPage UnitDetail;

    public const string URL = "UnitList";

    #region Implements IUI_URL
    string parentUrl;

    public class URLParam
    {
        public bool Animated;
    }
    #endregion

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetUp()
    {
        // A null selection is ignored, so the list stays open.
        CSingleton<CUnitSelectPage>.Instance.SetUp(false, (CUnitSelectPage usp, CB_UnitData unitdata) =>
        {
            if (unitdata != null)
            {
                Show(false, true);
                CSON param = new CSON();
                param["Animated"].Boolean = true;
                param["UnitId"].String = unitdata.m_id;
                string href = CUI_URL.CombineUrl(parentUrl, CL_UnitDetailPage.URL);
                CGlobalManager.Lobby.UrlHistory.AddHistory(new CUI_URL.URL(href, param));
                Go(parentUrl, CL_UnitDetailPage.URL, param);
            }
        });
        // The select page is a shared singleton, so each SetUp re-parents it under this list's
        // anchor and resets its transform.
        CSingleton<CUnitSelectPage>.Instance.transform.parent = unitSelectTrs;
        CSingleton<CUnitSelectPage>.Instance.transform.Reset();
    }

    public void Show(bool show, bool anim)
    {
        if (show)
        {
            // Each show runs SetUp again, which re-registers the selection callback and re-parents
            // the select page.
            this.SetUp();
            CSingleton<CUnitSelectPage>.Instance.Show(show, anim);
        }
        else
        {
            CSingleton<CUnitSelectPage>.Instance.Show(show, anim);
            UnitDetail.Show(false, anim);
        }
    }

    public void Go(string parent, string url, CSON cson)
    {
        this.parentUrl = parent;
        URLParam p = CSON.FromCSON<URLParam>(cson);

        string[] types = CUI_URL.UrlBrokenDown(url);
        switch (types[0])
        {
            case CL_UnitDetailPage.URL:
                UnitDetail.Go(CUI_URL.CombineUrl(parent, types[0]), types[1], cson);
                break;
            default:
                UnitDetail.Show(false, p.Animated);
                Show(true, p.Animated);
                break;
        }
    }
}
