/*
 * Filter toggle for one unit class. It lazily builds two class icons from the same prefab: a grey
 * one under the "off" transform and a normal one under the "on" transform. SetActive shows exactly
 * one of them. A button press does not change state itself. It calls the callback registered
 * through SetList with this toggle and its Filter string, and the list decides the new state.
 */
using UnityEngine;
using System;

public class CL_ForgeRequest_ItemList_FilterItem : MonoBehaviour {
    public string Filter;
    public GameObject ClassIconPerfab;
    public Transform ClassIconTrsOn;
    public Transform ClassIconTrsOff;
    CClassShield _classShieldOff;
    CClassShield classShieldOff
    {
        get
        {
            if (_classShieldOff == null)
            {
                _classShieldOff = GameObject.Instantiate(ClassIconPerfab).GetComponent<CClassShield>();
                _classShieldOff.transform.SetParent(ClassIconTrsOff, false);
                _classShieldOff.transform.Reset();
                // The grey tint is what marks the off icon.
                _classShieldOff.SetColor(new Color(0.5f, 0.5f, 0.5f, 1f));
            }
            return _classShieldOff;
        }
    }
    CClassShield _classShieldOn;
    CClassShield classShieldOn
    {
        get
        {
            if (_classShieldOn == null)
            {
                _classShieldOn = GameObject.Instantiate(ClassIconPerfab).GetComponent<CClassShield>();
                _classShieldOn.transform.SetParent(ClassIconTrsOn, false);
                _classShieldOn.transform.Reset();
            }
            return _classShieldOn;
        }
    }
    public CUI_Button Button;
    public void Start()
    {
        classShieldOff.Set(Filter);
        classShieldOn.Set(Filter);
        // Presses do nothing until SetList has registered a callback.
        Button.OnPressed += (btn) =>
        {
            if (_callback != null)
            {
                _callback(this, Filter);
            }
        };
    }
    /// <summary>
    /// Reads true until SetActive is called. The list page sets every toggle to false in its Start.
    /// </summary>
    bool _active = true;
    public bool Active
    {
        get
        {
            return _active;
        }
    }
    public void SetActive(bool active)
    {
        _active = active;
        if (active)
        {
            classShieldOn.gameObject.SetActive(true);
            classShieldOff.gameObject.SetActive(false);
        }
        else
        {
            classShieldOn.gameObject.SetActive(false);
            classShieldOff.gameObject.SetActive(true);
        }
    }
    Action<CL_ForgeRequest_ItemList_FilterItem, string> _callback;
    public void SetList(Action<CL_ForgeRequest_ItemList_FilterItem, string> callback)
    {
        _callback = callback;
    }
}
