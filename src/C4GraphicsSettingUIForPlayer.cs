/*
 * Drives the player graphics-settings panel: eight fixed preset toggles plus a Custom toggle, and
 * custom controls for frame cap, resolution, MSAA and misc quality. Every user change is written
 * straight to the C4_GraphicsSettingForPlayer singleton with SetAndSaveToTargetQualityPresetByUI,
 * passing a cached master preset and a cached preset object.
 * GetCorrectCacheAndUpdateUIUsingCurrentCache then reloads both caches from the singleton and
 * redraws the controls, so the panel shows what the singleton holds. Start wires the listeners,
 * draws the first state and finally sets initFinished, which OnMasterPresetToggleTurnOn needs
 * before it acts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class C4GraphicsSettingUIForPlayer : MonoBehaviour
{
    /// <summary>
    /// this class's job is to render UI values to screen and re-apply whole setting to C4_GraphicsSettingForPlayer
    /// </summary>

    private C4_GraphicsSettingForPlayer _graphicsSettingScript;
    /// <summary>
    /// Looks up the singleton on first use and caches it; the Unity null test also treats a
    /// destroyed instance as missing, so it is fetched again.
    /// </summary>
    public C4_GraphicsSettingForPlayer GraphicsSettingScript
    {
        get
        {
            if (!_graphicsSettingScript)
            {
                _graphicsSettingScript = C4_GraphicsSettingForPlayer.Instance;
            }
            return _graphicsSettingScript;
        }
    }

    public Toggle fastestPresetToggle;
    public Toggle veryFastPresetToggle;
    public Toggle fastPresetToggle;
    public Toggle standardPresetToggle;
    public Toggle highPresetToggle;
    public Toggle veryHighPresetToggle;
    public Toggle highestPresetToggle;
    public Toggle realHighestPresetToggle;
    /// <summary>
    /// The index in this array is cast straight to MasterQualityPreset and back, so slot i must
    /// hold the toggle for enum value i; Custom sits in the last slot, 8.
    /// </summary>
    private Toggle[] allMasterPresetToggleList = new Toggle[9];

    /// <summary>
    /// Label moved horizontally in Start to sit over the recommended preset.
    /// </summary>
    public Text recommendTex;

    [Header("Custom setting")]
    public Toggle customPresetToggle;
    public Image customPresetAreablackBlock;
    public Toggle lockFPSToggle;
    public Slider resolutionPresetSlider;
    public Slider MSAAPresetSlider;
    public Slider miscQualityPresetSlider;

    [Header("Reset button")]
    public Button resetToDefaultButton;

    private void Awake()
    {
        // Gives the cache an object before Start logs its fields; the refresh in Start then
        // replaces it with the singleton's current preset object.
        if (!_currentC4MasterAbstractGraphicsSettingPresetCache)
        {
            _currentC4MasterAbstractGraphicsSettingPresetCache = ScriptableObject.CreateInstance<C4MasterAbstractGraphicsSettingPreset>();
        }
    }

    /// <summary>
    /// Set at the end of Start; until then OnMasterPresetToggleTurnOn ignores toggle changes,
    /// including the ones Start itself causes.
    /// </summary>
    bool initFinished;

    // Use this for initialization
    void Start()
    {
        allMasterPresetToggleList[0] = fastestPresetToggle;
        allMasterPresetToggleList[1] = veryFastPresetToggle;
        allMasterPresetToggleList[2] = fastPresetToggle;
        allMasterPresetToggleList[3] = standardPresetToggle;
        allMasterPresetToggleList[4] = highPresetToggle;
        allMasterPresetToggleList[5] = veryHighPresetToggle;
        allMasterPresetToggleList[6] = highestPresetToggle;
        allMasterPresetToggleList[7] = realHighestPresetToggle;
        allMasterPresetToggleList[8] = customPresetToggle;

        // All nine toggles start off; the refresh below turns on only the one matching the current
        // preset.
        for (int i = 0; i < allMasterPresetToggleList.Length; i++)
        {
            allMasterPresetToggleList[i].isOn = false;
        }

        // The toggle shows lock FPS as the inverse of shouldCap30FPS, so on means no 30 FPS cap.
        // Each custom control edits the cached preset object in place and then saves it together
        // with the cached master preset.
        lockFPSToggle.onValueChanged.AddListener((value) =>
        {
            bool newValueOfShouldCap30 = !value;
            _currentC4MasterAbstractGraphicsSettingPresetCache.shouldCap30FPS = newValueOfShouldCap30;
            Debug.Log("onValueChanged! set shouldCap30FPS to " + _currentC4MasterAbstractGraphicsSettingPresetCache.shouldCap30FPS);

            GraphicsSettingScript.SetAndSaveToTargetQualityPresetByUI(_currentMasterQualityPresetCache, _currentC4MasterAbstractGraphicsSettingPresetCache);
        });
        resolutionPresetSlider.onValueChanged.AddListener((value) =>
        {
            // Slider values are floats; they are truncated to int and cast to the enum, so each
            // slider range must match its enum values.
            _currentC4MasterAbstractGraphicsSettingPresetCache.resolution = (C4_GraphicsSettingForPlayer.OverallResolutionPreset)((int)value);
            Debug.Log("onValueChanged! set resolution to " + _currentC4MasterAbstractGraphicsSettingPresetCache.resolution);

            GraphicsSettingScript.SetAndSaveToTargetQualityPresetByUI(_currentMasterQualityPresetCache, _currentC4MasterAbstractGraphicsSettingPresetCache);
        });
        MSAAPresetSlider.onValueChanged.AddListener((value) =>
        {
            // The MSAA slider works on indices 0..3, converted to Off, X2, X4 and X8; any other
            // index throws.
            _currentC4MasterAbstractGraphicsSettingPresetCache.MSAA = convertMSAA_0123SliderIndex_To_1248Enum((int)value);                
            Debug.Log("onValueChanged! set MSAA to " + _currentC4MasterAbstractGraphicsSettingPresetCache.MSAA);

            GraphicsSettingScript.SetAndSaveToTargetQualityPresetByUI(_currentMasterQualityPresetCache, _currentC4MasterAbstractGraphicsSettingPresetCache);
        });
        miscQualityPresetSlider.onValueChanged.AddListener((value) =>
        {
            _currentC4MasterAbstractGraphicsSettingPresetCache.miscQualityPreset = (C4_GraphicsSettingForPlayer.MiscQualityPreset)((int)value);
            Debug.Log("onValueChanged! set miscQualityPreset to " + _currentC4MasterAbstractGraphicsSettingPresetCache.miscQualityPreset);

            GraphicsSettingScript.SetAndSaveToTargetQualityPresetByUI(_currentMasterQualityPresetCache, _currentC4MasterAbstractGraphicsSettingPresetCache);
        });
        resetToDefaultButton.onClick.AddListener(() =>
        {
            // After the reset, both caches and all controls are reloaded from the singleton's new
            // state.
            GraphicsSettingScript.ResetToDefaultQualityPresetByUI();
            GetCorrectCacheAndUpdateUIUsingCurrentCache();
        });

        Debug.Log("masterPreset before: " + _currentMasterQualityPresetCache);
        Debug.Log("resolution before: " + _currentC4MasterAbstractGraphicsSettingPresetCache.resolution);
        Debug.Log("MSAA before: " + _currentC4MasterAbstractGraphicsSettingPresetCache.MSAA);
        Debug.Log("cap30Fps before: " + _currentC4MasterAbstractGraphicsSettingPresetCache.shouldCap30FPS);
        Debug.Log("miscPreset before: " + _currentC4MasterAbstractGraphicsSettingPresetCache.miscQualityPreset);
        // The slider and toggle listeners are already attached here, so any control whose value
        // changes during this refresh fires its listener, which saves the value just read back.
        GetCorrectCacheAndUpdateUIUsingCurrentCache();
        Debug.Log("masterPreset after: " + _currentMasterQualityPresetCache);
        Debug.Log("resolution after: " + _currentC4MasterAbstractGraphicsSettingPresetCache.resolution);
        Debug.Log("MSAA after: " + _currentC4MasterAbstractGraphicsSettingPresetCache.MSAA);
        Debug.Log("cap30Fps after: " + _currentC4MasterAbstractGraphicsSettingPresetCache.shouldCap30FPS);
        Debug.Log("miscPreset after: " + _currentC4MasterAbstractGraphicsSettingPresetCache.miscQualityPreset);


        C4_GraphicsSettingForPlayer.MasterQualityPreset recommandedDefault = GraphicsSettingScript.RecommandedDefault;
        int recommandedDefaultInt = (int)recommandedDefault;
        // Moves the label 85 units per preset step away from the standard slot, index 3: a
        // recommendation of 5 shifts it +170, one of 1 shifts it −170.
        recommendTex.transform.localPosition = 
            new Vector3(recommendTex.transform.localPosition.x+(recommandedDefaultInt-3)*85, recommendTex.transform.localPosition.y);

        this.initFinished = true;
    }

    /// <summary>
    /// Master preset last read from or sent to the singleton; OnMasterPresetToggleTurnOn compares
    /// against it to skip repeats.
    /// </summary>
    C4_GraphicsSettingForPlayer.MasterQualityPreset _currentMasterQualityPresetCache;
    /// <summary>
    /// Preset object the custom controls edit; after a refresh it is whatever
    /// GetCurrent_C4MasterAbstractGraphicsSettingPreset returned.
    /// </summary>
    C4MasterAbstractGraphicsSettingPreset _currentC4MasterAbstractGraphicsSettingPresetCache;
    /// <summary>
    /// Takes a toggle's index. A toggle being turned off is ignored; one turned on sends its preset
    /// only if that differs from the cache, e.g. index 2 while the cache holds 2 does nothing.
    /// </summary>
    public void OnMasterPresetToggleTurnOn(int index)
    {
        if (!initFinished)
        {
            return;
        }
        if (allMasterPresetToggleList[index].isOn)
        {
            C4_GraphicsSettingForPlayer.MasterQualityPreset setToThisPreset = (C4_GraphicsSettingForPlayer.MasterQualityPreset)index;
            Debug.Log("toggle on master preset -> " + setToThisPreset);

            if (setToThisPreset != _currentMasterQualityPresetCache)
            {
                _currentMasterQualityPresetCache = (C4_GraphicsSettingForPlayer.MasterQualityPreset)index;
                SendOutSettingAndReceieveAndUpdateUI();
            }
        }
    }

    /// <summary>
    /// Saves first and then reloads, so the controls show what the singleton applied rather than
    /// what was requested.
    /// </summary>
    private void SendOutSettingAndReceieveAndUpdateUI()
    {
        //如果是轉為custom的時候就不會有事，因為在設定的時候只有在custom東西的時候才會拿來用
        GraphicsSettingScript.SetAndSaveToTargetQualityPresetByUI(_currentMasterQualityPresetCache, _currentC4MasterAbstractGraphicsSettingPresetCache);

        GetCorrectCacheAndUpdateUIUsingCurrentCache();
    }

    private void GetCorrectCacheAndUpdateUIUsingCurrentCache()
    {
        // Both caches are replaced from the singleton, dropping any local values.
        _currentMasterQualityPresetCache = GraphicsSettingScript.GetCurrent_MasterQualityPreset();
        _currentC4MasterAbstractGraphicsSettingPresetCache = GraphicsSettingScript.GetCurrent_C4MasterAbstractGraphicsSettingPreset();
        
        int masterToggleOn = (int)_currentMasterQualityPresetCache;
        // If this toggle is wired to OnMasterPresetToggleTurnOn, the call it triggers finds the
        // cache already equal to this preset and sends nothing.
        allMasterPresetToggleList[masterToggleOn].isOn = true;//這裡回來之後會只有把toggle拉
        Debug.Log("turn " + _currentMasterQualityPresetCache + " on");
        
        MSAAPresetSlider.value = convertMSAA_1248Enum_To_0123SliderIndex(_currentC4MasterAbstractGraphicsSettingPresetCache.MSAA);

        bool shouldLockFps = !_currentC4MasterAbstractGraphicsSettingPresetCache.shouldCap30FPS;
        lockFPSToggle.isOn = shouldLockFps;

        resolutionPresetSlider.value = (int)_currentC4MasterAbstractGraphicsSettingPresetCache.resolution;

        miscQualityPresetSlider.value = (int)_currentC4MasterAbstractGraphicsSettingPresetCache.miscQualityPreset;

        // Custom controls can be edited only under the Custom preset; otherwise they are locked
        // and covered by the black block.
        bool isCustomMasterQualityPreset = _currentMasterQualityPresetCache == C4_GraphicsSettingForPlayer.MasterQualityPreset.Custom;
        resolutionPresetSlider.interactable = isCustomMasterQualityPreset;
        MSAAPresetSlider.interactable = isCustomMasterQualityPreset;
        lockFPSToggle.interactable = isCustomMasterQualityPreset;
        miscQualityPresetSlider.interactable = isCustomMasterQualityPreset;
        customPresetAreablackBlock.enabled = !isCustomMasterQualityPreset;
    }

    /// <summary>
    /// Maps the MSAA enum to slider positions 0..3; any other enum value throws.
    /// </summary>
    private int convertMSAA_1248Enum_To_0123SliderIndex(C4_MSAA_Manager.MSAAQuality msaa)
    {
        switch (msaa)
        {
            case C4_MSAA_Manager.MSAAQuality.X8:
                return 3;
            case C4_MSAA_Manager.MSAAQuality.X4:
                return 2;
            case C4_MSAA_Manager.MSAAQuality.X2:
                return 1;
            case C4_MSAA_Manager.MSAAQuality.Off:
                return 0;
            default:
                throw new NotImplementedException(msaa.ToString());
        }
    }

    private C4_MSAA_Manager.MSAAQuality convertMSAA_0123SliderIndex_To_1248Enum(int msaaSliderIndex)
    {
        switch (msaaSliderIndex)
        {
            case 0:
                return C4_MSAA_Manager.MSAAQuality.Off;
            case 1:
                return C4_MSAA_Manager.MSAAQuality.X2;
            case 2:
                return C4_MSAA_Manager.MSAAQuality.X4;
            case 3:
                return C4_MSAA_Manager.MSAAQuality.X8;
            default:
                throw new NotImplementedException();
        }
    }
}
