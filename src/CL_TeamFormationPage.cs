/*
 * Runs the team formation screen, where the player renames, clears, browses and edits the saved
 * teams. SetUp loads the player's inventories and formation, adds starter units and a default team
 * when missing, builds one team item per saved team, and saves everything back. Go is the entry
 * point for navigation: it reads the URL and parameters and either opens the unit or weapon editor
 * for one slot or shows the formation view. Button handlers and editor callbacks change the team
 * held by the player's formation and start a save coroutine, then refresh the matching team item
 * and the team board.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class CL_TeamFormationPage : CLobbyPageBase
{
    /// <summary>
    /// Backing field for animController; it stays null until the property is first read.
    /// </summary>
    private CUI_AnimatorController _anim;
    /// <summary>
    /// Built on first access from the serialized animator on layer 0, with "Speed" and "Play"
    /// passed as names, so the animator must be assigned before Show runs.
    /// </summary>
    private CUI_AnimatorController animController
    {
        get
        {
            if (_anim == null)
            {
                _anim = new CUI_AnimatorController(animator, 0, "Speed", "Play");
            }
            return _anim;
        }
    }

    [SerializeField]
    private Animator animator;

    #region _TeamName_

    public InputField TeamNameInput;
    public CUI_Button TeamNameBtn;
    public CUI_Button editWeaponBtn;

    #endregion

    CSaveManager.SaveLoadOperation<CSaveManager.TeamFormation_SaveFile> TeamFormationSLO;

    #region _TeamFormation_

    public List<CL_TeamFormation_TeamItem> Teams;
    public CUI_PageIndicator TeamPageIndicator;

    public CUI_Button LeftTeamArrow;
    public CUI_Button RightTeamArrow;

    public GameObject TeamControl;

    public CL_TeamFormation_ControlBoard BtnPanel;

    public CWeaponSelectPage WeaponSelect;

    public CUI_Button ClearTeamBtn;

    [Title("UnitSelect")]
    [SerializeField]
    Transform UnitSelectTrs;

    [SerializeField]
    CL_TeamFormation_TeamBoard TeamBoard;

    #endregion

    /// <summary>
    /// Wires the UI handlers once; every handler acts on the currently selected team through
    /// TeamIndex.
    /// </summary>
    void Start()
    {
        TeamNameBtn.OnPressed += (CUI_Button btn) =>
        {
            TeamNameInput.ActivateInputField();
        };

        // When editing ends, the new name goes into the selected team, the field is refilled from
        // the team's stored name, and the formation is saved through the lobby manager's coroutine
        // runner.
        TeamNameInput.onEndEdit.AddListener((teamname) =>
        {
            CPlayerInfo.CTeamFormation.Team team = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeam(TeamIndex);
            team.TeamName = teamname;
            TeamNameInput.text = team.TeamName;
            CGlobalManager.Instance.PlayerInfo.TeamFormation.SetTeam(team);
            CSingleton<CLobbyManager>.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.TeamFormation.Save());
        });

        // Toggles the unit/weapon view by reading the first team item's page, because SetPage sets
        // the same page on every item. The keys written here match the fields of URLParam that Go
        // parses.
        editWeaponBtn.OnPressed += (CUI_Button btn) =>
        {
            CSON urlparam = new CSON();
            urlparam["Animated"].Boolean = true;
            urlparam["TeamIndex"].Int = 0;
            if ( Teams[0].Page == CL_TeamFormation_UnitItem.Page.WEAPON) urlparam["PageType"].String = "UNIT";
            else if ( Teams[0].Page == CL_TeamFormation_UnitItem.Page.UNIT) urlparam["PageType"].String = "WEAPON";
            GoToSubPage(string.Empty, urlparam);
        };

        // Empties all four slots of the selected team, removing both the unit and its weapon list,
        // and removes the team name. The formation and the unit inventory are saved even when no
        // team was found.
        ClearTeamBtn.OnPressed += (CUI_Button btn) =>
        {
            CPlayerInfo.CTeamFormation teamFormation = CGlobalManager.Instance.PlayerInfo.TeamFormation;
            CPlayerInfo.CUnitInventory unitInv = CGlobalManager.Instance.PlayerInfo.UnitInventory;
            CPlayerInfo.CTeamFormation.Team team = teamFormation.GetTeam(TeamIndex);
            if (team != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    team.Units[i].UnitInvId = string.Empty;
                    team.Units[i].WeaponInvIds.Clear();
                }
                team.TeamName = null;
                teamFormation.SetTeam(team);
                Teams[TeamIndex].SetTeam(this, team);
                TeamNameInput.text = team.TeamName;
            }
            CSingleton<CLobbyManager>.Instance.StartCoroutine(teamFormation.Save());
            CSingleton<CLobbyManager>.Instance.StartCoroutine(unitInv.Save());
        };

        // Both arrows go through SetTeamIndex, which wraps the index and hides the arrow at either
        // end.
        LeftTeamArrow.OnPressed += (CUI_Button btn) =>
        {
            SetTeamIndex(TeamIndex - 1, true, true);
        };

        RightTeamArrow.OnPressed += (CUI_Button btn) =>
        {
            SetTeamIndex(TeamIndex + 1, true, true);
        };
    }

    /// <summary>
    /// Index of the team currently shown; only SetTeamIndex writes it.
    /// </summary>
    private int _teamIndex = 0;

    public const string EDIT_WEAPON_URL = "EditWeapon";
    public const string EDIT_UNIT_URL = "EditUnit";
    public const string URL = "TeamFormation";

    /// <summary>
    /// Parameters that Go reads back from the CSON passed with a URL.
    /// </summary>
    public class URLParam
    {
        public bool Animated = false;
        public int TeamIndex = 0;
        public string PageType = string.Empty;
        public int UnitIndex = 0;
    }

    public void SetPage(CL_TeamFormation_UnitItem.Page pagetype, bool anim)
    {
        for (int i = 0; i < Teams.Count; i++)
        {
            Teams[i].SetPage(pagetype, anim);
        }
    }

    /// <summary>
    /// Loads the inventory, formation, unit inventory and weapon inventory one after another,
    /// waiting for each coroutine before starting the next.
    /// </summary>
    public override IEnumerator SetUp()
    {
        CPlayerInfo.CInventroy playerInv = CGlobalManager.Instance.PlayerInfo.Inventroy;
        CPlayerInfo.CUnitInventory playerUnitInv = CGlobalManager.Instance.PlayerInfo.UnitInventory;
        CPlayerInfo.CTeamFormation playerTeamFormation = CGlobalManager.Instance.PlayerInfo.TeamFormation;
        CPlayerInfo.CWeaponInventory playerWeaponInv = CGlobalManager.Instance.PlayerInfo.WeaponInventory;

        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(playerInv.Load());
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(playerTeamFormation.Load());
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(playerUnitInv.Load());
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(playerWeaponInv.Load());


        #region _Add_DefaultChar_
        // Each of these starter units is added at the total experience for level 5, but only if
        // the player doesn't already own a unit with that id.
        string[] unitids = new string[]
        {
            "_Unit_c0001", "_Unit_c0002", "_Unit_c0003", "_Unit_c0004"
        };
        for (int i = 0; i < unitids.Length; i++)
        {
            CPlayerInfo.CUnitInventory.Unit u = playerUnitInv.GetUnitByUnitId(unitids[i]);
            if (u == null)
            {
                CPlayerInfo.CUnitInventory.Unit unit = playerUnitInv.AddUnit(unitids[i]);
                unit.TotalExp = CPlayerInfo.GetTotalExplFromLevel(5);
                playerUnitInv.SetUnit(unit);
            }
        }
        #endregion

        #region _Add_DefaultTeam_ 

        // Only when no formation save exists, every team gets _Unit_c0001 in slot 0 and
        // _Unit_c0004 in slot 1. Both lookups depend on the starter loop above having added those
        // units.
        if (!playerTeamFormation.SaveExist())
        {
            for (int i = 0; i < playerTeamFormation.GetTeamCount(); i++)
            {
                CPlayerInfo.CTeamFormation.Team team = playerTeamFormation.GetTeam(i);
                team.Units[0].UnitInvId = playerUnitInv.GetUnitByUnitId("_Unit_c0001").InvId;
                team.Units[1].UnitInvId = playerUnitInv.GetUnitByUnitId("_Unit_c0004").InvId;
                team.Units[2].UnitInvId = string.Empty;
                team.Units[3].UnitInvId = string.Empty;
                playerTeamFormation.SetTeam(team);
            }
        }
        #endregion

        // Builds the team items before saving, so the screen shows the defaults that were just
        // added.
        ReSetTeam();

        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(playerInv.Save());
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(playerTeamFormation.Save());
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(playerUnitInv.Save());
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(playerWeaponInv.Save());

    }

    /// <summary>
    /// Makes sure there is one team item per saved team, cloning the first item under the same
    /// parent when there are more teams than items, so Teams must hold at least one item.
    /// </summary>
    public void ReSetTeam()
    {
        for (int i = 0; i < CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeamCount(); i++)
        {
            CPlayerInfo.CTeamFormation.Team team = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeam(i);

            if (i >= Teams.Count)
            {
                CL_TeamFormation_TeamItem teamitem = GameObject.Instantiate(Teams[0].gameObject).GetComponent<CL_TeamFormation_TeamItem>();
                teamitem.transform.SetParent(Teams[0].transform.parent);
                teamitem.transform.Reset();

                Teams.Add(teamitem);
            }
            Teams[i].SetTeam(this, team);

            // Items are spaced 3000 units apart on x. SetTeamIndex then moves their shared parent
            // to -3000 × index, which puts the selected item at the origin; for example team 2
            // sits at 6000 and the parent at -6000.
            Teams[i].transform.localPosition = new Vector3(3000f * i, 0, 0);
        }
    }

    public int TeamIndex
    {
        get { return _teamIndex; }
    }

    /// <summary>
    /// Adding the count twice before the modulo keeps negative input in range. With 3 teams, -1
    /// gives (−1+6)%3 = 2 and 3 gives 9%3 = 0.
    /// </summary>
    public void SetTeamIndex(int teamIndex, bool show, bool anim)
    {
        List<CPlayerInfo.CTeamFormation.Team> teams = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetAllTeam();
        _teamIndex = (teamIndex + teams.Count + teams.Count) % teams.Count;

        LeftTeamArrow.gameObject.SetActive(true);
        RightTeamArrow.gameObject.SetActive(true);

        // The left arrow is hidden on the first team and the right arrow on the last, so the
        // arrows never step past either end.
        if (_teamIndex == 0)
        {
            LeftTeamArrow.gameObject.SetActive(false);
        }

        if (_teamIndex == teams.Count - 1)
        {
            RightTeamArrow.gameObject.SetActive(false);
        }
        TeamPageIndicator.Set(_teamIndex, teams.Count);

        for (int i = 0; i < Teams.Count; i++)
        {
            if (i == TeamIndex)
            {
                Teams[i].Show(show, anim);
            }
            else
            {
                Teams[i].Show(show, anim);
            }
        }

        TeamBoard.Set(teams[TeamIndex]);
        TeamNameInput.text = teams[TeamIndex].TeamName;

        // Any running slide on the parent is stopped first, so a new move or jump doesn't compete
        // with the earlier tween.
        iTween.Stop(Teams[0].transform.parent.gameObject);
        if (show)
        {
            if (anim)
            {
                // Slides the parent over 0.3 seconds in local space; the non-animated branch sets
                // the same position at once.
                iTween.MoveTo(
                    Teams[0].transform.parent.gameObject,
                    iTween.Hash(
                        "position", new Vector3(-3000f * TeamIndex, 0, 0),
                        "time", 0.3f,
                        "isLocal", true
                        )
                    );
            }
            else
            {
                Teams[0].transform.parent.localPosition = new Vector3(-3000f * TeamIndex, 0, 0);
            }
        }
    }

    /// <summary>
    /// SetTeamIndex runs first, so the arrows, indicator, team board and name field match the
    /// current team before the page appears.
    /// </summary>
    public override void Show(bool show, bool anim)
    {
        SetTeamIndex(TeamIndex, show, anim);

        if (show)
        {
            #region _Show_

            gameObject.SetActive(show);
            BtnPanel.gameObject.SetActive(true);
            // The button panel is hidden without animation and then shown with animation, so the
            // animated show begins from the hidden state.
            BtnPanel.Show(false, false);
            BtnPanel.Show(true, true);
            TeamControl.SetActive(true);

            if (anim)
            {
                // Showing plays the controller with -1 or jumps to location 0; hiding below uses
                // the mirrored 1 values.
                animController.Play(-1);
            }
            else
            {
                animController.SetLocation(0);
            }
            #endregion
        }
        else
        {
            #region _Hide_

            // Hiding also closes the unit and weapon selectors, so no editor stays open over the
            // hidden page.
            CSingleton<CUnitSelectPage>.Instance.Show(false, anim);
            WeaponSelect.Show(false, anim);

            BtnPanel.Show(false, true);
            TeamControl.SetActive(false);

            if (anim)
            {
                animController.Play(1);
            }
            else
            {
                animController.SetLocation(1);
            }
            #endregion
        }
    }

    //--유닛 수정	
    public void EditUnit(CPlayerInfo.CTeamFormation.TeamUnit teamunit)
    {
        // Doesn't edit directly. It navigates to EDIT_UNIT_URL with the team and slot, and Go then
        // calls EditUnitInner.
        CSON urlparam = new CSON();
        urlparam["Animated"].Boolean = true;
        urlparam["TeamIndex"].Int = teamunit.Team.Index;
        urlparam["UnitIndex"].Int = teamunit.IndexInTeam;
        GoToSubPage(EDIT_UNIT_URL, urlparam);
    }

    void EditUnitInner(int teamIndex, int unitIndex)
    {
        // Hides the controls and opens the unit selector. The callback writes the choice into this
        // slot, saves, and navigates back.
        CPlayerInfo.CTeamFormation.TeamUnit teamunit = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeam(teamIndex).Units[unitIndex];

        BtnPanel.Show(false, true);
        TeamControl.SetActive(false);

        CSingleton<CUnitSelectPage>.Instance.SetUp(true, (page, selected) =>
        {
            BtnPanel.Show(true, true);

            if (selected != null)
            {
                CPlayerInfo.CUnitInventory.Unit selectunit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByUnitId(selected.m_id);

                // If the chosen unit is already in another slot of the same team, the two slots
                // swap both unit and weapons. Otherwise only the unit id is replaced, and the slot
                // keeps its weapon list.
                bool found = false;
                for (int i = 0; i < teamunit.Team.Units.Count; i++)
                {
                    if (i != teamunit.IndexInTeam && teamunit.Team.Units[i].UnitInvId == selectunit.InvId)
                    {
                        // Swap

                        string tempid = teamunit.Team.Units[i].UnitInvId;
                        teamunit.Team.Units[i].UnitInvId = teamunit.UnitInvId;
                        teamunit.UnitInvId = tempid;

                        List<string> tempweapons = teamunit.Team.Units[i].WeaponInvIds;
                        teamunit.Team.Units[i].WeaponInvIds = teamunit.WeaponInvIds;
                        teamunit.WeaponInvIds = tempweapons;

                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    teamunit.UnitInvId = selectunit.InvId;
                }
            }
            else
            {
                // A null selection empties the slot and its weapons.
                teamunit.UnitInvId = string.Empty;
                teamunit.WeaponInvIds.Clear();
            }
            // After Validate, the team is stored, its item is redrawn and the save starts, before
            // the selector closes and the URL goes back one step.
            teamunit.Team.Validate();
            CGlobalManager.Instance.PlayerInfo.TeamFormation.SetTeam(teamunit.Team);
            Teams[teamunit.Team.Index].SetTeam(this, teamunit.Team);
            CGlobalManager.Instance.PlayerInfo.StartCoroutine(CGlobalManager.Instance.PlayerInfo.TeamFormation.Save());
            page.Show(false, true);

            TeamBoard.Set(teamunit.Team);

            CSingleton<CLobbyManager>.Instance.UrlBack();
        });

        CSingleton<CUnitSelectPage>.Instance.transform.position = UnitSelectTrs.position;
        CSingleton<CUnitSelectPage>.Instance.Show(true, true);
    }

    //--무기 수정

    public void EditWeaponUnit(CPlayerInfo.CTeamFormation.TeamUnit teamunit)
    {
        // Like EditUnit, this only navigates. Go routes EDIT_WEAPON_URL to EditWeaponInner.
        CSON urlparam = new CSON();
        urlparam["Animated"].Boolean = true;
        urlparam["TeamIndex"].Int = teamunit.Team.Index;
        urlparam["UnitIndex"].Int = teamunit.IndexInTeam;
        GoToSubPage(EDIT_WEAPON_URL, urlparam);
    }

    void EditWeaponInner(int teamIndex, int unitIndex)
    {
        CPlayerInfo.CTeamFormation.TeamUnit teamunit = CGlobalManager.Instance.PlayerInfo.TeamFormation.GetTeam(teamIndex).Units[unitIndex];
        CPlayerInfo.CUnitInventory.Unit unit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId(teamunit.UnitInvId);

        // An empty slot has no inventory unit, so nothing opens.
        if (unit == null) return;
        CL_TeamFormation_UnitItem unitItem = Teams[teamIndex].Units[unitIndex];

        unitItem.SetDeckEditMode(false);

        BtnPanel.Show(false, true);
        TeamControl.SetActive(false);

        unitItem.SetWeaponSelectPage(WeaponSelect);
        // The save callback replaces the slot's weapon list and saves. It then closes the
        // selector, goes back one URL, and reshows the team on its weapon page.
        unitItem.SetWeaponSaveCallback((it, tu, weaponinvidlist) =>
        {
            teamunit.WeaponInvIds = weaponinvidlist;
            CGlobalManager.Instance.PlayerInfo.TeamFormation.SetTeam(teamunit.Team);
            StartCoroutine(CGlobalManager.Instance.PlayerInfo.TeamFormation.Save());
            WeaponSelect.Show(false, true);

            BtnPanel.Show(true, true);

            CSingleton<CLobbyManager>.Instance.UrlBack();

            Teams[teamIndex].SetPage(CL_TeamFormation_UnitItem.Page.WEAPON, false);
            Teams[teamIndex].Show(true, true);
        });

        // The weapon selector receives level-specific unit data and the slot before Build is
        // called and before it is shown.
        CB_UnitData unitData = CDatabase.getUnitDataWithLevel(unit.UnitId, unit.GetLevel());

        WeaponSelect.SetUnitData(unitData);
        WeaponSelect.SetTeamUnit(teamunit);
        WeaponSelect.Build();
        WeaponSelect.Show(true, true);
    }

    public override void Go(string parent, string url, CSON cson)
    {
        base.Go(parent, url, cson);

        URLParam param = CSON.FromCSON<URLParam>(cson);
        string[] splitedurl = CUI_URL.UrlBrokenDown(url);
        // Only the first URL segment selects the action; the edit cases use the team and slot from
        // the parameters.
        switch (splitedurl[0])
        {
            case EDIT_WEAPON_URL:
                EditWeaponInner(param.TeamIndex, param.UnitIndex);
                break;
            case EDIT_UNIT_URL:
                EditUnitInner(param.TeamIndex, param.UnitIndex);
                break;
            default:
                ReSetTeam();
                Show(true, param.Animated);
                // An empty or "UNIT" PageType opens the unit page, and any other value opens the
                // weapon page.
                if (string.IsNullOrEmpty(param.PageType) || param.PageType == "UNIT")
                {
                    SetPage(CL_TeamFormation_UnitItem.Page.UNIT, param.Animated);
                }
                else
                {
                    SetPage(CL_TeamFormation_UnitItem.Page.WEAPON, param.Animated);
                }
                break;
        }
    }
}
