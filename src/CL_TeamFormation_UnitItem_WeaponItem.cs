/*
 * One weapon slot in the deck. It creates its weapon view under WeaponViewTrs on first use, fills
 * it from action and unit data, and reports mouse enter and exit with its index to the deck it was
 * assigned.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class CL_TeamFormation_UnitItem_WeaponItem : MonoBehaviour
{
    
    public GameObject WeaponViewPerfab;
    public Transform WeaponViewTrs;

    [SerializeField, HideInInspector]
    private CB_WeaponView _WeaponView;
    private CL_TeamFormation_UnitItem_WeaponDeck _deck;
    /// <summary>
    /// Stays -1 until Set is called. Until then _deck is null, so mouse events are ignored.
    /// </summary>
    private int _index = -1;

    /// <summary>
    /// Created on the first SetWeapon call. The local position, scale and rotation are reset after
    /// parenting.
    /// </summary>
    private CB_WeaponView WeaponView
    {
        get
        {
            if (_WeaponView == null)
            {
                _WeaponView = Instantiate(WeaponViewPerfab).GetComponent<CB_WeaponView>();
                _WeaponView.transform.parent = WeaponViewTrs;
                _WeaponView.transform.localPosition = Vector3.zero;
                _WeaponView.transform.localScale = Vector3.one;
                _WeaponView.transform.localRotation = Quaternion.identity;
            }
            return _WeaponView;
        }
    }

    public int Index
    {
        get
        {
            return _index;
        }
    }

    public void Set(int index, CL_TeamFormation_UnitItem_WeaponDeck deck)
    {
        _index = index;
        _deck = deck;
    }

    public void SetWeapon(CB_UnitObject unit, CB_ActionData actionData)
    {
        WeaponView.GeneralSet( actionData, unit);
        // The damage display is set to the Cover location on every fill.
        WeaponView.SetDamageLocation(CB_WeaponView.EDamageLocation.Cover);
    }

    void OnMouseEnter()
    {
        if(_deck != null)
        {
            _deck.MouseEnterWeaponItem(_index);
        }
    }

    void OnMouseExit()
    {
        if(_deck != null)
        {
            _deck.MouseExitWeaponItem(_index);
        }
    }
}
