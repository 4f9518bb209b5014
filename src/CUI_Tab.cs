/*
 * Tab group where pressing a tab button shows its content and marks it on, while all other tabs
 * are hidden and marked off; tab 0 is selected at start.
 */
using UnityEngine;

public class CUI_Tab : MonoBehaviour
{
    public CUI_TabButton[] Tabs;
    public GameObject[] Contents;

    public delegate bool OnChangedTab(CUI_Tab tab, int index);
    public event OnChangedTab onTabChanged;
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < Tabs.Length; i++)
        {
            // Copies the index so each handler keeps its own tab number rather than the shared
            // loop variable.
            int kk = i;
            Tabs[i].OnPressd = (CUI_TabButton tab) =>
            {
                // With subscribers, the switch happens only if the handler returns true; with
                // several subscribers, only the last one's result counts.
                if (onTabChanged != null)
                {
                    if (onTabChanged(this, kk))
                    {
                        SetTab(kk);
                    }
                }
                else
                {
                    SetTab(kk);
                }

            };
        }
        SetTab(0);
    }

    public void SetTab(int index)
    {
        // Contents needs an entry for each tab; an index outside the range turns all tabs off.
        for (int i = 0; i < Tabs.Length; i++)
        {
            if (i == index)
            {
                Contents[i].SetActive(true);
                Tabs[i].SetState(true);
            }
            else
            {
                Contents[i].SetActive(false);
                Tabs[i].SetState(false);
            }
        }
    }
}
