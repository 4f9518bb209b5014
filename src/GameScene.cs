/*
 * Small UI-facing components. One loads a scene by build index and passes the ID stored at the
 * same index to CGlobalManager.Battle.load. One keeps preset buttons as logged no-ops, one scales
 * the screen and post-process render targets, and one sets the target frame rate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class C4_LoadSceneByIndex : MonoBehaviour {
    public string[] scenesID;
    /// <summary>
    /// scenesID must follow the build scene order: sceneIndex 2 loads build scene 2 and passes
    /// scenesID[2]. An index past the end of the array throws only after the scene load has already
    /// been requested.
    /// </summary>
    public void LoadScene(int sceneIndex) {
        SceneManager.LoadScene(sceneIndex);
        string currentBattleID = scenesID[sceneIndex];
        Debug.Log("Try to load battleID: "+ currentBattleID);
        CGlobalManager.Battle.load(currentBattleID);
    }
}
/// <summary>
/// Each handler only logs a warning and changes no setting.
/// </summary>
public class C4_SetGraphicsPresetByUI : MonoBehaviour {

    public void SetToFastest() {
        Debug.LogWarning("legacy, do nothing now");
    }
    public void SetToFast() {
        Debug.LogWarning("legacy, do nothing now");
    }
    public void SetToStandard() {
        Debug.LogWarning("legacy, do nothing now");
    }
    public void SetToHigh() {
        Debug.LogWarning("legacy, do nothing now");
    }
    public void SetToVeryHigh() {
        Debug.LogWarning("legacy, do nothing now");
    }
    public void SetToHighest() {
        Debug.LogWarning("legacy, do nothing now");
    }
}

public class C4_SetResolution : MonoBehaviour {

    Resolution originalResolution;

    /// <summary>
    /// Captured once at Start, so every later scale is taken from this size and repeated calls do
    /// not compound.
    /// </summary>
    void Start() {
        originalResolution = Screen.currentResolution;
    }

    /// <summary>
    /// Values are truncated: on a 1920x1080 original, a scale of 0.666 gives 1278x719.
    /// </summary>
    public void SetResolution(float scaleToOriginal) {
        Screen.SetResolution((int)(originalResolution.width * scaleToOriginal), (int)(originalResolution.height * scaleToOriginal), true);
    }
    public void SetMainRTResolutionIfPostProcess(float scaleToScreenSize) {
        CSingleton<C4_PostProcessManager>.Instance.SetMainRTResolutionIfPostProcess(scaleToScreenSize);
    }
    public void SetMainRTCopy_ResolutionIfPostProcess(float scaleToScreenSize) {
        CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript.mainRTCopyScale = scaleToScreenSize;
    }

    /// <summary>
    /// Maps UI choices 0 to 3 to 1, 0.833, 0.666 and 0.5 of the captured size; any other value
    /// falls back to full size.
    /// </summary>
    public void SetResolution(int UIInput) {
        float scaleINput;
        switch (UIInput) {
            case 0:
                scaleINput = 1.0f;
                break;
            case 1:
                scaleINput = 0.833f;
                break;
            case 2:
                scaleINput = 0.666f;
                break;
            case 3:
                scaleINput = 0.5f;
                break;
            default:
                scaleINput = 1.0f;
                break;
        }
        this.SetResolution(scaleINput);
    }
}

public class C4_SetTargetFPS : MonoBehaviour {
    public int targetFrameRate = 60;

    /// <summary>
    /// Reassigned every frame, so while this component is enabled it replaces, at the next Update,
    /// any frame rate set elsewhere, such as by C4_GraphicsSettingForPlayer.SetFps.
    /// </summary>
    void Update() {
        Application.targetFrameRate = targetFrameRate;
    }
}
