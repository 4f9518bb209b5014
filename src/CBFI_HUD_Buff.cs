/*
 * Controls one buff icon slot. Set fills in the sprite and shows either the tick or the turn
 * label. Show and Hide snap the alpha to 1 or 0, and Animate starts a 1.5 s fade that Update
 * drives with unscaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CBFI_HUD_Buff : MonoBehaviour
{
    public SpriteRenderer icon;
    public TMPro.TextMeshPro TurnText;
    public TMPro.TextMeshPro TickText;

    public void Set(CB_Buff.CIcon buffIcon)
    {
        icon.sprite = buffIcon.Icon;
        if(buffIcon.DurationType == CB_Buff.CIcon.EDurationType.Tick)
        {
            TickText.text = buffIcon.text;
            TickText.gameObject.SetActive(true);
            TurnText.gameObject.SetActive(false);
        }
        else
        {
            TurnText.text = buffIcon.text;
            TickText.gameObject.SetActive(false);
            TurnText.gameObject.SetActive(true);
        }
    }

    float timer = -1;
    float timerMax = -1;

    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.unscaledDeltaTime;
            if (timer < 0)
            {
                timer = 0;
            }
            // With progress p = 1 − timer/timerMax and d = |p − 0.5|·2, alpha = clamp01(2·(1 −
            // d²)). This is fully opaque for p between about 0.15 and 0.85 and 0 at both ends.
            float a = 1 - timer / timerMax;
            a = Mathf.Abs(a - 0.5f) * 2;

            a = a * a;
            a = 1 - a;
            a *= 2;
            a = Mathf.Clamp01(a);

            icon.color = new Color(1, 1, 1, a);
            var col = TurnText.color;
            col.a = a;
            TurnText.color = col;
            TickText.color = col;
        }

    }

    public void Show()
    {
        timer = -1;
        icon.color = new Color(1, 1, 1, 1);
        var col = TurnText.color;
        col.a = 1;
        TurnText.color = col;
        TickText.color = col;
    }

    public void Hide()
    {
        timer = -1;
        icon.color = new Color(1, 1, 1, 0);
        var col = TurnText.color;
        col.a = 0;
        TurnText.color = col;
        TickText.color = col;
    }

    /// <summary>
    /// Ends when the timer reaches 0 or the object is deactivated. Show and Hide set the timer to
    /// -1, which also ends it.
    /// </summary>
    public IEnumerator Animate()
    {
        timerMax = 1.5f;
        timer = timerMax;
        while (timer > 0)
        {
            if (!gameObject.activeSelf)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
