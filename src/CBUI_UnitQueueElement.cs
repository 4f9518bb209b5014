/*
 * One slot in the unit queue display. SetUnitInfo stores the unit id and sends team color, gauge
 * value, size, thumbnail and a Channel-buff marker to the icon. The button handlers look the unit
 * up by that stored id in the world data and act only when GetUnitObject returns a unit.
 */
using System.Linq;
using UnityEngine;

public class CBUI_UnitQueueElement : MonoBehaviour
{
    [SerializeField] private CBUI_UnitQueueElement_Icon _qicon;
    [SerializeField] private SpriteRenderer _icon;
    [SerializeField] public CUI_Button btn;

    private int unitid = -1;
    // Use this for initialization
    void Start()
    {
        // On press, the camera centers on the unit, the unit is highlighted, other extra HUDs are
        // hidden and this unit's info button is shown; release clears the highlight.
        btn.OnDown += (btn) =>
        {
            CB_UnitObject unitObj = CB_Manager.Instance.WorldData.GetUnitObject(unitid);
            if (unitObj != null)
            {
                CB_Camera.Instance.FocusCenterPoint(unitObj.m_position.ToVector3());
                unitObj.unitView.Select(CB_UnitView.ESelectionMode.Highlight);
                CBUI_Manager.Instance.HideAllExtraUnitHud();
                unitObj.unitView.hud.ShowShowUnitInfoBtn(true);
            }
        };

        btn.OnUp += (btn) =>
        {
            CB_UnitObject unitObj = CB_Manager.Instance.WorldData.GetUnitObject(unitid);
            if (unitObj != null)
            {
                unitObj.unitView.Select(CB_UnitView.ESelectionMode.None);
            }
        };
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetUnitInfo(bool current, CB_UnitObject unitObj, int sp)
    {
        unitid = unitObj.m_id;
        _qicon.SetTeamColor(unitObj.m_team);
        // Converts sp back into a 0–1 value: sp 12 gives 0, sp 0 gives 1, sp 9 gives 0.25.
        _qicon.SetSP((12 - sp) / 12f);
        if (current)
        {
            // Size 1 is the full-scale look for the current unit; 0 is the compact look for all
            // others.
            _qicon.SetSize(1);
        }
        else
        {
            _qicon.SetSize(0);
        }
        _icon.sprite = unitObj.unitData.Thumb;
        // The marker appears when the unit has at least one buff named Channel.
        if (CB_Buff.GetBuffCount(unitObj, "Channel") > 0)
        {
            _qicon.ShowBuffState(true);
        }
        else {
            _qicon.ShowBuffState(false);
        }
    }

    public void SetUsing(CB_UnitObject unitObj, int sp, int spUsing)
    {
        
    }

    public void SetNext(bool show)
    {
        _qicon.ShowNext(show);
    }

    public void SetTargetMode(bool target)
	{
        _qicon.SetTargetMode(target);
	}
}
