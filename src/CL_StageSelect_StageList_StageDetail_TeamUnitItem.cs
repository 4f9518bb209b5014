/*
 * One team member slot showing a unit thumbnail and its level. The thumbnail is instantiated from
 * a prefab on first access, parented under UnitThumbViewTrs and reset locally; even empty slots
 * create it because the hide path touches it. SetUnit resolves the team unit's inventory id to an
 * owned unit and builds level-specific data for its current level; a null team unit, an empty id
 * or an id not in the inventory hides both thumbnail and level text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CL_StageSelect_StageList_StageDetail_TeamUnitItem : MonoBehaviour 
{
	public Text levelText;

	public GameObject UnitThumbViewPerfab;
    public Transform UnitThumbViewTrs;

    CUnitThumbView _UnitThumbView;

    public CUnitThumbView UnitThumbView
    {
        get
        {
            if (_UnitThumbView == null)
            {
                var obj = UnityEngine.Object.Instantiate<GameObject>(UnitThumbViewPerfab);
                _UnitThumbView = obj.GetComponent<CUnitThumbView>();
                _UnitThumbView.transform.SetParent(UnitThumbViewTrs, false);
                _UnitThumbView.transform.Reset();
            }
            return _UnitThumbView;
        }
    }

	void Start () 
    {
		
	}


    public void SetUnit(CPlayerInfo.CTeamFormation.TeamUnit teamunit)
    {
        if (teamunit != null && string.IsNullOrEmpty(teamunit.UnitInvId) == false)
        {
            UnitThumbView.SetType(CUnitThumbView.ThumbType.Normal);
            CPlayerInfo.CUnitInventory.Unit unit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId(teamunit.UnitInvId);

            if (unit != null)
            {
                CB_UnitData ud = CDatabase.getUnitDataWithLevel(unit.UnitId, unit.GetLevel());
                UnitThumbView.Set(ud);
                UnitThumbView.gameObject.SetActive(true);

                levelText.gameObject.SetActive(true);
                levelText.text = unit.GetLevel().ToString();

                // Returning here keeps the hide steps below for empty or unresolved slots only.
                return;
            }
        }

        levelText.gameObject.SetActive(false);
        UnitThumbView.gameObject.SetActive(false);
    }
}
