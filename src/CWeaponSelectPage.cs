/*
 * Lists the weapons a team unit may equip on pages of 18 cards and lets the player drag a card
 * onto a deck slot. SetUnitData, SetTeamUnit and SetDeckUI must be called before Build. Build
 * gathers the inventory ids held by the other team members and calls ReBuild, which filters the
 * action database by rarity, unit class and ownership, drops inventory entries already in use and
 * fills the current page. Cards report press and release, deck slots report enter and exit, and
 * SelectCard assigns the weapon on release when a card and a slot are both selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using IxriTro.Discription.Standard;

public class CWeaponSelectPage : MonoBehaviour
{
    private CUI_AnimatorController _anim;
    /// <summary>
    /// Created on first use from the serialized animator.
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

    [SerializeField]
    private Transform[] WeaponPoints;

    [SerializeField]
    private CUI_Button LeftArrow;

    [SerializeField]
    private CUI_Button RightArrow;

    private int _index = 0;

    public GameObject WeaponDiscriptionPerfab;
    public Transform WeaponDiscriptionTrs;
    public Transform WeaponDiscriptionInnerTrs;
    private CWeaponDiscription weaponDiscription;

    [SerializeField]
    private List<CWeaponSelectPage_WeaponItem> WeaponItem = new List<CWeaponSelectPage_WeaponItem>();

    private CB_UnitData _unitData;
    private CPlayerInfo.CTeamFormation.TeamUnit _teamunit;
    private CL_TeamFormation_UnitItem_WeaponDeck _deck;
    private List<string> allUsingWeaponInvId = new List<string>(); // weapon invIds already used by the other units of the team

    private List<List<string>> weaponinvlist = new List<List<string>>();

    #region Build

    /// <summary>
    /// The arrows only shift the page index; ReBuild clamps it into range.
    /// </summary>
    private void Start()
    {
        LeftArrow.OnPressed += (btn) =>
        {
            setIndex(_index - 1);
        };
        RightArrow.OnPressed += (btn) =>
        {
            setIndex(_index + 1);
        };
    }

    /// <summary>
    /// Showing activates the object and either plays with -1 or jumps to location 0. Hiding plays
    /// with 1 or jumps to location 1 and leaves the object active.
    /// </summary>
    public void Show(bool show, bool anim)
    {
        if (show)
        {
            gameObject.SetActive(true);

            if (anim) animController.Play(-1f);
            else animController.SetLocation(0);
        }
        else
        {
            if (anim) animController.Play(1);
            else animController.SetLocation(1);
        }
    }

    public void SetUnitData(CB_UnitData unitData)
    {
        _unitData = unitData;
    }

    public void SetTeamUnit(CPlayerInfo.CTeamFormation.TeamUnit teamunit)
    {
        _teamunit = teamunit;
    }

    public void SetDeckUI(CL_TeamFormation_UnitItem_WeaponDeck deck)
    {
        _deck = deck;
    }

    /// <summary>
    /// Collects the weapons held by every other team member, then lays out the grid.
    /// </summary>
    public void Build()
    {
        // Cleared first, so ids from an earlier Build aren't kept.
        allUsingWeaponInvId.Clear();
        for (int i = 0; i < _teamunit.Team.Units.Count; i++)
        {
            // The unit's own slots are skipped here; its current weapons are taken from the deck
            // UI in ReBuild instead.
            if (i != _teamunit.IndexInTeam)
            {
                allUsingWeaponInvId.AddRange(_teamunit.Team.Units[i].GetWeaponsAsInvId());
            }
        }

        ReBuild();
    }

    private void setIndex(int index)
    {
        _index = index;
        ReBuild();
    }

    private void ReBuild()
    {
        // Copied so that adding the deck's weapons doesn't grow allUsingWeaponInvId across
        // rebuilds.
        List<string> ignore_ids = new List<string>(allUsingWeaponInvId);
        ignore_ids.AddRange(_deck.GetWeaponList());

        // All cards are hidden first, so cards from another page or from a longer list don't stay
        // visible.
        for (int i = 0; i < WeaponItem.Count; i++)
        {
            WeaponItem[i].gameObject.SetActive(false);
        }

        CB_Database_Action db = CB_Database_Action.Get();
        CB_UnitObject unitObject = new CB_UnitObject(_unitData, null);

        // Three lists kept index-aligned: entry n of each describes the same weapon card.
        List<List<string>> weaponInvIdList      = new List<List<string>>();
        List<CActionReader.WeaponData> weaponDataList = new List<CActionReader.WeaponData>();
        List<CB_ActionData> actionDataList      = new List<CB_ActionData>();

        for (int i = 0; i < db.actionData.Count; i++)
        {
            var ad = db.actionData[i];

            // Filter 1: Rarity = 0 means wrong weapon data
            if (ad.m_desc.m_rarity == 0)
                continue;

            // Filter 2: Unit Limit
            bool intersect = false;
            for (int j = 0; j < ad.m_desc.m_unitClass.Length; j++)
            {
                if (_unitData.ContainClass(ad.m_desc.m_unitClass))
                {
                    intersect = true;
                    break;
                }
            }

            if (!intersect)
                continue;

            // Filter 3: Ownership

            CPlayerInfo.CWeaponInventory.Weapon[] list = CGlobalManager.Instance.PlayerInfo.WeaponInventory.GetWeaponByActionId(ad.m_desc.m_id);
            // Weapons without any inventory entry aren't shown at all.
            if(list.Length == 0)
                continue;

            List<string> allBuyableWeaponInvIds = new List<string>();
            var webponData = CActionReader.ReadWeaponData(ad);
           
            // For limited stock, every owned copy counts, minus the copies in ignore_ids. Example:
            // owning A1, A2 and A3 with A2 in a deck leaves [A1, A3], shown as x2, and A1 is what
            // a drag assigns.
            if(!webponData.UnlimitedStock)
            {
                for (int j = 0; j < list.Length; j++)
                {
                    //unused weapons
                    allBuyableWeaponInvIds.Add(list[j].InvId);
                }

                for (int j = 0; j < list.Length; j++)
                {
                    // disaccount ones that have already in teamslot
                    for (int k = 0; k < ignore_ids.Count; k++)
                    {
                        if (ignore_ids[k] == list[j].InvId)
                        {
                            allBuyableWeaponInvIds.Remove(list[j].InvId);
                        }
                    }
                }

                // Nothing is left to equip, so the weapon is left off the page.
                if (allBuyableWeaponInvIds.Count <= 0)
                    continue;
            }
            else
            {
               //Unlimited Webpons
                  allBuyableWeaponInvIds.Add(list[0].InvId);
            }
            // Here the weapon has at least one id to offer; for unlimited stock that id is the
            // first inventory entry, which isn't checked against ignore_ids.
            weaponInvIdList.Add(allBuyableWeaponInvIds);
            weaponDataList.Add(webponData);
            actionDataList.Add(ad);
        }



        // There are 18 cards per page. With 40 weapons, the last page is (40 - 1) / 18 = 2, so the
        // right arrow is hidden on page 2, which shows entries 36 to 39.
        _index = Mathf.Clamp(_index, 0, weaponInvIdList.Count / 18);

        LeftArrow.gameObject.SetActive(_index != 0);
        RightArrow.gameObject.SetActive(_index != (weaponInvIdList.Count - 1) / 18);

        int offset = 18 * _index;
        // Cards are indexed by the weapon's position in the full list rather than by page slot, so
        // the card list grows by cloning the first card when a later page is reached; i % 18 picks
        // the slot.
        for (int j = 18 * (_index + 1), i = offset; (i < weaponInvIdList.Count && i < j); i++)
        {
            while (i >= WeaponItem.Count)
            {
                WeaponItem.Add(Instantiate(WeaponItem[0].gameObject).GetComponent<CWeaponSelectPage_WeaponItem>());
            }
            // Only the first free inventory id is attached to the card; the count shows how many
            // remain.
            WeaponItem[i].Set(unitObject, actionDataList[i], weaponInvIdList[i][0], i % 18);
            WeaponItem[i].SetCount(weaponInvIdList[i].Count, weaponDataList[i].UnlimitedStock);
            WeaponItem[i].gameObject.SetActive(true);
            WeaponItem[i].WeaponSelectPage = this;
            // Each card takes the parent and local transform of its slot point, so WeaponPoints
            // needs 18 entries.
            WeaponItem[i].transform.parent = WeaponPoints[i % 18].parent;
            WeaponItem[i].transform.localPosition = WeaponPoints[i % 18].localPosition;
            WeaponItem[i].transform.localRotation = WeaponPoints[i % 18].localRotation;
            WeaponItem[i].transform.localScale = WeaponPoints[i % 18].localScale;
        }
    }
    #endregion build

    #region Dragging
    /// <summary>
    /// Lazily creates one description panel and moves it beside the pressed card.
    /// </summary>
    public void ShowWeaponDiscription(CWeaponSelectPage_WeaponItem weaponItem, CB_ActionData ad)
    {
        if (weaponDiscription == null)
        {
            weaponDiscription = Instantiate(WeaponDiscriptionPerfab).GetComponent<CWeaponDiscription>();
            weaponDiscription.transform.parent = WeaponDiscriptionInnerTrs;
            weaponDiscription.transform.localPosition = UnityEngine.Vector3.zero;
            weaponDiscription.transform.localScale = UnityEngine.Vector3.one;
            weaponDiscription.transform.localRotation = Quaternion.identity;
        }

        weaponDiscription.SetWeapon(ad);

        WeaponDiscriptionTrs.gameObject.SetActive(true);
        Vector3 tvec = weaponDiscription.transform.localPosition;
        // Slots 0 to 11 put the panel at x = 330, and slots 12 to 17 put it at x = -330.
        if (weaponItem.Index < 12)
        {
            tvec.x = 330;
        }
        else
        {
            tvec.x = -330;
        }
        weaponDiscription.transform.localPosition = tvec;
    }

    public void HideWeaponDiscription()
    {
        WeaponDiscriptionTrs.gameObject.SetActive(false);
    }

    private CWeaponSelectPage_WeaponItem selectingWeapon;
    public void SetSelectingWeapon(CWeaponSelectPage_WeaponItem weaponItem)
    {
        selectingWeapon = weaponItem;
    }

    /// <summary>
    /// SelectCard runs before the selection is cleared, so a release over a deck slot still sees
    /// both selections set.
    /// </summary>
    public void SetUnselectingWeapon(CWeaponSelectPage_WeaponItem weaponItem)
    {
        SelectCard();
        if (selectingWeapon == weaponItem)
        {
            selectingWeapon = null;
        }
    }

    private CL_TeamFormation_UnitItem_WeaponItem selectingDeckWeaponItem;
    public void SetEnteredWeaponDeck(CL_TeamFormation_UnitItem_WeaponItem weapon)
    {
        selectingDeckWeaponItem = weapon;
    }

    /// <summary>
    /// The same check on leaving a slot: if the button was released this frame, the drop still
    /// lands on the slot being left.
    /// </summary>
    public void SetExitedWeaponDeck(CL_TeamFormation_UnitItem_WeaponItem weapon)
    {
        SelectCard();
        if (selectingDeckWeaponItem == weapon)
        {
            selectingDeckWeaponItem = null;
        }
    }

    /// <summary>
    /// Acts only when both a card and a deck slot are selected and mouse button 0 was released this
    /// frame.
    /// </summary>
    private void SelectCard()
    {
        if (selectingWeapon != null && selectingDeckWeaponItem != null)
        {
            if (Input.GetMouseButtonUp(0))
            {
                CPlayerInfo.CWeaponInventory.Weapon wp = CGlobalManager.Instance.PlayerInfo.WeaponInventory.GetWeaponByInvId(this.selectingWeapon.InvId);
                CB_ActionData wp_data = CDatabase.getActionData(wp.ActionId);
                CActionReader.WeaponData wp_reader = CActionReader.ReadWeaponData(wp_data);

                List<string> deck_weapon_list = _deck.GetWeaponList();
                // Counts deck entries with the same action id as the dragged weapon. Example: with
                // DeckLimit 2 and two copies already in the deck the count is 2, which isn't below
                // the limit, so a message box shows the limit instead.
                int current_deck_weapon_count = 0;
                for (int i = 0; i < deck_weapon_list.Count; i++)
                {
                    if (wp.ActionId == CGlobalManager.Instance.PlayerInfo.WeaponInventory.GetWeaponByInvId(deck_weapon_list[i]).ActionId)
                    {
                        current_deck_weapon_count += 1;
                    }
                }

                if (current_deck_weapon_count < wp_reader.DeckLimit)
                {
                    // The dropped weapon replaces whatever inventory id was in that deck slot;
                    // ReBuild then refreshes counts and availability.
                    deck_weapon_list[selectingDeckWeaponItem.Index] = selectingWeapon.InvId;
                    _deck.SetWeaponList(deck_weapon_list);
                    ReBuild();

                }
                else
                {
                    string str = string.Format(CLocalizationManager.GetString("WeaponSelect", "DesckLimitExceed"), wp_reader.DeckLimit);
                    CGlobalManager.Instance.UIUtility.MessageBoxOk(str);
                }
                // Either way, the card snaps back to its rest position.
                selectingWeapon.UnSelected();
            }
        }
    }
    #endregion Dragging
}
