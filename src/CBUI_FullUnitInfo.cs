/*
 * Full-screen unit detail view, opened and closed through Show. Opening pauses and blurs the
 * camera, fills the header, stats, skill list and buff-icon row from the given unit, and starts
 * its 3D preview. Closing restores the camera and restarts view control on the CBUI_ViewControl
 * singleton. Skill rows and buff icons are pooled in lists that are seeded by their first
 * editor-assigned element and grown by cloning it. Both pools are laid out again on every call,
 * and unused entries are hidden. Stat labels are coloured by comparing current values with the
 * unit's base data.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Sirenix.OdinInspector;

public class CBUI_FullUnitInfo : MonoBehaviour
{
    public GameObject BaseAlly;

    public GameObject BaseEnemy;

    public CUI_Button ExitBtn;

    public Text UnitName;

    public Text UnitTitle;

    public RectTransform HpBar;

    public CL_UnitDetail_3DController Unit3DController;

    public List<CBUI_FullUnitInfo_BuffIcon> BuffIcons;

    public List<CBUI_FullUnitInfo_SkillItem> SkillsItems;

    public RectTransform ScrollContent;

    [TitleAttribute("ClassIcon")]
    private const int CLASS_ICON_SWORD = 0;

    private const int CLASS_ICON_BOOK = 1;

    private const int CLASS_ICON_BOW = 2;

    private const int CLASS_ICON_WAND = 3;

    public GameObject[] ClassIcon;

    [TitleAttribute("Stat")]
    public TextMeshProUGUI Level;

    public TextMeshProUGUI Hp;

    public TextMeshProUGUI Str;

    public TextMeshProUGUI Int;

    public TextMeshProUGUI Def;

    public TextMeshProUGUI Res;

    public TextMeshProUGUI Mov;

    public TextMeshProUGUI Spd;

    [TitleAttribute("Color Setting")]
    public Color NormalColor = Color.black;

    public Color BuffColor = Color.green;

    public Color DebuffColor = Color.red;

    /// <summary>
    /// Wires the exit button so that it closes the panel with no unit, which goes through the
    /// closing path of Show.
    /// </summary>
    private void Start()
    {
        ExitBtn.OnPressed += delegate
        {
            Show(false, null);
        };
    }

    /// <summary>
    /// A null unit still toggles visibility and camera blur but skips all content filling, as the
    /// exit button does.
    /// </summary>
    public void Show(bool show, CB_UnitObject unitObj)
    {
        if (show)
        {
            C4CameraPauseBlurManager.StartPauseCameraAndBlur(2, 0.25f);
        }
        else
        {
            C4CameraPauseBlurManager.FadeoutBlurAndRestoreToNormal(0.1f);
        }
        base.gameObject.SetActive(show);
        // The comparison through UnityEngine.Object uses Unity's overloaded equality, so a
        // destroyed singleton also counts as absent.
        if (!show && (UnityEngine.Object)CSingleton<CBUI_ViewControl>.Instance != (UnityEngine.Object)null)
        {
            CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
        }
        if (!(unitObj == null))
        {
            // Only Player1 units get the ally frame and a class icon.
            if (unitObj.m_team == EB_Team.Player1)
            {
                BaseAlly.gameObject.SetActive(true);
                BaseEnemy.gameObject.SetActive(false);
                // All class icons are cleared first, so at most one is active, and a first class
                // other than the four listed names shows none.
                for (int i = 0; i < ClassIcon.Length; i++)
                {
                    ClassIcon[i].SetActive(false);
                }
                // Only the first entry of m_class picks the icon, and the indexes match the values
                // of the CLASS_ICON_ constants.
                switch (unitObj.unitData.m_class[0])
                {
                    case "Sword":
                        ClassIcon[0].SetActive(true);
                        break;
                    case "Book":
                        ClassIcon[1].SetActive(true);
                        break;
                    case "Bow":
                        ClassIcon[2].SetActive(true);
                        break;
                    case "Wand":
                        ClassIcon[3].SetActive(true);
                        break;
                }
            }
            else
            {
                BaseEnemy.gameObject.SetActive(true);
                BaseAlly.gameObject.SetActive(false);
            }
            UnitName.text = unitObj.unitData.m_name;
            Level.text = "Lv." + unitObj.unitData.m_level;
            int hpMax = unitObj.GetStatus("HpMax").Int;
            // Current and max HP are read separately from the status table, giving text such as
            // "37/120".
            string hpText = unitObj.GetStatus("Hp").Int + "/" + unitObj.GetStatus("HpMax").Int;
            Hp.text = hpText;
            float hpPercent = unitObj.GetStatus("HpPercent").Float;
            // HpPercent drives both the bar's position and its width by clamped interpolation; at
            // 0.5 the bar sits at x 52.75 with width 410.75, and at 1 it is 790 wide at x 147.5.
            HpBar.localPosition = Vector3.Lerp(new Vector3(-42f, 0f), new Vector3(147.5f, 0f), hpPercent);
            HpBar.sizeDelta = Vector2.Lerp(new Vector2(31.5f, 27f), new Vector2(790f, 27f), hpPercent);
            int strength = unitObj.GetStatus("Str").Int;
            int intelligence = unitObj.GetStatus("Int").Int;
            int defence = unitObj.GetStatus("Def").Int;
            int resistance = unitObj.GetStatus("Res").Int;
            // The Spd label shows the BaseDelay status.
            int baseDelay = unitObj.GetStatus("BaseDelay").Int;
            // Move distance is read from the grid-unit value of the status, not from an integer
            // field.
            float moveDistance = unitObj.GetStatus("MoveDistance").GridUnit.unit;
            Str.text = strength.ToString();
            Int.text = intelligence.ToString();
            Def.text = defence.ToString();
            Res.text = resistance.ToString();
            Mov.text = moveDistance.ToString();
            Spd.text = baseDelay.ToString();
            // Each label is compared against the unit's base data: above base uses BuffColor,
            // below base uses DebuffColor, and equal uses NormalColor. For example, base strength
            // 20 with current strength 25 turns Str green by default.
            SetColor(unitObj.unitData.m_physicalAttackPower, strength, Str);
            SetColor(unitObj.unitData.m_magicalAttackPower, intelligence, Int);
            SetColor(unitObj.unitData.m_physicalDefence, defence, Def);
            SetColor(unitObj.unitData.m_magicalDefence, resistance, Res);
            SetColor(unitObj.unitData.m_moveDistance.unit, moveDistance, Mov);
            SetColor(unitObj.unitData.m_baseDelay, baseDelay, Spd);
            // itemCount is shared by active and passive rows, so passive rows continue in the same
            // pool after the active skills.
            int itemCount = 0;
            if (unitObj.m_team == EB_Team.Player1)
            {
                // Active skills are listed only for Player1 units, so other teams get passive rows
                // alone.
                for (int j = 0; j < unitObj.m_skill.Count; j++)
                {
                    // When the pool runs out, the first row is cloned under the same parent, so
                    // SkillsItems must hold at least one element.
                    if (itemCount >= SkillsItems.Count)
                    {
                        CBUI_FullUnitInfo_SkillItem newItem = UnityEngine.Object.Instantiate(SkillsItems[0].gameObject).GetComponent<CBUI_FullUnitInfo_SkillItem>();
                        newItem.transform.SetParent(SkillsItems[0].transform.parent, false);
                        newItem.transform.Reset();
                        SkillsItems.Add(newItem);
                    }
                    SkillsItems[itemCount].SetActiveSkill(unitObj, unitObj.m_skill[j]);
                    itemCount++;
                }
            }
            if (unitObj.unitData.m_param.ContainsKey("Buff"))
            {
                // Buff entries are read from a clone of the array. Only entries whose category is
                // UNIT_PROPERTY become passive rows, named and described through localization
                // keyed by their BuffDescId.
                CSON buffArray = unitObj.unitData.m_param.GetArray("Buff").Clone();
                for (int k = 0; k < buffArray.Count; k++)
                {
                    IxriTro.Discription.Standard.CBuffDescData buffDescData = IxriTro.Discription.Standard.CActionReader.ReadBuffDescData(buffArray[k].Object);
                    if (buffDescData.Category == IxriTro.Discription.Standard.CBuffDescData.CategoryType.UNIT_PROPERTY)
                    {
                        if (itemCount >= SkillsItems.Count)
                        {
                            CBUI_FullUnitInfo_SkillItem newPassiveItem = UnityEngine.Object.Instantiate(SkillsItems[0].gameObject).GetComponent<CBUI_FullUnitInfo_SkillItem>();
                            newPassiveItem.transform.SetParent(SkillsItems[0].transform.parent, false);
                            newPassiveItem.transform.Reset();
                            SkillsItems.Add(newPassiveItem);
                        }
                        SkillsItems[itemCount].SetPassiveSkill(unitObj, CLocalizationManager.GetString("BuffDesc", buffDescData.BuffDescId, "Name"), CLocalizationManager.GetString("BuffDesc", buffDescData.BuffDescId, "Desc").Trim());
                        itemCount++;
                    }
                }
            }
            // Forces the canvas update before layout, so the rect sizes that UpdatePosition and
            // Height read reflect the newly set texts.
            Canvas.ForceUpdateCanvases();
            float totalHeight = 0f;
            // Rows are stacked top-down, each placed at minus the summed heights above it; heights
            // of 100 and 80 put the third row at y -180.
            for (int l = 0; l < itemCount; l++)
            {
                SkillsItems[l].gameObject.SetActive(true);
                SkillsItems[l].transform.localPosition = new Vector3(0f, 0f - totalHeight);
                SkillsItems[l].UpdatePosition();
                totalHeight += SkillsItems[l].Height();
            }
            // Leftover pooled rows from an earlier, longer unit are hidden instead of destroyed.
            for (int m = itemCount; m < SkillsItems.Count; m++)
            {
                SkillsItems[m].gameObject.SetActive(false);
            }
            // Content height is 300 plus the stacked row heights, for example 480 for rows of 100
            // and 80.
            ScrollContent.sizeDelta = new Vector2(0f, 300f + totalHeight);
            int iconCount = 0;
            // Only buffs whose GetIcon returns non-null get an icon, and icons use their own
            // counter and pool.
            for (int n = 0; n < unitObj.m_buff.Count; n++)
            {
                CB_Buff.CIcon icon = unitObj.m_buff[n].m_buff.GetIcon();
                if (icon != null)
                {
                    if (iconCount >= BuffIcons.Count)
                    {
                        CBUI_FullUnitInfo_BuffIcon newIcon = UnityEngine.Object.Instantiate(BuffIcons[0].gameObject).GetComponent<CBUI_FullUnitInfo_BuffIcon>();
                        // Unlike skill rows, a cloned icon is parented with its world position
                        // kept and is then snapped to the first icon's local position.
                        newIcon.transform.SetParent(BuffIcons[0].transform.parent);
                        newIcon.transform.localPosition = BuffIcons[0].transform.localPosition;
                        BuffIcons.Add(newIcon);
                    }
                    BuffIcons[iconCount].Set(icon);
                    iconCount++;
                }
            }
            // Icons are laid out in a row 150 units apart, starting from the first icon, so the
            // third icon sits 300 to its right.
            for (int shownIndex = 0; shownIndex < iconCount; shownIndex++)
            {
                BuffIcons[shownIndex].transform.localPosition = BuffIcons[0].transform.localPosition + new Vector3(150 * shownIndex, 0f);
                BuffIcons[shownIndex].gameObject.SetActive(true);
            }
            for (int hiddenIndex = iconCount; hiddenIndex < BuffIcons.Count; hiddenIndex++)
            {
                BuffIcons[hiddenIndex].gameObject.SetActive(false);
            }
            // The 3D preview setup runs as a coroutine through CB_Coroutine, after the UI has been
            // filled.
            CB_Coroutine.StartNewCoroutine(Unit3DController.SetUp(unitObj.unitData));
        }
    }

    /// <summary>
    /// Sets both faceColor and color to the same choice, using exact float comparison, so integer
    /// stats compare without rounding.
    /// </summary>
    private void SetColor(float origin, float now, TextMeshProUGUI text)
    {
        if (now > origin)
        {
            text.faceColor = BuffColor;
            text.color = BuffColor;
        }
        else if (now < origin)
        {
            text.faceColor = DebuffColor;
            text.color = DebuffColor;
        }
        else
        {
            text.faceColor = NormalColor;
            text.color = NormalColor;
        }
    }
}
