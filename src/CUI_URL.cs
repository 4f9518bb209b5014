/*
 * Splits and joins slash-separated lobby URLs, and dispatches a full URL to the lobby manager, the
 * only root it handles.
 */
using UnityEngine;
using System;

using System.Text.RegularExpressions;

public class CUI_URL
{
    [System.Serializable]
    public class URL
    {
        public string url = string.Empty;
        public CSON cson = new CSON();

        public URL() { }

        public URL(string u, CSON c)
        {
            url = u;
            cson = c;
        }
    }


    static string rex = @"(^\w+)\/(.+$)";
    static Regex regex = new Regex(rex, RegexOptions.IgnoreCase);

    /// <summary>
    /// The pattern takes the leading word characters before the first slash as the head and
    /// everything after the slash as the rest: "Lobby/Forge/ForgeRequest" gives {"Lobby",
    /// "Forge/ForgeRequest"}. With no slash, nothing after it, or a head that is not all word
    /// characters, the whole string goes in the head and the rest stays empty.
    /// </summary>
    public static string[] UrlBrokenDown(string url)
    {
        string[] Urls = { string.Empty, string.Empty };
        Match match = regex.Match(url);
        if (match.Success)
        {
            for (int i = 0; i < 2 && (i < match.Groups.Count - 1); i++)
            {
                Urls[i] = match.Groups[i + 1].Value;
            }
        }
        else
        {
            Urls[0] = url;
        }

        return Urls;
    }
    /// <summary>
    /// Empty parts are dropped, so no leading or doubled slash is produced.
    /// </summary>
    public static string CombineUrl(string a, string b)
    {
        if (string.IsNullOrEmpty(a))
        {
            return b;
        }
        if (string.IsNullOrEmpty(b))
        {
            return a;
        }
        return a + "/" + b;
    }

    public static void Go(string url, CSON cson)
    {
        Debug.Log("Go:" + url);
        var b = UrlBrokenDown(url);
        switch (b[0])
        {
            case CLobbyManager.URL:
                CLobbyManager.Instance.Go(CLobbyManager.URL,b[1], cson);
                break;
            default:
                break;
        }

    }

}
