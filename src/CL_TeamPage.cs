/*
 * Shows the lobby's team hub, whose buttons lead to team formation and the unit list. Go forwards
 * the rest of the URL to whichever sub page its first segment names, hides this page's own menu,
 * and starts the camera pause blur; any other URL shows the menu and fades the blur out. SetUp
 * subscribes the buttons and then waits for the formation page's SetUp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CL_TeamPage : CLobbyPageBase
{
    public GameObject Main;
    public GameObject Block;
    public CUI_Button TeamBtn;
    public CUI_Button CharListBtn;
    public CUI_Button CharUpgradeBtn;

    public CL_TeamFormationPage TeamFormationPage;
    public CL_UnitListPage UnitListPage;

    public const string URL = "Team";

    public class URLParam
    {
        public bool Animated = false;
    }

    void Start()
    {
    }

    /// <summary>
    /// The handlers are added here rather than in Start, so each SetUp call adds another
    /// subscription to every button.
    /// </summary>
    public override IEnumerator SetUp()
    {
        TeamBtn.OnPressed += (CUI_Button btn) =>
        {
            CSON urlparam = new CSON();
            urlparam["Animated"].Boolean = true;
            GoToSubPage(CL_TeamFormationPage.URL, urlparam);
        };

        CharListBtn.OnPressed += (CUI_Button btn) =>
        {
            CSON urlparam = new CSON();
            urlparam["Animated"].Boolean = true;
            GoToSubPage("UnitList", urlparam);
        };

        CharUpgradeBtn.OnPressed += (CUI_Button btn) =>
        {
			CGlobalManager.Instance.UIUtility.MessageBoxOk(CLocalizationManager.GetString("_Lobby_Mess", "NotReleased"));
		};
        CLocalizationManager.GetString("_Lobby_Mess", "NotReleased");
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(TeamFormationPage.SetUp());
    }

    /// <summary>
    /// Hiding this page also hides both sub pages, while showing leaves them alone.
    /// </summary>
    public override void Show(bool show, bool animated)
    {
        ShowMainPage(show, animated);
        Block.gameObject.SetActive(show);
        if (show)
        {
            #region _Show_

            gameObject.SetActive(true);
            #endregion
        }
        else
        {
            #region _Hide_

            TeamFormationPage.Show(false, animated);
            UnitListPage.Show(false, animated);
            #endregion
        }
    }

    /// <summary>
    /// Turns only the Main object on or off; the animated flag doesn't change what happens.
    /// </summary>
    private void ShowMainPage(bool show, bool animated)
    {
        if (show)
        {
            if (animated)
            {
                Main.gameObject.SetActive(true);
            }
            else
            {
                Main.gameObject.SetActive(true);
            }
        }
        else
        {
            if (animated)
            {
                Main.gameObject.SetActive(false);
            }
            else
            {
                Main.gameObject.SetActive(false);
            }
        }
    }

    public override void Go(string parent, string url, CSON cson)
    {
        base.Go(parent, url, cson);
        URLParam param = CSON.FromCSON<URLParam>(cson);
        string[] splitedurl = CUI_URL.UrlBrokenDown(url);
        switch (splitedurl[0])
        {
            case CL_TeamFormationPage.URL:
                // The sub page gets the URL built from the parent and this segment, plus the
                // remainder of the URL, together with the same parameters.
                TeamFormationPage.Go(CUI_URL.CombineUrl(parent, splitedurl[0]), splitedurl[1], cson);

                #region _Show_

                gameObject.SetActive(true);
                Show(true, param.Animated);
                // Shows the page and then hides Main, so only the sub page and the block are
                // visible.
                ShowMainPage(false, param.Animated);
                #endregion
                C4CameraPauseBlurManager.StartPauseCameraAndBlur(60, 0.25f);
                break;
            case "UnitList":
                UnitListPage.Go(CUI_URL.CombineUrl(parent, splitedurl[0]), splitedurl[1], cson);
                #region _Show_

                gameObject.SetActive(true);
                Show(true, param.Animated);
                ShowMainPage(false, param.Animated);
                #endregion
                C4CameraPauseBlurManager.StartPauseCameraAndBlur(60, 0.25f);
                break;
            default:
                Show(true, param.Animated);
                // Returning to the hub itself fades the blur out over 0.3 seconds.
                C4CameraPauseBlurManager.FadeoutBlurAndRestoreToNormal(0.3f);
                break;
        }

    }
}
