/*
 * Base for lobby pages. Each page remembers the parent path and its own URL segment from Go.
 * GoToSubPage uses them to record a history entry and re-enter the page's own Go, which bypasses
 * the lobby manager, so other pages stay as they are.
 */
using UnityEngine;
using System.Collections;

public abstract class CLobbyPageBase : MonoBehaviour, IUI_URL
{
    public const string URL = "Page";

    string _Url;
    string _ParentUrl;


    public abstract IEnumerator SetUp();
    public abstract void Show(bool show, bool anim);




    protected void GoToSubPage(string subUrl, CSON cson)
    {
        if (!string.IsNullOrEmpty(subUrl))
        {
            string url = CUI_URL.CombineUrl(_ParentUrl, subUrl);
            CGlobalManager.Lobby.UrlHistory.AddHistory(new CUI_URL.URL(url, cson));
            Go(_ParentUrl, subUrl, cson);
        }
        else
        {
            string url = CUI_URL.CombineUrl(_ParentUrl, _Url);
            CGlobalManager.Lobby.UrlHistory.AddHistory(new CUI_URL.URL(url, cson));
            Go(_ParentUrl, _Url, cson);
        }
    }

    /// <summary>
    /// Overrides must call this so GoToSubPage has the current parent and url. After GoToSubPage,
    /// _Url holds the sub-URL that was passed in.
    /// </summary>
    public virtual void Go(string parent, string url, CSON cson)
    {
        _ParentUrl = parent;
        _Url = url;
    }
}
