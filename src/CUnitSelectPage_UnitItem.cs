/*
 * Draws one unit slot on the unit selection page and reports presses with the unit data it holds.
 * Set has three outcomes: real data shows the thumbnail, name, title and level text and keeps the
 * callback; null data marked empty clears the name and hides the details but keeps the callback,
 * so a press reports null; null data not marked empty hides the texts and drops the callback, so a
 * press does nothing. The thumbnail is created from a prefab on first access under
 * UnitThumbViewTrs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class CUnitSelectPage_UnitItem : MonoBehaviour
{

    public Text nameText;
    public Text titleText;
    public Text lvText;


    public GameObject UnitThumbViewPrefab;
    public Transform UnitThumbViewTrs;


    public CUI_Button Button;

    public GameObject Empty;


    /// <summary>
    /// Serialized but hidden in the inspector, so an instance stored with the object is kept and
    /// the getter instantiates only when none is stored.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    CUnitThumbView _unitThumbView;

    public CUnitThumbView UnitThumbView
    {
        get
        {
            if (_unitThumbView == null)
            {
                _unitThumbView = GameObject.Instantiate(UnitThumbViewPrefab).GetComponent<CUnitThumbView>();
                _unitThumbView.transform.parent = UnitThumbViewTrs;


                _unitThumbView.transform.localPosition = Vector3.zero;
                _unitThumbView.transform.localScale = Vector3.one;
                _unitThumbView.transform.localRotation = Quaternion.identity;

            }
            return _unitThumbView;
        }
    }
    CB_UnitData _unitdata;

    // Use this for initialization
    void Start()
    {

        // The handler reads _unitdata and _callback when pressed, so it follows the latest Set.
        Button.OnPressed += btn =>
        {
            if (_callback != null)
            {
                _callback(this, _unitdata);
            }
        };

    }

    Action<CUnitSelectPage_UnitItem, CB_UnitData> _callback;

    public void Set(bool empty, CB_UnitData unitData , int level,int maxlevel, Action<CUnitSelectPage_UnitItem, CB_UnitData> callback)
    {
        if (unitData == null)
        {
            // The thumbnail is cleared with null before being hidden.
            UnitThumbView.Set(null);
            UnitThumbView.gameObject.SetActive(false);

            if (empty == true)
            {
                nameText.text = string.Empty;

                UnitThumbViewTrs.gameObject.SetActive(false);

                lvText.gameObject.SetActive(false);
                titleText.gameObject.SetActive(false);

                _unitdata = null;
                _callback = callback;
            }
            else
            {
                //공 데이터
                lvText.gameObject.SetActive(false);
                nameText.gameObject.SetActive(false);
                titleText.gameObject.SetActive(false);
                UnitThumbViewTrs.gameObject.SetActive(false);


                _unitdata = null;
                _callback = null;
            }

            Empty.gameObject.SetActive(true);
        }
        else
        {
            UnitThumbView.Set(unitData);
            nameText.text = unitData.m_name;
            titleText.text = unitData.m_title;
            // Level 5 with a max of 30 shows "Lv.5 / 30".
            lvText.text = "Lv."+level  +" / "+maxlevel;
            lvText.gameObject.SetActive(true);
            nameText.gameObject.SetActive(true);
            titleText.gameObject.SetActive(true);
            UnitThumbViewTrs.gameObject.SetActive(true);

            _unitdata = unitData;
            _callback = callback;

            Empty.gameObject.SetActive(false);

            UnitThumbView.gameObject.SetActive(true);
        }
    }

}
