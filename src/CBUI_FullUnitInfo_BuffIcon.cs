/*
 * Fills one buff icon slot from a CB_Buff.CIcon. The sprite is hidden when absent, and the
 * duration text goes to the tick label for Tick durations or to the turn label for Turn and Times,
 * with the other label hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CBUI_FullUnitInfo_BuffIcon : MonoBehaviour
{
    public Image Icon;

    public Image BuffBase;

    public Image DeBuffBase;

    public TextMeshProUGUI TurnText;

    public TextMeshProUGUI TickText;

    public void Set(CB_Buff.CIcon icon)
    {
        if ((UnityEngine.Object)icon.Icon == (UnityEngine.Object)null)
        {
            Icon.gameObject.SetActive(false);
        }
        else
        {
            Icon.gameObject.SetActive(true);
            Icon.sprite = icon.Icon;
        }
        // Any other duration type leaves both labels as they were.
        switch (icon.DurationType)
        {
            case CB_Buff.CIcon.EDurationType.Tick:
                TurnText.gameObject.SetActive(false);
                TickText.gameObject.SetActive(true);
                TickText.text = icon.text;
                break;
            case CB_Buff.CIcon.EDurationType.Turn:
            case CB_Buff.CIcon.EDurationType.Times:
                TurnText.gameObject.SetActive(true);
                TickText.gameObject.SetActive(false);
                TurnText.text = icon.text;
                break;
        }
    }
}
