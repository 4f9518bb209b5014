/*
 * Runs one slot of a team-formation screen. The slot has a unit page and a weapon page, and an
 * animator slides between them. SetUnit resolves the slot's team entry to an inventory unit, fills
 * the skill texts, class shields, level, thumbnails and rarity frame parts, and passes the unit
 * data and weapon ids to the weapon deck. A missing unit clears all of this and shows only the
 * wood parts. Thumbnails come from the per-scene cache when present; otherwise a coroutine loads
 * them and first checks that the slot still shows the same unit. The three buttons wired in Start
 * only forward to callbacks registered through the Set...Callback methods, passing this item and
 * the current team entry.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class CL_TeamFormation_UnitItem :MonoBehaviour
{

    /// <summary>
    /// Prefab used for both class shields, each created lazily by its property.
    /// </summary>
    public GameObject ClassShieldPerfab;

    public Animator anim;
    public GameObject[] GoldParts;
    public GameObject[] SilverParts;
    public GameObject[] BronzeParts;
    public GameObject[] WoodParts;



    [TitleAttribute("Unit")]
    public GameObject UnitPage;
    public SpriteRenderer NameSprite;
    public CUI_TextView lvText;
    public SpriteRenderer[] UnitThumb;
    public SpriteRenderer UnitShortThumb;
    public CUI_Button UnitEditButton;
    public Text ActiveSkill;
    public Text PassiveSkill;
    public Transform ClassTrsp1;
    /// <summary>
    /// Created on first access, parented under ClassTrsp1 keeping local values (worldPositionStays
    /// false), then its transform is reset. Both branches of SetUnit read this property, so the
    /// first SetUnit call always creates the shield.
    /// </summary>
    CClassShield ClassShield1
    {
        get
        {
            if (_ClassShield1 == null)
            {
                _ClassShield1 = Instantiate(ClassShieldPerfab).GetComponent<CClassShield>();
                _ClassShield1.transform.SetParent(ClassTrsp1, false);
                _ClassShield1.transform.Reset();
            }
            return _ClassShield1;
        }
    }
    /// <summary>
    /// Serialized so that a shield already assigned on a saved instance is reused instead of a new
    /// one being instantiated.
    /// </summary>
    [SerializeField, HideInInspector]
    CClassShield _ClassShield1;

    [TitleAttribute("Weapon")]
    public GameObject WeaponPage;
    public GameObject WeaponEditContent;
    public GameObject WeaponSaveContent;
    public CL_TeamFormation_UnitItem_WeaponDeck WeaponDeck;
    public Transform WeaponViewTrs;
    public CUI_Button WeaponEditButton;
    public CUI_Button WeaponSaveButton;
    public Transform ClassTrsp2;
    /// <summary>
    /// Same as ClassShield1 but parented with the default SetParent, which keeps the world position
    /// until the Reset call that follows.
    /// </summary>
    CClassShield ClassShield2
    {
        get
        {
            if (_ClassShield2 == null)
            {
                _ClassShield2 = Instantiate(ClassShieldPerfab).GetComponent<CClassShield>();
                _ClassShield2.transform.SetParent(ClassTrsp2);
                _ClassShield2.transform.Reset();
            }
            return _ClassShield2;
        }
    }
    [SerializeField, HideInInspector]
    private CClassShield _ClassShield2;



    CUI_AnimatorController _animator;
    /// <summary>
    /// Wrapper around anim built on first use. SetPage drives it with location 0 for the unit page
    /// and 1 for the weapon page.
    /// </summary>
    CUI_AnimatorController animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = new CUI_AnimatorController(anim, 0, "Speed", "Play");
            }
            return _animator;
        }
    }
    [SerializeField]
    private List<CL_TeamFormation_UnitItem_WeaponItem> weapons = new List<CL_TeamFormation_UnitItem_WeaponItem>();
    /// <summary>
    /// Team entry last passed to SetUnit. The button handlers read it at press time, so a press
    /// always reports the latest entry.
    /// </summary>
    CPlayerInfo.CTeamFormation.TeamUnit _teamunit;
    CPlayerInfo.CUnitInventory.Unit _unit;
    /// <summary>
    /// Unit data currently shown, or null for an empty slot. LoadThumb compares against it by
    /// reference to drop stale loads.
    /// </summary>
    CB_UnitData _unitdata;

    private System.Action<CL_TeamFormation_UnitItem, CPlayerInfo.CTeamFormation.TeamUnit> _unitEditCallback;
    private System.Action<CL_TeamFormation_UnitItem, CPlayerInfo.CTeamFormation.TeamUnit> _weaponEditCallback;
    private System.Action<CL_TeamFormation_UnitItem, CPlayerInfo.CTeamFormation.TeamUnit, List<string>> _weaponSaveCallback;

    /// <summary>
    /// Set only by SetDeckEditMode; true shows the edit content, false shows the save content.
    /// </summary>
    private bool weaponEdit = true;
    private CWeaponSelectPage weaponSelectPage;

    public enum Page
    {
        UNIT,
        WEAPON
    }

    /// <summary>
    /// Handlers are attached once and check for null, so a button press before its callback is
    /// registered does nothing.
    /// </summary>
    void Start()
    {
        UnitEditButton.OnPressed += (btn) =>
        {
            if (_unitEditCallback != null)
            {
                _unitEditCallback.Invoke(this, _teamunit);
            }
        };

        WeaponEditButton.OnPressed += (btn) =>
        {

            if (_weaponEditCallback != null)
            {
                _weaponEditCallback.Invoke(this, _teamunit);
            }
        };

        WeaponSaveButton.OnPressed += (btn) =>
        {
            if(_weaponSaveCallback != null)
            {
                // The deck returns a copy of its id list, so the receiver can change the list
                // without touching the deck.
                _weaponSaveCallback.Invoke(this, _teamunit, WeaponDeck.GetWeaponList());
            }
        };
    }

    public void SetDeckEditMode(bool edit)
    {
        weaponEdit = edit;
        WeaponEditContent.gameObject.SetActive(weaponEdit);
        WeaponSaveContent.gameObject.SetActive(!weaponEdit);
    }

    /// <summary>
    /// With no unit loaded, a request for the weapon page falls back to the unit page. With anim
    /// true the animator plays toward -1 or 1; otherwise it snaps to location 0 or 1.
    /// </summary>
    public void SetPage(Page page, bool anim)
    {
        if (page == Page.UNIT || _unit == null)
        {
            if (anim) { animator.Play(-1); }
            else { animator.SetLocation(0); }
        }
        else if (page == Page.WEAPON)
        {
            if (anim) {  animator.Play(1); }
            else { animator.SetLocation(1); }
        }
    }

    public void SetUnit(CPlayerInfo.CTeamFormation.TeamUnit teamunit)
    {
        _teamunit = teamunit;
        // A null result covers both an empty slot and an id missing from the inventory; both take
        // the clearing branch below.
        _unit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId(teamunit.UnitInvId);
        var unit = _unit;
        if (unit != null)
        {

            // level
            var level = unit.GetLevel();
            // unit data
            var data = CDatabase.getUnitDataWithLevel(unit.UnitId, level);
            _unitdata = data;
            var unitobject = new CB_UnitObject(data);
            // Active skill text is the name of the first skill's action. If that action has no
            // data, the text keeps whatever the previous unit left.
            if(unitobject.m_skill.Count > 0)
            {
                var action = CDatabase.getActionData(unitobject.m_skill[0].Actionid);
                if(action != null)
                {
                    ActiveSkill.text = action.m_desc.m_name;
                }
            }
            else
            {
                ActiveSkill.text = CLocalizationManager.GetString("UnitDetail", "NoActiveSkill");
            }
            // Passive text is the name of the first Buff entry with a non-empty BuffDescId. For
            // example, with entries [no id, "x", "y"] it shows the name for "x". If no entry has
            // an id, or there is no Buff key, the text becomes the no-passive string.
            if (data.m_param.ContainsKey("Buff"))
            {
                var buffarr = data.m_param.GetArray("Buff").Clone();
                bool found = false;
                for (int i = 0; i < buffarr.Count; i++)
                {
                    var desc = IxriTro.Discription.Standard.CActionReader.ReadBuffDescData(buffarr[i].Object);
                    if (!string.IsNullOrEmpty(desc.BuffDescId))
                    {
                        PassiveSkill.text = CLocalizationManager.GetString("BuffDesc", desc.BuffDescId, "Name"); found = true; break;
                    }
                }
                if (!found)
                {
                    PassiveSkill.text = CLocalizationManager.GetString("UnitDetail", "NoPassiveSkill");
                }
            }
            else
            {
                PassiveSkill.text = CLocalizationManager.GetString("UnitDetail", "NoPassiveSkill");
            } 
            // Both shields show the first class, so m_class needs at least one entry. Shield 1
            // gets the database rarity board and shield 2 gets board 0.
            ClassShield1.gameObject.SetActive(true);
            ClassShield1.Set(data.m_class[0]);
            ClassShield1.SetRarityBoard(data.dbData.m_rarity);
            ClassShield2.gameObject.SetActive(true);
            ClassShield2.Set(data.m_class[0]);
            ClassShield2.SetRarityBoard(0);
            lvText.m_text = level.ToString();
            lvText.gameObject.SetActive(true);
            // On a cache hit the sprites are set right away. On a miss they are cleared so the
            // previous unit's art does not linger, and LoadThumb is queued after SubAction is
            // incremented.
            if (CPerSceneCache.Contain(data.m_unitAssetId))
            {
   
                var unitasset = CPerSceneCache.GetObject<CB_UnitAsset>(data.m_unitAssetId);
                for (int i = 0; i < UnitThumb.Length; i++)
                {
                    UnitThumb[i].sprite = unitasset.TallThumb;
                }
                UnitShortThumb.sprite = unitasset.ShortThumb;
                NameSprite.sprite = unitasset.UnitNameSprite.GetSprite();
            }
            else
            {
                for (int i = 0; i < UnitThumb.Length; i++)
                {
                    UnitThumb[i].sprite = null;
                }
                UnitShortThumb.sprite = null;
                NameSprite.sprite = null;
                CB_Coroutine_Utility.SubAction++;
                CB_Coroutine_Utility.Next(LoadThumb(data));
            }
            var UnitAsset = data.UnitAsset;

            // weapon
            {
                // Unit data must reach the deck before the weapon list, because SetWeaponList
                // builds a unit object from it.
                WeaponDeck.SetUnitData(data);
                WeaponDeck.SetWeaponList(teamunit.GetWeaponsAsInvId());
                WeaponDeck.Show(true, true);
            }

            // All four rarity groups are hidden first, and then at most one is enabled: 5 gold, 4
            // silver, 3 bronze. Any other rarity leaves all of them hidden, wood included. Wood
            // parts are turned on only for an empty slot.
            for(int i = 0; i < GoldParts.Length; i++)
            {
                GoldParts[i].gameObject.SetActive(false);
            }
            for(int i = 0; i < SilverParts.Length; i++)
            {
                SilverParts[i].gameObject.SetActive(false);
            }
            for(int i = 0; i < BronzeParts.Length; i++)
            {
                BronzeParts[i].gameObject.SetActive(false);
            }
            for(int i = 0; i < WoodParts.Length; i++)
            {
                WoodParts[i].gameObject.SetActive(false);
            }

            if (data.m_rarity == 5)
            {
                for(int i = 0; i < GoldParts.Length; i++)
                {
                    GoldParts[i].gameObject.SetActive(true);
                }
            }
            else if(data.m_rarity == 4)
            {
                for (int i = 0; i < SilverParts.Length; i++)
                {
                    SilverParts[i].gameObject.SetActive(true);
                }
            }
            else if(data.m_rarity == 3)
            {
                for (int i = 0; i < BronzeParts.Length; i++)
                {
                    BronzeParts[i].gameObject.SetActive(true);
                }
            }

            WeaponEditButton.gameObject.SetActive(true);
        }
        else
        {
            // Empty slot: clears level, texts, sprites and shields, hides the deck, and disables
            // weapon editing.
            _unitdata = null;
            lvText.gameObject.SetActive(false);
            lvText.m_text = "0";
            ActiveSkill.text = String.Empty;
            PassiveSkill.text = string.Empty;
            WeaponDeck.Show(false, true);
            for (int i = 0; i < UnitThumb.Length; i++)
            {
                UnitThumb[i].sprite = null;
            }
            UnitShortThumb.sprite = null;
            NameSprite.sprite = null;
            ClassShield1.gameObject.SetActive(false);
            ClassShield2.gameObject.SetActive(false);
            for (int i = 0; i < GoldParts.Length; i++)
            {
                GoldParts[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < SilverParts.Length; i++)
            {
                SilverParts[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < BronzeParts.Length; i++)
            {
                BronzeParts[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < WoodParts.Length; i++)
            {
                WoodParts[i].gameObject.SetActive(true);
            }
            WeaponEditButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs some time after SetUnit. If SetUnit has since switched to other data, the reference
    /// check exits without touching the sprites.
    /// </summary>
    IEnumerator LoadThumb(CB_UnitData unitdata)
    {
        if(_unitdata != unitdata) { yield break; }
        if (CPerSceneCache.Contain(unitdata.m_unitAssetId))
        {
            var unitasset = CPerSceneCache.GetObject<CB_UnitAsset>(unitdata.m_unitAssetId);
            for (int i = 0; i < UnitThumb.Length; i++)
            {
                UnitThumb[i].sprite = unitasset.TallThumb;
            }
            UnitShortThumb.sprite = unitasset.ShortThumb;
            NameSprite.sprite = unitasset.UnitNameSprite.GetSprite();
        }
        else
        {
  
            var load = new CAssetLoader.ObjectLoader<CB_UnitAsset>();
            yield return CB_Coroutine.StartNewCoroutine(load.GetAsset(unitdata.m_unitAssetId));
            // Checked again after the asynchronous load, because the slot may have been reassigned
            // while waiting.
            if(_unitdata != unitdata) { yield break; }
            var unitasset = load.obj;
            for(int i = 0; i < UnitThumb.Length; i++)
            {
                UnitThumb[i].sprite = unitasset.TallThumb;
            }
            UnitShortThumb.sprite = unitasset.ShortThumb;
            NameSprite.sprite = unitasset.UnitNameSprite.GetSprite();
            // Caching the loaded asset lets the next SetUnit with the same asset id set its
            // sprites synchronously.
            CPerSceneCache.SetObject(unitdata.m_unitAssetId, load.obj);
        }
    }

    /// <summary>
    /// Each Set...Callback method replaces the previous callback, so each button has at most one
    /// receiver.
    /// </summary>
    public void SetUnitEditCallback(Action<CL_TeamFormation_UnitItem, CPlayerInfo.CTeamFormation.TeamUnit> callback)
    {
        _unitEditCallback = callback;
    }

    public void SetWeaponEditCallback(Action<CL_TeamFormation_UnitItem, CPlayerInfo.CTeamFormation.TeamUnit> callback)
    {
        _weaponEditCallback = callback;
    }

    public void SetWeaponSaveCallback(Action<CL_TeamFormation_UnitItem, CPlayerInfo.CTeamFormation.TeamUnit, List<string>> callback)
    {
        _weaponSaveCallback = callback;
    }

    /// <summary>
    /// Also passes the page to the deck, which registers itself with the page and reports weapon
    /// hover events to it.
    /// </summary>
    public void SetWeaponSelectPage(CWeaponSelectPage page)
    {
        weaponSelectPage = page;
        WeaponDeck.SetWeaponSelectPage(page);
    }
}
