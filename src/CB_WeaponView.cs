/*
 * Abstract base for the card that shows an action's weapon: its art, an SP cost badge, an optional
 * skill name and a damage number. Subclasses supply SetActiveMode and the sprite-based SetWeapon.
 * The GeneralSet overloads fill everything from a CB_ActionData and then switch the view on. The
 * cost badge is created lazily from CostViewPerfab under CostViewTrs the first time a cost is
 * needed. The last damage passed to SetDamageNumber is kept so that a zero value stays hidden.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using IxriTro.Discription.Standard;
using UnityEngine.UI;

public abstract class CB_WeaponView : MonoBehaviour
{
    /// <summary>
    /// Chooses which anchor the damage number is parented to.
    /// </summary>
    public enum EDamageLocation { Normal, Cover }

    [SerializeField] [FoldoutGroup("Ref")] protected Sprite[] baseSp;
    [SerializeField] [FoldoutGroup("Ref")] protected Sprite[] FrameBaseSp;
    [SerializeField] [FoldoutGroup("Ref")] protected Sprite[] SwordFrameSp;
    [SerializeField] [FoldoutGroup("Ref")] protected Sprite[] BookFrameSp;
    [SerializeField] [FoldoutGroup("Ref")] protected Sprite[] BowFrameSp;
    [SerializeField] [FoldoutGroup("Ref")] protected Sprite[] WandFrameSp;
    [SerializeField] [FoldoutGroup("Ref")] private TextMesh WeaponNameText;
    [SerializeField] [FoldoutGroup("Ref")] private Transform CostViewTrs;
    [SerializeField] [FoldoutGroup("Ref")] protected CUI_TextView DamageText;
    [SerializeField] [FoldoutGroup("Ref")] private CUI_TextViewAsset DamageTextRed;
    [SerializeField] [FoldoutGroup("Ref")] private CUI_TextViewAsset DamageTextBlue;
    [SerializeField] [FoldoutGroup("Ref")] private CUI_TextViewAsset DamageTextGreen;
    [SerializeField] [FoldoutGroup("Ref")] private Transform DamageNumberTrs;

    /// <summary>
    /// Prefab cloned into _costview on first use.
    /// </summary>
    [SerializeField] private GameObject CostViewPerfab;
    [SerializeField][HideInInspector]
    protected CB_CostView _costview;
    [SerializeField] [FoldoutGroup("Ref")] private Transform DamageNormalPos;
    [SerializeField] [FoldoutGroup("Ref")] private Transform DamageCoverPos;

    public abstract void SetActiveMode(bool active);
    public abstract void SetWeapon(Sprite weapon, int rarity, bool skill, string weaponType);

    public void SetDamageLocation(EDamageLocation dl)
    {
        if (dl == EDamageLocation.Normal)
        {
            // Reparenting moves DamageNumberTrs under the chosen anchor before Reset is called on
            // its transform.
            DamageNumberTrs.transform.parent = DamageNormalPos;
        }
        else if (dl == EDamageLocation.Cover)
        {
            DamageNumberTrs.transform.parent = DamageCoverPos;
        }
        DamageNumberTrs.transform.Reset();
    }

    public void ShowCost(bool show)
    {
        CostViewTrs.gameObject.SetActive(show);
    }

    public void ShowDamageNumber(bool show)
    {
        // A stored zero damage hides the number even when show is true. Before any SetDamageNumber
        // call, show alone decides.
        if (_damage != null && _damage.damage == 0)
        {
            DamageNumberTrs.gameObject.SetActive(false);
        }
        else
        {
            DamageNumberTrs.gameObject.SetActive(show);
        }
    }
    
    public void SetCost(int cost, CB_CostView.ColorType type)
    {
        // The first call creates the badge and places it at the origin of CostViewTrs with unit
        // scale and no rotation. Later calls reuse it.
        if (_costview == null)
        {
            _costview = Instantiate(CostViewPerfab).GetComponent<CB_CostView>();
            _costview.transform.parent = CostViewTrs;
            _costview.transform.localPosition = Vector3.zero;
            _costview.transform.localScale = Vector3.one;
            _costview.transform.localRotation = Quaternion.identity;
        }
        _costview.SetNumber(cost);
        _costview.SetType(type);
    }

    public void GeneralSet(CB_ActionData ad, CB_UnitObject unit)
    {
        if (_costview == null)
        {
            _costview = Instantiate(CostViewPerfab).GetComponent<CB_CostView>();
            _costview.transform.parent = CostViewTrs;
            _costview.transform.localPosition = Vector3.zero;
            _costview.transform.localScale = Vector3.one;
            _costview.transform.localRotation = Quaternion.identity;
        }


        // The action's Effect object is turned into effect info, and the unit computes the damage
        // from it. SetDamageNumber stores and displays the result.
        CActionEffectInfo effect = IxriTro.Discription.Standard.CActionReader.ReadActionEffectInfo(ad.m_param.GetObject("Effect"));
        var damage = unit.GetDamage(effect);
        SetDamageNumber(damage);
        // Any buff of type Channel makes the cost badge use the Delay colour. The scan stops at
        // the first one.
        var buff = ad.m_param.GetArray("Buff");
        bool channel = false;
        for (int i = 0; i < buff.Count; i++)
        {
            CBuffDescData data = IxriTro.Discription.Standard.CActionReader.ReadBuffDescData(buff[i].Object);
            if (data.type == "Channel")
            {
                channel = true;
                break;
            }
        }

        if (channel) 
        {
            SetCost(ad.m_action.SPCost(), CB_CostView.ColorType.Delay);
        }
        else
        {
            SetCost(ad.m_action.SPCost(), CB_CostView.ColorType.Normal);
        }


        SetWeapon(ad);
        // Cost and damage are filled in before SetActiveMode switches the view on.
        ShowCost(true);
        ShowDamageNumber(true);
        SetActiveMode(true);
    }
    /// <summary>
    /// Unit-less variant: the channel flag comes from the action's baked data instead of a buff
    /// scan, and the damage number stays hidden.
    /// </summary>
    public void GeneralSet(CB_ActionData ad)
    {
        if (_costview == null)
        {
            _costview = Instantiate(CostViewPerfab).GetComponent<CB_CostView>();
            _costview.transform.parent = CostViewTrs;
            _costview.transform.localPosition = Vector3.zero;
            _costview.transform.localScale = Vector3.one;
            _costview.transform.localRotation = Quaternion.identity;
        }

        CActionEffectInfo effect = IxriTro.Discription.Standard.CActionReader.ReadActionEffectInfo(ad.m_param.GetObject("Effect"));


        bool channel = ad.m_bakedData.m_channel;
        if (channel)
        {
            SetCost(ad.m_action.SPCost(), CB_CostView.ColorType.Delay);
        }
        else
        {
            SetCost(ad.m_action.SPCost(), CB_CostView.ColorType.Normal);
        }


        SetWeapon(ad);
        ShowCost(true);
        ShowDamageNumber(false);
        SetActiveMode(true);
    }
    public void SetWeapon(CB_ActionData ad)
    {
        // The first entry of m_unitClass is passed as the weapon type, so the action needs at
        // least one class.
        SetWeapon(ad.m_desc.m_icon, ad.m_desc.m_rarity, ad.m_category == CB_ActionData.EActionCategory.SKILL, ad.m_desc.m_unitClass[0]);
        //為了保險，只有skill action 沒有icon時才不會消滅
        if (ad.m_desc.m_icon == null && ad.m_category == CB_ActionData.EActionCategory.SKILL)
        {
            // WeaponNameText is optional, and every use is null-checked.
            if (WeaponNameText) WeaponNameText.gameObject.SetActive(true);
            if (WeaponNameText) WeaponNameText.text = ad.m_desc.m_name;
        }
        else
        {
            if (WeaponNameText) WeaponNameText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Last damage passed to SetDamageNumber, read by ShowDamageNumber.
    /// </summary>
    CB_Damage _damage;

    public void SetDamageNumber(CB_Damage damage)
    {
        _damage = damage;
        if (damage.damage != 0)
        {
            // The text asset is picked by type: physical is red, magical blue and heal green. Any
            // other type keeps whichever asset was set before.
            if (damage.damageType == EB_DamageType.PHYISCAL_DAMAGE)
            {
                DamageText.TextAsset = DamageTextRed;
            }
            else if (damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
            {
                DamageText.TextAsset = DamageTextBlue;
            }
            else if (damage.damageType == EB_DamageType.HEAL)
            {
                DamageText.TextAsset = DamageTextGreen;
            }
            DamageText.m_text = damage.damage.ToString();
            ShowDamageNumber(true);
        }
        else
        {
            ShowDamageNumber(false);
        }
    }
}
