/*
 * Forge lobby page that acts as a container and forwards navigation to its CL_ForgeRequest child.
 * Go splits the incoming URL and either hands the remainder to ForgeRequest or just shows itself.
 * Show turns the blocking overlay on or off, and when hiding it also hides ForgeRequest.
 */
using UnityEngine;
using System.Collections;

public class CL_ForgePage : CLobbyPageBase
{
    public GameObject BlockGameObject;

    public CL_ForgeRequest ForgeRequest;


    public new const string URL = "Forge";

    void Start()
    {

        // Starts hidden. Show(false) leaves this object active and hides only the overlay and the
        // request panel.
        this.Show(false, false);
        this.transform.localPosition = Vector3.zero;
    }

    public override IEnumerator SetUp()
    {
        yield return CLobbyManager.Instance.StartCoroutine(ForgeRequest.SetUp());



    }

    public override void Show(bool show, bool anim)
    {
        if (show)
        {
            this.gameObject.SetActive(show);
            BlockGameObject.SetActive(true);
            C4CameraPauseBlurManager.FadeoutBlurAndRestoreToNormal(0.3f);
        }
        else
        {
            BlockGameObject.SetActive(false);
            ForgeRequest.Show(show, anim);
        }
    }

    public override void Go(string parent, string url, CSON cson)
    {
        base.Go(parent, url, cson);


        var param = CSON.FromCSON<URLParam>(cson);

        var b = CUI_URL.UrlBrokenDown(url);

        // For Lobby/Forge/ForgeRequest the url here is "ForgeRequest", so b is {"ForgeRequest",
        // ""} and the child gets parent Lobby/Forge/ForgeRequest with an empty url.
        switch (b[0])
        {
            case CL_ForgeRequest.URL:
                ForgeRequest.Go(CUI_URL.CombineUrl(parent, b[0]), b[1], cson);
                this.Show(true, false);
                break;
            default:
                Show(true, param.Animated);
                break;
        }
    }

    public class URLParam
    {
        public bool Animated;
    }

}
