/*
 * Binds environment graphics controls to the environment graphics manager and the screen-space
 * sprite mask controller. Start fills four of the seven widgets from current settings. The setters
 * write values back, except the fog and directional-shadow handlers, which only log a warning.
 */
using UnityEngine;
using UnityEngine.UI;
using CALDAREX;

public class C4_SetEnviromentSettingByUI : MonoBehaviour {

    public Dropdown shaderOption;
    public Toggle renderOutline;
    public Toggle texturedShadow;
    public Toggle fog;
    public Toggle screenMaskTexture;
    public Toggle directionalShadow;
    public Toggle screenMaskTextureSpriteRenderer;

    // Use this for initialization
    void Start () {
        C4_EnviromentGraphicsManager envManager = CSingleton<C4_EnviromentGraphicsManager>.Instance;
        // The dropdown index equals the shader option's integer value. The fog, screen-mask and
        // directional-shadow toggles are not initialized here.
        shaderOption.value = (int)envManager._ShaderOption;
        renderOutline.isOn = envManager.RenderEnviromentOutline;
        texturedShadow.isOn = envManager.useTexturedShadow;
        // Read from the sprite mask controller, not from the environment manager like the fields
        // above.
        screenMaskTextureSpriteRenderer.isOn = CSingleton<C4ScreebSpaceSpriteMaskController>.Instance.GetSpriteRendererEnabled();
    }

    public void SetShaderOption(int dropDownUIPassValue)
    {
        CSingleton<C4_EnviromentGraphicsManager>.Instance._ShaderOption = (C4_EnviromentGraphicsManager.ShaderOption)dropDownUIPassValue;
    }

    public void SetRenderOutline(bool toggleUIPassValue)
    {
        CSingleton<C4_EnviromentGraphicsManager>.Instance.RenderEnviromentOutline = toggleUIPassValue;
    }

    public void SetTexturedShadow(bool toggleUIPassValue)
    {
        CSingleton<C4_EnviromentGraphicsManager>.Instance.useTexturedShadow = toggleUIPassValue;
    }

    public void SetFog(bool toggleUIPassValue)
    {
        // The toggle value is ignored; the only effect is a warning in the log.
        Debug.LogWarning("Legacy, do nth now");
    }

    public void SetDirectionalShadow(bool toggleUIPassValue)
    {
        Debug.LogWarning("Legacy, do nth now");
    }

    public void SetScreenMaskTextureSpriteRenderer(bool toggleUIPassValue)
    {
        CSingleton<C4ScreebSpaceSpriteMaskController>.Instance.SetScreenSpaceSpriteMaskOnOff(toggleUIPassValue);
    }

    public void SetPencilShadowTextureTiling(float sliderInput)
    {
        // The slider value is stored unchanged as the tiling multiplier, with no clamping.
        CSingleton<C4_EnviromentGraphicsManager>.Instance.globalTextureShadowTilingMultipier = sliderInput;
    }
}
