/*
 * Shows the stage list for one chapter and one difficulty, with arrows that step through chapters
 * and tabs that switch difficulty. SetUp loads the chapter data that ChapterIndex, ChapterId and
 * BuildList index into, so it has to finish before Go or any button handler runs. Go applies
 * chapter and difficulty from the route, then either rebuilds and shows the list or forwards to
 * the StageDetail subpage and slides the list away. BuildList filters stages by difficulty and
 * unlock rules, fills a growing pool of cloned buttons, and writes the current selection back into
 * the last URL in the lobby history.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Sirenix.OdinInspector;
using UnityEngine.UI;

public class CL_StageSelect_StageList : CLobbyPageBase, IUI_URL
{
    [SerializeField]
    private CUI_Button LeftArrow;
    [SerializeField]
    private CUI_Button RightArrow;
    
    [SerializeField]
    private Text ChapterNumber;
    [SerializeField]
    private Text ChapterName;
    
    /// <summary>
    /// Slid by InnerShow to local x 0 to show and x 1000 to hide.
    /// </summary>
    public GameObject Panel;

    [FoldoutGroup("Reference")]
    public RectTransform ScrollViewContent;
    public CL_StageSelect_MapController map;
    [FoldoutGroup("Reference")]
    public CL_TabButton NormalLevelBtn;
    [FoldoutGroup("Reference")]
    public CL_TabButton HardLevelBtn;
    [FoldoutGroup("Reference")]
    public CL_TabButton LunaticLevelBtn;
    [FoldoutGroup("Reference")]
    public GameObject NormalContent;
    [FoldoutGroup("Reference")]
    public GameObject HardContent;
    [FoldoutGroup("Reference")]
    public GameObject LunaticContent;

    [Title("SubPage")]
    public CL_StageSelect_StageList_StageDetail StageDetail;


    [System.Serializable]
    public class StageChapterData
    {
        public Vector3 loc;
    }
    public StageChapterData C1;
    public StageChapterData C2;

    /// <summary>
    /// Button pool; element 0 must exist beforehand because BuildList clones it and reads its
    /// height. Buttons are reused across rebuilds and only hidden, never destroyed.
    /// </summary>
    public List<CL_StageSelect_StageSelectButton> StageSelectButtons = new List<CL_StageSelect_StageSelectButton>();

    private List<CB_ChapterData> Chapters = new List<CB_ChapterData>();

    public const string URL = "StagePanel";

    private int _ChaptersIndex = 0;
    /// <summary>
    /// The setter wraps the value by the chapter count: with 3 chapters, -1 becomes 2 and 3 becomes
    /// 0.
    /// </summary>
    public int ChapterIndex 
    {
        get
        {
            return _ChaptersIndex;
        }
        set
        {
            _ChaptersIndex = value;
            _ChaptersIndex = (_ChaptersIndex + Chapters.Count) % Chapters.Count;
        }
    }
    public string ChapterId
    {
        get
        {
            return Chapters[ChapterIndex].m_id;
        }
        // Selects the chapter whose m_id matches; with several matches the last one wins, and with
        // none the index stays unchanged.
        set
        {
            for(int i = 0;i < Chapters.Count;i++)
            {
                if (Chapters[i].m_id == value)
                    ChapterIndex = i;
            }
        }
    }

    private EStageLevelName _StageLevelName = EStageLevelName.NORMAL;
    public EStageLevelName StageLevelName
    {
        get
        {
            return _StageLevelName;
        }
        set
        {
            _StageLevelName = value;
        }
    }

    /// <summary>
    /// The handlers set up here store the new difficulty or chapter and rebuild at once; BuildList
    /// also refreshes all three tab states.
    /// </summary>
    void Awake()
    {
        //Tab
        NormalLevelBtn.SetState(StageLevelName == EStageLevelName.NORMAL);
        HardLevelBtn.SetState(StageLevelName == EStageLevelName.HARD);

        //按鈕
        NormalLevelBtn.OnPressed += (btn, on) =>
        {
            StageLevelName = EStageLevelName.NORMAL;
            BuildList();
        };

        HardLevelBtn.OnPressed += (btn, on) =>
        {
            StageLevelName = EStageLevelName.HARD;
            BuildList();
        };
        LunaticLevelBtn.OnPressed += (btn, on) =>
        {
            StageLevelName = EStageLevelName.LUNATIC;
            BuildList();
        };

        // BuildList hides the left arrow on the first chapter and the right one on the last, so
        // these steps don't wrap around through the buttons.
        LeftArrow.OnPressed += (btn) =>
        {
            ChapterIndex--;
            BuildList();
        };

        RightArrow.OnPressed += (btn) =>
        {
            ChapterIndex++;
            BuildList();
        };
    }
	
	// Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Moves Panel to local x 0 when shown or x 1000 when hidden, tweened over 0.5 seconds or set
    /// at once.
    /// </summary>
    private void InnerShow(bool show, bool anim)
    {
        if (show)
        {
            if (anim)
            {
                iTween.MoveTo(
                    Panel,
                    iTween.Hash("position", new Vector3(0, 0, 0),
                         "islocal", true,
                     "time", 0.5f));
            }
            else
            {
                Panel.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
        else
        {
            if (anim)
            {
                iTween.MoveTo(
                    Panel,
                    iTween.Hash("position", new Vector3(1000, 0, 0),
                         "islocal", true,
                     "time", 0.5f));
            }
            else
            {

                Panel.transform.localPosition = new Vector3(1000, 0, 0);
            }
        }
    }

    /// <summary>
    /// Always hides the StageDetail subpage before moving the list panel.
    /// </summary>
    public override void Show(bool show, bool anim)
    {
        StageDetail.Show(false, anim);
        InnerShow(show, anim);
    }

    public class URLParam
    {
        public string Chapter = "1";
        public EStageLevelName StageLevel = EStageLevelName.NORMAL;
        public bool Animated = false;
    }
    public override void Go(string parent, string url, CSON cson)
    {
        base.Go(parent, url, cson);

        URLParam urlparam = CSON.FromCSON<URLParam>(cson);
        
        string[] urls = CUI_URL.UrlBrokenDown(url);

        // Only keys actually present in the route override the current chapter and difficulty, so
        // URLParam's defaults never reset the selection.
        if (cson.ContainsKey("Chapter"))
            ChapterId = urlparam.Chapter;
        if (cson.ContainsKey("StageLevel"))
            StageLevelName = urlparam.StageLevel;

        // A first segment of StageDetail hands the second segment to the subpage and hides the
        // list; any other route rebuilds and shows the list.
        switch (urls[0])
        {
            case "StageDetail":
                StageDetail.Go(CUI_URL.CombineUrl(parent, urls[0]), urls[1], cson);
                InnerShow(false, urlparam.Animated);
                break;
            default:
                BuildList();
                StageDetail.Show(false, urlparam.Animated);
                Show(true, urlparam.Animated);
                break;
        }

    }


    /// <summary>
    /// Rebuilds the list for ChapterIndex and StageLevelName and refreshes the arrows, chapter
    /// labels, difficulty content and tabs.
    /// </summary>
    private void BuildList()
    {
        CUI_URL.URL url = CGlobalManager.Lobby.UrlHistory.LastUrl;
        // Writes the selection into the last URL in the history, so that URL carries this chapter
        // and difficulty.
        url.cson["Chapter"].String = ChapterId;
        url.cson["StageLevel"].String = StageLevelName.ToString();

        List<CB_ChapterStageData> stageDataList = new List<CB_ChapterStageData>();

        CB_ChapterData currentChapter = Chapters[ChapterIndex];

        LeftArrow.gameObject.SetActive(ChapterIndex != 0);
        RightArrow.gameObject.SetActive(ChapterIndex != Chapters.Count - 1);

        ChapterNumber.text = "Chapter " +currentChapter.m_ChapterNumber;
        ChapterName.text = currentChapter.m_ChapterName;

        // Stages of the current chapter with the selected difficulty, in their stored order.
        List<CB_ChapterStageData> lvList = new List<CB_ChapterStageData>();
        for (int i = 0; i < currentChapter.m_stage.Count; i++)
        {
            CB_ChapterStageData caData = currentChapter.m_stage[i];
            if (caData.m_stageLevelName == StageLevelName)
                lvList.Add(caData);
        }

        // Walks the stages backwards, so the last stage ends up at the top; with stages A, B, C
        // all open, the list becomes C, B, A. The first stage (i == 0) is always open.
        for (int i = lvList.Count - 1; i >= 0; i--)
        {
            CB_ChapterStageData caData = lvList[i];
            if (i == 0)
            {
                stageDataList.Add(caData);
            }
            else
            {
                bool play = false;
                // Unlock entries are strings split on '|'; any one satisfied Clear entry opens the
                // stage, while Story and unknown kinds are ignored.
                for (int j = 0; j < caData.m_unlock.Count; j++)
                {
                    string[] unlockConditions = caData.m_unlock[j].Split(new char[] { '|' });
                    switch (unlockConditions[0])
                    {
                        case "Clear":
                            // Clear|id is met when the inventory holds an item with that id, or
                            // when the stage with that id is not locked.
                            if (CGlobalManager.Instance.PlayerInfo.Inventroy.ItemExist(unlockConditions[1]))
                            {
                                play = true;
                            }
                            else
                            {
                                CB_ChapterStageData prelevelData = CDatabase.Chapter.getChapterStageData(unlockConditions[1]);

                                if (prelevelData == null)
                                    Debug.LogError("level Id not exist: " + unlockConditions[1]);

                                if (prelevelData != null && !prelevelData.Locked())
                                {
                                    play = true;
                                }
                            }
                            break;
                        case "Story":
                            break;
                        default:
                            break;
                    }
                }

                if (play)
                    stageDataList.Add(caData);
            }
        }

        ////召喚預置
        for (int i = StageSelectButtons.Count; i < stageDataList.Count; i++)
        {
            // Grows the pool by cloning the first button until there is one per open stage.
            GameObject nb = GameObject.Instantiate(StageSelectButtons[0].gameObject);
            CL_StageSelect_StageSelectButton newButton = nb.GetComponent<CL_StageSelect_StageSelectButton>();

            StageSelectButtons.Add(newButton);
        }

        for (int i = 0; i < stageDataList.Count; i++)
        {
            CB_LevelData levelData = CDatabase.getLevelData(stageDataList[i].m_id);
            // Pressing a button opens the StageDetail subpage with that stage's id, animated.
            StageSelectButtons[i].Set(stageDataList[i], levelData, (stagedata) =>
            {
                CSON c = new CSON();
                c["LevelId"].String = stagedata.m_id;
                c["Animated"].Boolean = true;

                GoToSubPage("StageDetail", c);
            });

            StageSelectButtons[i].name = "StageListItem" + i;
            StageSelectButtons[i].transform.SetParent(ScrollViewContent, false);
            // Stacks buttons downward by the first button's height: with height 100, button 2 sits
            // at y -200.
            StageSelectButtons[i].transform.localPosition = new Vector3(0, -StageSelectButtons[0].height * (i), 0);
            StageSelectButtons[i].transform.localScale = Vector3.one;
            StageSelectButtons[i].gameObject.SetActive(true);
        }
        
        // Pool buttons beyond the open stages are hidden.
        for (int i = stageDataList.Count; i < StageSelectButtons.Count; i++)
        {
            StageSelectButtons[i].gameObject.SetActive(false);
        }

        Vector2 size = ScrollViewContent.sizeDelta;
        // The content height leaves a fifth of a button below the last one: 3 stages of height 100
        // give 320.
        size.y = (StageSelectButtons[0].height * (stageDataList.Count + 0.2f));
        ScrollViewContent.sizeDelta = size;


        // Only the content object for the current difficulty stays active.
        NormalContent.gameObject.SetActive(false);
        HardContent.gameObject.SetActive(false);
        LunaticContent.gameObject.SetActive(false);
        if (StageLevelName == EStageLevelName.NORMAL)
        {
            NormalContent.gameObject.SetActive(true);
        }
        else if (StageLevelName == EStageLevelName.HARD)
        {
            HardContent.gameObject.SetActive(true);
        }
        else if (StageLevelName == EStageLevelName.LUNATIC)
        {
            LunaticContent.gameObject.SetActive(true);
        }

        NormalLevelBtn.SetState(StageLevelName == EStageLevelName.NORMAL);
        HardLevelBtn.SetState(StageLevelName == EStageLevelName.HARD);
        LunaticLevelBtn.SetState(StageLevelName == EStageLevelName.LUNATIC);
    }



    /// <summary>
    /// Has to finish before Go or BuildList run, since both index into Chapters; it also sets up
    /// the StageDetail subpage.
    /// </summary>
    public override IEnumerator SetUp()
    {
        Chapters = CDatabase.Chapter.getAllChapterData();

        yield return CLobbyManager.Instance.StartCoroutine(StageDetail.SetUp());

        yield break;
    }
}
