/*
 * Shows a team's name and unit slots: every slot is first reset with null, then the team's units
 * fill slots from index 0 in order, leaving later slots empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class CL_StageSelect_StageList_StageDetail_TeamItem : MonoBehaviour 
{

    public Text TeamName;

    public CL_StageSelect_StageList_StageDetail_TeamUnitItem[] Units;


	void Start () 
    {
		
	}

    public void SetTeam(CPlayerInfo.CTeamFormation.Team team)
    {
        TeamName.text = team.TeamName;

        for (int i = 0; i < Units.Length; i++)
        {
            Units[i].SetUnit(null);
        }

        for (int i = 0; i < team.Units.Count; i++)
		{
            Units[i].SetUnit(team.Units[i]);
		}
    }
}
