/*
 * Binds character graphics controls to the character graphics manager and the depth-block
 * renderer. Start copies current settings into the widgets, and each setter writes one widget's
 * value back.
 */
using UnityEngine;
using UnityEngine.UI;
using CALDAREX;

public class C4_SetCharacterSettingByUI : MonoBehaviour {

    public Dropdown shadowType;
    public Toggle renderOutline;
    public Toggle useSpringBones;
    public Dropdown renderDepthBlock;

    // Use this for initialization
    void Start () {

        C4_CharGraphicsManager charManager = CSingleton<C4_CharGraphicsManager>.Instance;
        // Dropdown index and enum integer value are treated as the same number in both directions.
        // Setting value or isOn here fires the widget's change event, so any handler wired to it
        // runs once with the current value.
        shadowType.value = (int)charManager.CurrentShadowType;
        renderOutline.isOn = charManager.RenderOutline;
        useSpringBones.isOn = charManager.EnableSpringBones;
        renderDepthBlock.value = (int)CSingleton<C4DepthBlockRenderCommandBufferCaller>.Instance.DepthBlockRenderChoice;
    }

    public void SetShadowType(int dropDownUIPassValue)
    {
        CSingleton<C4_CharGraphicsManager>.Instance.CurrentShadowType = (C4_CharGraphicsManager.ShadowType)dropDownUIPassValue;
    }

    public void SetRenderOutline(bool toggleUIPassValue)
    {
        CSingleton<C4_CharGraphicsManager>.Instance.RenderOutline = toggleUIPassValue;
    }

    public void SetUseSpringBones(bool toggleUIPassValue)
    {
        CSingleton<C4_CharGraphicsManager>.Instance.EnableSpringBones = toggleUIPassValue;
    }

    public void SetRenderDepthBlock(int dropDownUIPassValue)
    {
        // No range check: an index with no matching enum member is stored as that raw integer.
        CSingleton<C4DepthBlockRenderCommandBufferCaller>.Instance.DepthBlockRenderChoice = (C4DepthBlockRenderCommandBufferCaller.DepthBlockRenderOption) dropDownUIPassValue;
    }
}
