/*
 * Singleton page that lists the player's owned units in pages of 12 for picking one. SetUp builds
 * two parallel lists, unit database entries and the matching owned units, optionally led by a null
 * pair for an empty choice, then resets to page 0. Setting Page clamps it, toggles the arrows,
 * slices that page's entries and passes them to SetPage, which fills item slots and creates them
 * on demand by cloning the first item. A pressed item reports to the SetUp callback with this page
 * and the chosen level data, null for an empty slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUnitSelectPage : CSingleton<CUnitSelectPage>
{

    CUI_AnimatorController _anim;
    /// <summary>
    /// Created on first use around the serialized animator with layer 0 and the "Speed" and "Play"
    /// parameters.
    /// </summary>
    CUI_AnimatorController animController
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
    Animator animator;
    public CUI_Button LeftArrow;
    public CUI_Button RightArrow;

    [SerializeField]
    GameObject[] UnitItemPoints;



    Action<CUnitSelectPage, CB_UnitData> _callback;

    public List<CUnitSelectPage_UnitItem> UnitItems = new List<CUnitSelectPage_UnitItem>();

    List<CB_Database_UnitData> unitdataDisplay = new List<CB_Database_UnitData>();
    List<CPlayerInfo.CUnitInventory.Unit> unitInventory = new List<CPlayerInfo.CUnitInventory.Unit>();

    private void Start()
    {
        LeftArrow.OnPressed += btn =>
        {
            Page--;
        };
        RightArrow.OnPressed += btn =>
        {
            Page++;
        };
    }
    int _Page = 0;

    /// <summary>
    /// Plays backward or snaps to 0 to show, forward or snaps to 1 to hide; the GameObject's active
    /// state is left unchanged.
    /// </summary>
    public void Show(bool show, bool anim)
    {
        if (show == true)
        {
            if (anim == true)
            {
                animController.Play(-1f);

            }
            else
            {
                animController.SetLocation(0f);
            }
        }
        else
        {

            if (anim == true)
            {
                animController.Play(1f);
            }
            else
            {
                animController.SetLocation(1f);
            }
        }
    }


    public void SetUp(bool showEmpty, Action<CUnitSelectPage, CB_UnitData> callback)
    {
        _callback = callback;

        // Walking the database keeps owned units in database order; entries whose unit id is not
        // found in the inventory are left out of both lists.
        var ud = CB_Database_Unit.Get().unitData;

        unitdataDisplay = new List<CB_Database_UnitData>();
        unitInventory = new List<CPlayerInfo.CUnitInventory.Unit>();

        if (showEmpty)
        {
            // The null pair at index 0 becomes an empty slot that still reports null to the
            // callback when pressed.
            unitdataDisplay.Add(null);
            unitInventory.Add(null);
        }
        for (int i = 0; i < ud.Count; i++)
        {

            var inv = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByUnitId(ud[i].m_id);
            if (inv != null)
            {
                unitInventory.Add(inv);
                unitdataDisplay.Add(ud[i]);
            }

        }


        Page = 0;
    }

    /// <summary>
    /// For an index past the list, clones UnitItems[0] up to that index; each clone sits beside the
    /// template and copies local position, scale and rotation from the matching UnitItemPoints
    /// entry, so those points set the grid layout.
    /// </summary>
    CUnitSelectPage_UnitItem getUnitItem(int index)
    {
        if (index < UnitItems.Count)
        {
            return UnitItems[index];
        }
        else
        {
            for (int i = UnitItems.Count; i <= index; i++)
            {
                var t = GameObject.Instantiate(UnitItems[0].gameObject).GetComponent<CUnitSelectPage_UnitItem>();

                t.transform.parent = UnitItems[0].transform.parent;
                t.transform.localPosition = UnitItemPoints[i].transform.localPosition;
                t.transform.localScale = UnitItemPoints[i].transform.localScale;
                t.transform.localRotation = UnitItemPoints[i].transform.localRotation;

                UnitItems.Add(t);
            }

            return UnitItems[index];
        }
    }
    void SetPage(List<CB_Database_UnitData> unitdataDisplay, List<CPlayerInfo.CUnitInventory.Unit> invUnits)
    {
        // Owned entries get data built for the unit's current level and show level against max
        // level; a null entry becomes an empty but clickable slot.
        for (int i = 0; i < 12 && i < unitdataDisplay.Count; i++)
        {
            if (invUnits[i] != null)
            {
                CB_UnitData ud = new CB_UnitData();
                int level = invUnits[i].GetLevel();
                unitdataDisplay[i].GetUnitDataByLevel(level, ud);

                getUnitItem(i).Set(false, ud, level, invUnits[i].MaxLevel, (item, selectedUd) =>
                {
                    if (_callback != null)
                    {
                        _callback(this, selectedUd);
                    }
                });
            }
            else
            {
                getUnitItem(i).Set(true, null, 0, 0, (item, selectedUd) =>
                {
                    if (_callback != null)
                    {
                        _callback(this, selectedUd);
                    }
                });
            }
        }
        // Pads the rest of the 12 slots as empty; these are also marked empty, so pressing them
        // reports null to the callback.
        for (int i = unitdataDisplay.Count; i < 12; i++)
        {
            getUnitItem(i).Set(true, null, 0, 0, (item, selectedUd) =>
            {
                if (_callback != null)
                {
                    _callback(this, selectedUd);
                }
            });
        }
    }


    public int Page
    {
        get
        {
            return _Page;
        }
        set
        {
            // Last page index: 25 entries give 24/12 = 2, so pages 0 to 2; 12 entries give 0, and
            // an empty list also gives 0.
            int lastPage = Mathf.Max(0, unitdataDisplay.Count - 1) / 12;

            _Page = Mathf.Clamp(value, 0, lastPage);

            LeftArrow.gameObject.SetActive(_Page != 0);
            // With a single page, both arrows are hidden.
            RightArrow.gameObject.SetActive(_Page != lastPage);

            var unitdataDisplayTemp = new List<CB_Database_UnitData>();
            var invUnitsDisplayTemp = new List<CPlayerInfo.CUnitInventory.Unit>();

            // Page 1 covers entries 12 up to but not including 24, cut short at the list's end.
            int s = 12 * Page;

            int e = 12 * (Page + 1);

            for (int i = s; i < unitdataDisplay.Count && i < e; i++)
            {
                unitdataDisplayTemp.Add(unitdataDisplay[i]);
                invUnitsDisplayTemp.Add(unitInventory[i]);
            }



            SetPage(unitdataDisplayTemp, invUnitsDisplayTemp);
        }
    }
}
