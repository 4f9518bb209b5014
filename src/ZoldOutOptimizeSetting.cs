/*
 * Watches the buildTarget choice and an idle timer each frame, and can pin the frame rate at 60.
 * Applying a target and entering or leaving power saving only log a warning here.
 */
using UnityEngine;

public class ZoldOutOptimizeSetting : MonoBehaviour
{
    public enum BuildTarget
    {
        HighEnd_IOS,
        JPTGS,
        MidEnd_Android,
		JustSetToHighest_TurnOnEverythingPC,
        JustSetToVeryHigh,
        JustSetToStandard,
        JustSetToFastest
    }

    /// <summary>
    /// Starts as the enum's first value, HighEnd_IOS, so the first check applies any other
    /// buildTarget. A buildTarget of HighEnd_IOS triggers nothing.
    /// </summary>
    BuildTarget currentBuildTarget;
    public BuildTarget buildTarget = BuildTarget.JustSetToHighest_TurnOnEverythingPC;
    C4_GraphicsSettingForPlayer playerGraphicsSetting;
    public bool shouldForce60FPS = false;
    public bool shouldPowerSavingIfNoInput = true;
    public float powerSavingModeTriggerIdleTime = 30f;
    float currentIdleTime = 0;
    bool isUsingPowerSavingMode = false;

    // Start is called before the first frame update
    void Start()
    {
        playerGraphicsSetting = C4_GraphicsSettingForPlayer.Instance;
        setToBuildTargetIfNeeded();
    }

    // Update is called once per frame
    void Update()
    {        
        setToBuildTargetIfNeeded();
		powerSavingModeChecking();
        if(shouldForce60FPS)
        {
            // Set every frame while the flag is on; turning the flag off leaves the last value in
            // place.
            Application.targetFrameRate = 60;
        }
    }

    void setToBuildTargetIfNeeded()
    {
        if (currentBuildTarget != buildTarget)
        {
            currentBuildTarget = buildTarget;
            SetToSpecificTargetSetting();
        }
    }

    void SetToSpecificTargetSetting()
    {
        Debug.LogWarning("legacy, do nothing now");
	}

	void powerSavingModeChecking()
	{
		// Holding the primary mouse button, or an acceleration reading with a length above 1,
		// resets the idle timer.
		if(Input.GetMouseButton(0) || Vector3.Magnitude(Input.acceleration) > 1f)
		{
			currentIdleTime = 0f;
		}

		currentIdleTime += Time.deltaTime;
		// Both mode branches only log and return; isUsingPowerSavingMode is not changed here.
		if(currentIdleTime > powerSavingModeTriggerIdleTime && isUsingPowerSavingMode == false)
		{
            Debug.LogWarning("legacy, do nothing now");
			return;
		}

		if(currentIdleTime <= powerSavingModeTriggerIdleTime && isUsingPowerSavingMode == true)
		{
            Debug.LogWarning("legacy, do nothing now");
			return;
		}
	}

}
