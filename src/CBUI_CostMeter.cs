/*
 * Drives the SP dial: SetCost takes the turn's max and current SP, SetCostUsing previews a lower
 * value, and Update eases a shown value toward the target, turning the bar and pointer and ticking
 * a sound on each whole number it passes. turnSp keeps the start-of-turn SP so the pulsing preview
 * bar shows it behind the lowered bar.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class CBUI_CostMeter : CSingleton<CBUI_CostMeter> {

    [SerializeField]
    [FoldoutGroup("Ref")]
    private Transform Pointer;

    [SerializeField]
    [FoldoutGroup("Ref")]
    private CGeo2D_FlatCricle SPBar;
    [SerializeField]
    [FoldoutGroup("Ref")]
    private CGeo2D_FlatCricle SPBarUsing;
    [SerializeField]
    [FoldoutGroup("Ref")]
    private CUI_TextView SPNumber;
    [SerializeField]
    [FoldoutGroup("Ref")]
    private CUI_TextView SPNumberMax;

    public Animator ani;
    public AudioClip ticksfx;

    int maxSP = 12;
    int currentSp = 12;
    float SpBuff = 12;

    int turnSp = 12;

    void Update()
    {
        if (!Mathf.Approximately(SpBuff, currentSp))
        {
            // Closes about a sixth of the gap per frame at 60 fps and stops once Approximately
            // holds.
            SpBuff = Mathf.Lerp(SpBuff, currentSp, 10 * Time.unscaledDeltaTime);
            SetCostInner(SpBuff);
        }

        if (SPBarUsing.gameObject.activeSelf)
        {
            SPBarUsing.m_color = new Color(1f, 1f, 1f, 0.5f + 0.5f * Mathf.Sin(10 * Time.realtimeSinceStartup));
        }

        if (!Mathf.Approximately(SPNumber.transform.localRotation.x, 1))
        {
            SPNumber.transform.localScale = Vector3.Lerp(SPNumber.transform.localScale, Vector3.one, 10 * Time.unscaledDeltaTime);
        }
    }

    public void SetCostUsing(int sp)
    {
        currentSp = sp;

        SPNumber.m_text = currentSp.ToString();
        // The number pops to 2.5× scale and Update eases it back to 1.
        SPNumber.transform.localScale = new Vector3(2.5f, 2.5f, 1);

        SPBarUsing.m_fraction = (float)turnSp / maxSP;
        SPBarUsing.gameObject.SetActive(true);
    }

    public void SetCost(CB_TurnData td)
    {
        maxSP = td.m_Max_SP;
        currentSp = td.m_currentSP;

        turnSp = currentSp;


        SPNumber.m_text = currentSp.ToString();
        SPNumberMax.m_text = maxSP.ToString();
        SPBarUsing.gameObject.SetActive(false);
    }
    int lastcost = -1;
    private void SetCostInner(float cost)
    {
        SPBar.m_fraction = (float)cost / maxSP;
        // Example: maxSP 12 and cost 9 give a bar fraction of 0.75 and a pointer angle of 90.
        Pointer.localEulerAngles = new Vector3(0, 0, 360 * (12 - cost) / maxSP);

        if (lastcost != (int)cost)
        {
            lastcost = (int)cost;
            CGlobalManager.Instance.AudioManager.PlaySFX(ticksfx);
        }
    }

    public void ShowError()
    {
        ani.Play("BattleUI_CostMeter");
    }

    /// <summary>
    /// Above 0.5 turns red, below 0.5 white; exactly 0.5 keeps the current color.
    /// </summary>
    public void SetCostNumberColor(float r)
    {
        if (r > 0.5f)
        {
            SPNumber.Color = new Color(1f, 0f, 0f);
        }
        else if (r < 0.5f)
        {
            SPNumber.Color = new Color(1f, 1f, 1f);
        }
    }
}
