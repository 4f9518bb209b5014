/*
 * One tab button that shows its on or off look and reports presses of its off-state button to
 * OnPressd.
 */
using UnityEngine;
using System;

public class CUI_TabButton : MonoBehaviour
{
    public GameObject OnState;
    public GameObject OffState;
    public CUI_Button OffStateButton;

    public Action<CUI_TabButton> OnPressd;
    // Use this for initialization
    public void Start()
    {
        // OnPressd is read at press time, so this works whether CUI_Tab assigns it before or after
        // this Start.
        OffStateButton.OnPressed += (btn) =>
        {
            if (OnPressd != null)
                OnPressd(this);
        };
    }

    public void SetState(bool on)
    {
        if (on)
        {
            OnState.SetActive(true);
            OffState.SetActive(false);
        }
        else
        {
            OnState.SetActive(false);
            OffState.SetActive(true);
        }
    }
}
