/*
 * Lobby singleton that loads the lobby and routes lobby URLs to its four pages. At start, a
 * coroutine sets up each page in turn and waits for the weapon store scene, loaded additively. It
 * then reopens the last URL from history and prepares the inventory before fading out the loading
 * screen. Go records each visit in the URL history, hides all pages and shows the page named by
 * the first URL segment. UrlBack steps back through that history.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Sirenix.OdinInspector;

public class CLobbyManager : CSingleton<CLobbyManager>, IUI_URL
{
    public const string URL = "Lobby";

    [SerializeField]
    [FoldoutGroup("Reference")]
    CL_TopMenu TopMenu;
    [SerializeField]
    [FoldoutGroup("Reference")]
    CL_BottomMenu BottomMenu;
    [SerializeField]
    [FoldoutGroup("Reference")]
    CL_StageSelectPage StageSelectPage;
    [SerializeField]
    [FoldoutGroup("Reference")]
    CL_TeamPage TeamPage;
    [SerializeField]
    [FoldoutGroup("Reference")]
    CL_ForgePage ForgePage;
    [SerializeField]
    [FoldoutGroup("Reference")]
    CL_LotteryPage LotteryPage;

    void Start()
    {
        StartCoroutine(load());
    }

    IEnumerator load()
    {
        yield return new WaitForEndOfFrame();

        // The scene loads in the background while the pages are set up, and the code waits for it
        // only further down.
        AsyncOperation loadScene = SceneManager.LoadSceneAsync("WeaponStoreA_001 v7", LoadSceneMode.Additive);

        // Each page is shown for its SetUp and hidden again afterwards. The pages run in a fixed
        // order, each waiting for the previous one.
        StageSelectPage.Show(true, false);
        yield return StartCoroutine(StageSelectPage.SetUp());
        StageSelectPage.Show(false, false);

        TeamPage.Show(true, false);
        yield return StartCoroutine(TeamPage.SetUp());
        TeamPage.Show(false, false);

        ForgePage.Show(true, false);
        yield return StartCoroutine(ForgePage.SetUp());
        ForgePage.Show(false, false);

        LotteryPage.Show(true, false);
        yield return StartCoroutine(LotteryPage.SetUp());
        LotteryPage.Show(false, false);

        TopMenu.SetOpened(true, true);

        while (!loadScene.isDone)
        {
            yield return 0;
        }

        // Navigation to the last URL happens only after the scene has finished loading and before
        // the inventory loads.
        var lasturl = CGlobalManager.Lobby.UrlHistory.LastUrl;
        CUI_URL.Go(lasturl.url, lasturl.cson);

        yield return StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Load());

        // If the item is missing after load, 25 of it are added and saved before the resources bar
        // is updated.
        if (!CGlobalManager.Instance.PlayerInfo.Inventroy.ItemExist("_Item_Bar_Magic001"))
        {
            var item = CGlobalManager.Instance.PlayerInfo.Inventroy.GetEmptyItemTemplate();
            item.ItemId = "_Item_Bar_Magic001";
            item.Quantity = 25;
            CGlobalManager.Instance.PlayerInfo.Inventroy.SetItem(item);
            yield return StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Save());
        }

        CL_ResourcesBar.Instance.UpdateResourcesCount();

        yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(CGlobalManager.Instance.Loading.FadeOut());
    }

    public void UrlBack()
    {
        CGlobalManager.Lobby.UrlHistory.RemoveLast();
        var last = CGlobalManager.Lobby.UrlHistory.LastUrl;
        // An empty url after removal falls back to the lobby root, opened with animation.
        // CUI_URL.Go splits "Lobby" into {"Lobby", ""}, so Go takes its default branch.
        if (string.IsNullOrEmpty(last.url))
        {
            CSON c = new CSON();
            c["Animated"].Boolean = true;
            CUI_URL.Go(URL, c);
        }
        else
        {
            CUI_URL.Go(last.url, last.cson);
        }
    }

    public void Go(string parent, string url, CSON cson)
    {
        var history = new CUI_URL.URL();
        history.url = CUI_URL.CombineUrl(parent, url);
        history.cson = cson;
        // The full path is recorded. For example, parent Lobby with url Team/x stores
        // Lobby/Team/x, and TeamPage then gets parent Lobby/Team and url x.
        CGlobalManager.Lobby.UrlHistory.AddHistory(history);

        var param = CSON.FromCSON<URLParam>(cson);

        var b = CUI_URL.UrlBrokenDown(url);

        // All pages are hidden with animation first, so only the matched page is shown afterwards.
        StageSelectPage.Show(false, true);
        TeamPage.Show(false, true);
        ForgePage.Show(false, true);
        LotteryPage.Show(false, true);

        switch (b[0])
        {
            case CL_ForgePage.URL:
                BottomMenu.SetOpened(false, true);
                ForgePage.Go(CUI_URL.CombineUrl(parent, b[0]), b[1], cson);
                TopMenu.SetOpened(false, true);
                break;
            case "StageSelect":
                CL_WeaponStoreCameraControl.Instance.CurrentPage = CL_WeaponStoreCameraControl.EPageName.Map;
                BottomMenu.SetOpened(false, true);
                StageSelectPage.Go(CUI_URL.CombineUrl(parent, b[0]), b[1], cson);
                TopMenu.SetOpened(false, true);
                break;
            case "Team":
                CL_WeaponStoreCameraControl.Instance.CurrentPage = CL_WeaponStoreCameraControl.EPageName.Team;
                TeamPage.Go(CUI_URL.CombineUrl(parent, b[0]), b[1], cson);
                TopMenu.SetOpened(false, true);
                BottomMenu.SetOpened(false, true);
                break;
            case "Lottery":
                LotteryPage.Go(CUI_URL.CombineUrl(parent, b[0]), b[1], cson);
                TopMenu.SetOpened(false, true);
                BottomMenu.SetOpened(false, true);
                break;
            default:
                // Any other first segment, including an empty one, returns to the lobby home: the
                // camera follows the bottom menu's page and both menus are restored.
                CL_WeaponStoreCameraControl.Instance.CurrentPage = CL_BottomMenu.Instance.CameraPage;
                TopMenu.SetOpened(true, true);
                BottomMenu.SetPlayerDefaultState(true);
                C4CameraPauseBlurManager.FadeoutBlurAndRestoreToNormal(0.3f);
                break;
        }
    }

    public class URLParam
    {
        public bool Animated;
    }
}
