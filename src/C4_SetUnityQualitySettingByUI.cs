/*
 * Binds Unity quality settings and MSAA to UI widgets. Start maps current values to widget
 * positions, and each setter maps a widget position back to a setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class C4_SetUnityQualitySettingByUI : MonoBehaviour {

    public Dropdown textureQuality;
    public Dropdown anisotropicFiltering;
    public Dropdown antiAliasing;
    public Dropdown blendWeights;
    public Slider lodBias;

    // Use this for initialization
    void Start () {
        // The texture limit is used directly as the dropdown index.
        textureQuality.value = QualitySettings.masterTextureLimit;
        anisotropicFiltering.value = (int)QualitySettings.anisotropicFiltering;
        // Maps Off, X2, X4 and X8 to indices 0 to 3. Any other value leaves the dropdown
        // unchanged.
        switch(CSingleton<C4_MSAA_Manager>.Instance.MSAAQualitySetting)
        {
            case C4_MSAA_Manager.MSAAQuality.X8:
                antiAliasing.value = 3;
                break;
            case C4_MSAA_Manager.MSAAQuality.X4:
                antiAliasing.value = 2;
                break;
            case C4_MSAA_Manager.MSAAQuality.X2:
                antiAliasing.value = 1;
                break;
            case C4_MSAA_Manager.MSAAQuality.Off:
                antiAliasing.value = 0;
                break;
        }
        // Bone counts 1, 2 and 4 halve to the indices 0, 1 and 2 that SetBlendWeights turns back
        // into 2 to the power of the index.
        blendWeights.value = (int)QualitySettings.blendWeights / 2;
        lodBias.value = QualitySettings.lodBias;
    }

    public void SetTextureQuality(int dropDownUIPassValue)
    {
        // Dropdown index 3 is stored as 100; indices 0 to 2 are stored unchanged.
        if (dropDownUIPassValue == 3) dropDownUIPassValue = 100;
        QualitySettings.masterTextureLimit = dropDownUIPassValue;
    }

    public void SetAnisotropicTexture(int dropDownUIPassValue)
    {
        // The dropdown index is cast directly to the AnisotropicFiltering enum value.
        QualitySettings.anisotropicFiltering = (AnisotropicFiltering)dropDownUIPassValue;
    }

    public void SetAntiAliasing(int dropDownUIPassValue)
    {
        // The inverse of the mapping in Start. Indices outside 0 to 3 change nothing.
        switch (dropDownUIPassValue)
        {
            case 0:
                CSingleton<C4_MSAA_Manager>.Instance.MSAAQualitySetting = C4_MSAA_Manager.MSAAQuality.Off;
                break;
            case 1:
                CSingleton<C4_MSAA_Manager>.Instance.MSAAQualitySetting = C4_MSAA_Manager.MSAAQuality.X2;
                break;
            case 2:
                CSingleton<C4_MSAA_Manager>.Instance.MSAAQualitySetting = C4_MSAA_Manager.MSAAQuality.X4;
                break;
            case 3:
                CSingleton<C4_MSAA_Manager>.Instance.MSAAQualitySetting = C4_MSAA_Manager.MSAAQuality.X8;
                break;
        }
    }

    public void SetBlendWeights(int dropDownUIPassValue)
    {
        QualitySettings.blendWeights = (BlendWeights)(int)Mathf.Pow(2, dropDownUIPassValue);
    }

    public void SetLodBias(float sliderUIPassValue)
    {
        // The slider value becomes the LOD bias unchanged.
        QualitySettings.lodBias = sliderUIPassValue;
    }
}
