/*
 * Lobby page showing the details of one stage and letting the player choose a team before entering
 * it. Go decodes a LevelId and Animated flag from its CSON, fills the chapter, difficulty,
 * conditions and stars through setLevelId, shows the remembered team through setTeam, then plays
 * or snaps the show animation. The chosen team index lives in PlayerPrefs under
 * "StageDetail_TeamIndex" and is shared by the arrow buttons, setTeam and the enter button, each
 * of which wraps it into the team count. SetUp loads the team formation and then the unit
 * inventory as coroutines on the lobby manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 스테이지 선택 -> 스테이지 목록 -> [스테이지 상세 정보 표시]
/// </summary>
public class CL_StageSelect_StageList_StageDetail : CLobbyPageBase,IUI_URL
{
    /// <summary>
    /// Payload decoded from the CSON given to Go; LevelId picks the stage, and Animated chooses
    /// between playing the show animation and jumping straight to its shown state.
    /// </summary>
    public class URLParam
    {
        public string LevelId = string.Empty;
        public bool Animated = false;
    }


    public Animator Animator;

    CUI_AnimatorController _UIAnimationController;
    /// <summary>
    /// Built on first access around the Animator field, using layer 0 and the "Speed" and "Play"
    /// parameter names.
    /// </summary>
    CUI_AnimatorController UIAnimationController
    {
        get
        {
            if (_UIAnimationController == null)
            {
                _UIAnimationController = new CUI_AnimatorController(Animator, 0, "Speed", "Play");
            }
            return _UIAnimationController;
        }
    }


    //-------------------------------------------------- Button
    [SerializeField]
    CUI_Button StageEnterBtn;

    //-------------------------------------------------- StageDetail
    [Sirenix.OdinInspector.Title("StageDetail")]
    [SerializeField]
    Text ChapterNumber;
    [SerializeField]
    Text ChapterName;
    [SerializeField]
    GameObject[] DifficultiesRibbon;


    //-------------------------------------------------- StageDetail -> Detail
    [Sirenix.OdinInspector.Title("StageDetail - Detail")]
    [SerializeField]
    Text SuggestedLevel;
    [SerializeField]
    Text StageName;
    [SerializeField]
    Text Wave;
    [SerializeField]
    Text[] WinWay;
    [SerializeField]
    Text[] LoseWay;
    //클리어할때 추가 타겟
    [SerializeField]
    Text[] ExtraTarget;
    //획득한 목표를 표시
    [SerializeField]
    GameObject[] ExtraTargetStar;

 


    //-------------------------------------------------- StageDetail -> TeamSelector
    [Sirenix.OdinInspector.Title("Team")]

    [SerializeField]
    CL_StageSelect_StageList_StageDetail_TeamItem Team;
    [SerializeField]
    CUI_PageIndicator TeamIndexIndicator;
    [SerializeField]
    CUI_Button LeftTeam;
    [SerializeField]
    CUI_Button RightTeam;

    public const string URL = "StageDetail";

    /// <summary>
    /// Kept in PlayerPrefs so the chosen team survives between visits; the getter seeds 0 when the
    /// key is missing, and the arrows may leave the stored value one step outside the team range
    /// until setTeam wraps it.
    /// </summary>
    int TeamIndex
    {
        get
        {
            if(PlayerPrefs.HasKey("StageDetail_TeamIndex")== false)
            {
                PlayerPrefs.SetInt("StageDetail_TeamIndex", 0);
            }
            return PlayerPrefs.GetInt("StageDetail_TeamIndex");
        }
        set
        {
            if (PlayerPrefs.HasKey("StageDetail_TeamIndex") == false)
            {
                PlayerPrefs.SetInt("StageDetail_TeamIndex", 0);
            }
            PlayerPrefs.SetInt("StageDetail_TeamIndex",value);
        }
    }

    string _levelId;

	// Use this for initialization
	public void Start () 
    {
		// Handlers are attached once and read _levelId and TeamIndex when pressed, so they act on
		// whatever the latest Go set.
		StageEnterBtn.OnPressed += btn=> 
        {

            //유닛이 아얘 없는 경우, 오류 창
            int teamcount = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeamCount();
            int teamIndex = TeamIndex;
            // Wraps the index into 0..teamcount-1; with 3 teams, -1 gives (-1+3)%3 = 2 and 3 gives
            // 0. setTeam runs after every arrow press and stores the wrapped value back, so the
            // stored index is at most one step out of range here.
            teamIndex = (teamIndex + teamcount) % teamcount;
            TeamIndex = teamIndex;
            CPlayerInfo.CTeamFormation.Team team = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeam(teamIndex);

            // Only a team with at least one member can enter; an empty team gets the localized
            // "TeamEmpty" message box and nothing else changes.
            if (team.GetTeamMemberCount()>0)
            {
                // Steps the lobby URL back, then puts this team's converted data into the first
                // team slot of the battle parameters before loading the level by _levelId.
                CSingleton<CLobbyManager>.Instance.UrlBack();

                CGlobalManager.Battle.BattleParam.teamData[0].teamData
                    = team.ToTeamData();
                CGlobalManager.Battle.load(_levelId);


            }
            else
            {
                //유닛이 없으니 메시지박스
                CGlobalManager.Instance.UIUtility.MessageBoxOk(CLocalizationManager.GetString("_Lobby_Error", "TeamEmpty"));

            }
		}; 


        LeftTeam.OnPressed += btn =>
        {
            TeamIndex--;
            setTeam();
        };
        RightTeam.OnPressed += btn =>
        {
            TeamIndex++;
            setTeam();
        };
    }

    /// <summary>
    /// Team formation finishes loading before the unit inventory starts; setTeam reads the
    /// formation and the team unit slots look units up in the inventory.
    /// </summary>
    public override IEnumerator SetUp()
    {
        //팀 정보를 불러옴
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.TeamFormation.Load());
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.UnitInventory.Load());

    }
    /// <summary>
    /// Stores the id used by the enter button, then fills the detail panel from the chapter stage
    /// data and level data looked up by that id.
    /// </summary>
    void setLevelId(string levelId) 
    {
        _levelId = levelId;

        CB_ChapterStageData chapterStageData = CDatabase.Chapter.getChapterStageData(levelId);

        var levelData = CDatabase.getLevelData( levelId);



		//DifficultiesRibbon
		for (int i = 0; i < DifficultiesRibbon.Length; i++)
		{
            DifficultiesRibbon[i].SetActive(false);
		}


        ChapterNumber.text ="Chapter "+ chapterStageData.ChapterData.m_ChapterNumber;
        ChapterName.text = chapterStageData.ChapterData.m_ChapterName;
        // All ribbons were hidden just above, so at most one shows: NORMAL, HARD and LUNATIC light
        // index 0, 1 and 2, while NONE leaves all hidden.
        switch (chapterStageData.m_stageLevelName)
		{
			case EStageLevelName.NONE:
				break;
			case EStageLevelName.NORMAL:
                DifficultiesRibbon[0].SetActive(true);
                break;
			case EStageLevelName.HARD:
                DifficultiesRibbon[1].SetActive(true);
                break;
			case EStageLevelName.LUNATIC:
                DifficultiesRibbon[2].SetActive(true);
				break;
			default:
				break;
		}

        StageName.text = levelData.m_name;

        

		SuggestedLevel.text = chapterStageData.m_teamLevel.ToString();



        // The wave count is the length of the "Wave" array in the level parameters; a level
        // without that key shows 1.
        if(levelData.m_param.ContainsKey("Wave") == true)
		{
            Wave.text = levelData.m_param.GetArray("Wave").Count.ToString();
		}
		else
		{
            Wave.text = "1";
		}

		// Clears every condition text and star first so entries left from a previously shown stage
		// do not remain when this stage has fewer.
		for (int i = 0; i < WinWay.Length; i++)
		{
            WinWay[i].text = string.Empty;
		}
        for (int i = 0; i < LoseWay.Length; i++)
        {
            LoseWay[i].text = string.Empty;
        }
        for (int i = 0; i < ExtraTarget.Length; i++)
        {
            ExtraTarget[i].text = string.Empty;
        }
		for (int i = 0; i < ExtraTargetStar.Length; i++)
		{
            ExtraTargetStar[i].gameObject.SetActive(false);
		}

        // Each condition key is looked up in the "StageTarget" localization table, and the i-th
        // condition fills the i-th text slot.
        for (int i = 0; i < chapterStageData.m_win.Count; i++)
        {
            WinWay[i].text = CLocalizationManager.GetString("StageTarget", chapterStageData.m_win[i]);
        }
        for (int i = 0; i < chapterStageData.m_lose.Count; i++)
        {
            LoseWay[i].text = CLocalizationManager.GetString("StageTarget", chapterStageData.m_lose[i]);
        }
        for (int i = 0; i < chapterStageData.m_extraTarget.Count; i++)
        {
            ExtraTarget[i].text = CLocalizationManager.GetString("StageTarget", chapterStageData.m_extraTarget[i]);
        }
        // A star lights when the inventory holds an item named stage id + "Star" + index; for a
        // stage id "A" and target 1 the item checked is "A1".
        for (int i = 0; i < chapterStageData.m_extraTarget.Count; i++)
        {
            if(CGlobalManager.Instance.PlayerInfo.Inventroy.ItemExist(chapterStageData.m_id+"Star"+i)==true)
            {
                ExtraTargetStar[i].gameObject.SetActive(true);
            }

        }


    }


    /// <summary>
    /// Wraps and stores TeamIndex the same way as the enter button, then shows that team and
    /// updates the page indicator with its position and the team count.
    /// </summary>
    void setTeam()
    {
        int teamcount = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeamCount();

        int teamIndex = TeamIndex;

        teamIndex = (teamIndex + teamcount) % teamcount;

        TeamIndex = teamIndex;

        CPlayerInfo.CTeamFormation.Team team = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeam(teamIndex);
        Team.SetTeam(team);
        TeamIndexIndicator.Set(teamIndex, teamcount);
    }

    /// <summary>
    /// Showing plays the animation backward or snaps to location 0; hiding plays it forward or
    /// snaps to location 1. The GameObject is activated on show but not deactivated on hide.
    /// </summary>
    public override void Show(bool show,bool anim)
    {
        if (show == true)
        {
            gameObject.SetActive(true);
        }

        if (show==true)
        {
            if (anim == true)
            {
                UIAnimationController.Play(-1f);
            }
            else
            {
                UIAnimationController.SetLocation(0);
            }
        }
        else
        {
            if (anim == true)
            {
                UIAnimationController.Play(1f);
            }
            else
            {
                UIAnimationController.SetLocation(1);
            }
        }

    }

    /// <summary>
    /// Stage details are filled before the team, and the page is shown last with the Animated flag
    /// from the parameters.
    /// </summary>
    public override void Go(string parent, string url, CSON cson)
    {
        base.Go(parent, url, cson);
        URLParam Param = CSON.FromCSON<URLParam>(cson);
        var brkd = CUI_URL.UrlBrokenDown(url);
        string name = brkd[0];

        setLevelId(Param.LevelId);
        setTeam();
        Show(true, Param.Animated);

    }

}
