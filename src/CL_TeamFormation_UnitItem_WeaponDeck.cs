/*
 * Shows one unit's weapons as a two-column grid of item views and reports hover events on them to
 * a weapon-select page. SetWeaponList keeps a copy of the inventory ids and resolves each id to an
 * action id. It grows the item pool by cloning the first item, fills and places one item per
 * resolved weapon, and hides the rest. SetUnitData must come first, because filling the items uses
 * that unit data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CL_TeamFormation_UnitItem_WeaponDeck : MonoBehaviour
{
    
    public Transform WeaponViewTrs;
    
    private CB_UnitData _unitData;
    private CWeaponSelectPage weaponSelectPage;
    /// <summary>
    /// Holds every id passed in, including ids with no inventory weapon. Items exist only for ids
    /// that resolve, so item index i matches id index i only when all ids resolve.
    /// </summary>
    private List<string> _weaponInvIds = new List<string>();
    [SerializeField]
    private List<CL_TeamFormation_UnitItem_WeaponItem> weapons = new List<CL_TeamFormation_UnitItem_WeaponItem>();

    public void Show(bool show, bool anim)
    {
        this.gameObject.SetActive(show);
        WeaponViewTrs.gameObject.SetActive(show);
    }
    
    public void SetUnitData(CB_UnitData unitdata)
    {
        _unitData = unitdata;
    }

    /// <summary>
    /// Returns a copy, so callers cannot change the stored list.
    /// </summary>
    public List<string> GetWeaponList()
    {
        var result = new List<string>(_weaponInvIds);
        return result;
    }

    public void SetWeaponList(List<string> weaponInvIds)
    {
        _weaponInvIds = new List<string>(weaponInvIds);
        List<string> weaponActionIdList = new List<string>();
        for (int i = 0; i < weaponInvIds.Count; i++)
        {
            var weapon = CGlobalManager.Instance.PlayerInfo.WeaponInventory.GetWeaponByInvId(weaponInvIds[i]);
            if (weapon != null)
            {
                weaponActionIdList.Add(weapon.ActionId);
            }
        }

        // Items are cloned from weapons[0], so the serialized list must hold at least one template
        // item. Extra items from a longer earlier deck are hidden below.
        while(weapons.Count < weaponActionIdList.Count)
        {
            var weaponitem = Instantiate(weapons[0].gameObject).GetComponent<CL_TeamFormation_UnitItem_WeaponItem>();
            weaponitem.transform.SetParent(WeaponViewTrs, false);
            weaponitem.transform.localPosition = Vector3.zero;
            weaponitem.transform.localScale = Vector3.one;
            weaponitem.transform.localRotation = Quaternion.identity;
            weapons.Add(weaponitem);
        }

        var unit = new CB_UnitObject(_unitData);
        for(int i = 0; i < weaponActionIdList.Count; i++)
        {
            var actiondata = CDatabase.getActionData(weaponActionIdList[i]);
            weapons[i].gameObject.SetActive(true);
            weapons[i].Set(i, this);
            weapons[i].SetWeapon(unit, actiondata);
            // Even indexes go left and odd go right; integer division picks the row. For example,
            // i=2 goes to (-65,-140) and i=3 goes to (65,-140).
            if (i % 2 == 0)
            {
                weapons[i].transform.localPosition = new Vector3(-65, (i / 2) * -140, 0);
            }
            else
            {
                weapons[i].transform.localPosition = new Vector3(65, (i / 2) * -140, 0);
            }
        }
        for(int i = weaponActionIdList.Count; i < weapons.Count; i++)
        {
            weapons[i].gameObject.SetActive(false);
        }
    }

    public void SetWeaponSelectPage(CWeaponSelectPage page)
    {
        weaponSelectPage = page;
        weaponSelectPage.SetDeckUI(this);
    }

    /// <summary>
    /// The index is the one given to the item through Set and indexes the pooled item list.
    /// </summary>
    public void MouseEnterWeaponItem(int index)
    {
        if (weaponSelectPage != null)
        {
            weaponSelectPage.SetEnteredWeaponDeck(weapons[index]);
        }
    }

    public void MouseExitWeaponItem(int index)
    {
        if (weaponSelectPage != null)
        {
            weaponSelectPage.SetExitedWeaponDeck(weapons[index]);
        }
    }
}
