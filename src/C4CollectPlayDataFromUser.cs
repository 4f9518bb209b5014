/*
 * Collects analytics for Unity Analytics: a per-frame score of how close the frame rate is to its
 * 30 or 60 FPS target, folded into running averages, plus hardware, graphics-setting and battle
 * records sent as custom events. Update drives recordAverageFps every frame, and scoring starts
 * once startWaitTime has passed since Start. The first scored frame snapshots the current graphics
 * preset. SendAverageFpsAndUserGraphicsSettingToUnityAnalytic later compares that snapshot with
 * the live preset and reports the averages only if they match. The two static senders use no
 * instance state, and each sender logs the dictionary it sent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class C4CollectPlayDataFromUser : CSingleton<C4CollectPlayDataFromUser>
{
    /// <summary>
    /// Fetched in Start from the graphics-setting singleton; recordAverageFps and the battle-end
    /// report read the target FPS and the live preset through it.
    /// </summary>
    private C4_GraphicsSettingForPlayer graphicsSettingScript;

    /// <summary>
    /// 30 elements, each represent "reaching target fps or not" for 1 second,
    /// e.g: target setting = 30, currant fps = 29.7 -> this second counts toward reaching target setting, add 1 to this index and store 1
    /// when index rolls back to 0, record average of these values(or percentage), add count, and update them individually
    /// </summary>
    [System.NonSerialized]
    private float[] TargetFpsReachingPercentageList_30fps = new float[30];
    /// <summary>
    /// 60 elements, each represent "reaching target fps or not" for 1 second,
    /// e.g: target setting = 60, currant fps = 59.7 -> this second counts toward reaching target setting, add 1 to this index and store 1
    /// when index rolls back to 0, record average of these values(or percentage), add count, and update them individually
    /// </summary>
    [System.NonSerialized]
    private float[] TargetFpsReachingPercentageList_60fps = new float[60];
    /// <summary>
    /// Next slot to write in the 30 FPS buffer; wraps to 0 after each full buffer of 30 frames.
    /// </summary>
    private int frameIndex_30FPS = 0;
    private int frameIndex_60FPS = 0;

    /// <summary>
    /// "每包含新統計進來的一次目標FPS，average會立刻包含這次結果去平均"
    /// </summary>
    [System.NonSerialized]
    private float averageReachingTargetFps_30 = -1f;
    /// <summary>
    /// "每包含新統計進來的一次目標FPS，average會立刻包含這次結果去平均"
    /// </summary>
    [System.NonSerialized]
    private float averageReachingTargetFps_60 = -1f;
    /// <summary>
    /// Number of full buffers already folded into averageReachingTargetFps_30, used as the weight
    /// of the old average; the 60 FPS counter works the same way.
    /// </summary>
    private int averageCountOf30FPS = 0;
    private int averageCountOf60FPS = 0;

    /// <summary>
    /// Time.time at Start; frames are scored only once startWaitTime seconds have passed after it.
    /// </summary>
    private float startRecordTime;

    /// <summary>
    /// Copy of the preset taken when recording begins; the battle-end report is dropped if the
    /// current preset differs from it.
    /// </summary>
    private C4MasterAbstractGraphicsSettingPreset abstractPresetAtStart;

    /// <summary>
    /// Seconds after Start during which no frame is scored, e.g. the default 5 leaves out the first
    /// 5 seconds.
    /// </summary>
    public float startWaitTime = 5f;

    void Start()
    {
        graphicsSettingScript = C4_GraphicsSettingForPlayer.Instance;
        startRecordTime = Time.time;
    }

    void Update()
    {
        recordAverageFps();
    }

    private void recordAverageFps()
    {
        // Frames inside the wait window return before the snapshot below, so the snapshot holds
        // the preset in force when scoring starts.
        if (Time.time-startRecordTime < startWaitTime)
        {
            return;
        }

        // The preset is copied on the first recorded frame, not in Start.
        if (!this.abstractPresetAtStart)
        {
            // Instantiate makes a separate object, so later edits to the live preset do not change
            // this snapshot.
            this.abstractPresetAtStart = Instantiate(graphicsSettingScript.GetCurrent_C4MasterAbstractGraphicsSettingPreset());
        }

        // Only targets of exactly 30 or 60 are scored; any other target leaves both buffers and
        // averages untouched for that frame.
        int targetFps = graphicsSettingScript.GetCurrentTargetFps();
        if (targetFps == 30)
        {
            //0接近1代表越遠離target
            float pseudoIntervalOfTarget_30fps = (1.0f / 30.0f) / Time.deltaTime;
            //這個值沒有大於一代表沒有達到30fps，而大於一則代表超出30fps以上
            pseudoIntervalOfTarget_30fps = Mathf.Clamp01(pseudoIntervalOfTarget_30fps);
            // Score is ideal frame time over actual frame time, clamped to 0..1: a 0.04 s frame
            // (25 FPS) scores (1/30)/0.04 ≈ 0.83, and a 0.02 s frame (50 FPS) gives 1.67, clamped
            // to 1. One score is stored per rendered frame.
            this.TargetFpsReachingPercentageList_30fps[frameIndex_30FPS] = pseudoIntervalOfTarget_30fps;

            this.frameIndex_30FPS++;
            // After 30 scored frames the buffer is full: its mean becomes one sample of the
            // running average and the index restarts at 0.
            if (frameIndex_30FPS >= this.TargetFpsReachingPercentageList_30fps.Length)
            {
                float thisCalculationAverage = 0.0f;
                foreach (var item in TargetFpsReachingPercentageList_30fps)
                {
                    thisCalculationAverage += item;
                }
                thisCalculationAverage /= TargetFpsReachingPercentageList_30fps.Length;


                // -1 marks that no buffer has completed yet, so the first mean is taken as is.
                if (averageReachingTargetFps_30 < 0)
                {
                    averageReachingTargetFps_30 = thisCalculationAverage;
                }
                else
                {
                    // Incremental mean: with 2 earlier buffers averaging 0.9 and a new mean of
                    // 0.6, (0.9 × 2 + 0.6) / 3 = 0.8.
                    int countAfterAdd = averageCountOf30FPS + 1;
                    this.averageReachingTargetFps_30 =
                            (averageReachingTargetFps_30 * (countAfterAdd - 1) + thisCalculationAverage)
                            /
                            countAfterAdd
                        ;
                }
                frameIndex_30FPS = 0;
                // Counted for the first buffer too, so after it the count is 1 and the second
                // buffer is weighted half against it.
                averageCountOf30FPS++;
            }
        }
        else if (targetFps == 60)
        {
            //0接近1代表越遠離target
            float pseudoIntervalOfTarget_60fps = (1.0f / 60.0f) / Time.deltaTime;
            //這個值沒有大於一代表沒有達到60fps，而大於一則代表超出60fps以上
            pseudoIntervalOfTarget_60fps = Mathf.Clamp01(pseudoIntervalOfTarget_60fps);
            // Same scoring as the 30 FPS branch with a 1/60 s ideal frame time, e.g. a 0.02 s
            // frame scores about 0.83.
            this.TargetFpsReachingPercentageList_60fps[frameIndex_60FPS] = pseudoIntervalOfTarget_60fps;

            this.frameIndex_60FPS++;
            // The 60-slot buffer fills after 60 scored frames; the averaging below mirrors the 30
            // FPS branch.
            if (frameIndex_60FPS >= this.TargetFpsReachingPercentageList_60fps.Length)
            {
                float thisCalculationAverage = 0.0f;
                foreach (var item in TargetFpsReachingPercentageList_60fps)
                {
                    thisCalculationAverage += item;
                }
                thisCalculationAverage /= TargetFpsReachingPercentageList_60fps.Length;

                if (averageReachingTargetFps_60 < 0)
                {
                    averageReachingTargetFps_60 = thisCalculationAverage;
                }
                else
                {
                    int countAfterAdd = averageCountOf60FPS + 1;
                    this.averageReachingTargetFps_60 =
                            (averageReachingTargetFps_60 * (countAfterAdd - 1) + thisCalculationAverage)
                            /
                            countAfterAdd
                        ;
                }
                frameIndex_60FPS = 0;
                averageCountOf60FPS++;
            }
        }
    }

    /// <summary>
    /// On Title scene first, send hardware result
    /// </summary>
    public static void SendDeviceHardwareInfoToUnityAnalytic()
    {
        // Numeric hardware values are sent as strings; the device name and model are passed as
        // SystemInfo gives them.
        Dictionary<string, object> _parametersDictionary = new Dictionary<string, object>()
        {
            { "GraphicsDeviceName", SystemInfo.graphicsDeviceName },
            { "GraphicsMemorySize", SystemInfo.graphicsMemorySize.ToString() },
            { "SystemMemorySize", SystemInfo.systemMemorySize.ToString() },
            {"GraphicsDeviceType", SystemInfo.graphicsDeviceType.ToString()},
            {"GraphicsShaderLevel", SystemInfo.graphicsShaderLevel.ToString()},
            {"DeviceModel", SystemInfo.deviceModel},
            {"ProcessorCount", SystemInfo.processorCount.ToString()},
        };
        // The result of CustomEvent is only logged; a failed send is not retried.
        AnalyticsResult analyticsResult = Analytics.CustomEvent("Title_HardwareInfoCollect", _parametersDictionary);
        Debug.Log("SendDeviceHardwareInfoToUnityAnalytic ended - result = "+ analyticsResult);
        DebugLogWholeDictionary(_parametersDictionary);
    }

    /// <summary>
    /// On Battle finish
    /// </summary>
    public void SendAverageFpsAndUserGraphicsSettingToUnityAnalytic()
    {
        // The copy is compared by its field values (as JSON), since the current preset is one
        // object whose fields change.
        if (JsonUtility.ToJson(this.abstractPresetAtStart) != JsonUtility.ToJson(this.graphicsSettingScript.GetCurrent_C4MasterAbstractGraphicsSettingPreset()))
        {
            // Only the state at this call counts: a preset changed and set back before the battle
            // ends still matches and is reported.
            Debug.Log("User changed graphics setting in battle, abort SendAverageFpsAndHardwareDataToUnityAnalytic");
            return;
        }

        // Averages are rounded to one decimal and scaled by the target: 0.87 → 9 / 10 = 0.9 → 0.9
        // × 30 = 27. A target never scored keeps -1, giving -10 / 10 × 30 = -30, or -60 for the 60
        // FPS value.
        int fpsFinalReachingPercentageAround_30 = (int)(Mathf.RoundToInt(this.averageReachingTargetFps_30 * 10.0f) / 10.0f * 30.0f);
        int fpsFinalReachingPercentageAround_60 = (int)(Mathf.RoundToInt(this.averageReachingTargetFps_60 * 10.0f) / 10.0f * 60.0f);


        Debug.Log("whenTarget30_averageFPS = " + fpsFinalReachingPercentageAround_30);
        Debug.Log("whenTarget60_averageFPS = " + fpsFinalReachingPercentageAround_60);

        // Preset fields are read from the live preset, which the check above has shown equal to
        // the snapshot.
        Dictionary<string, object> _parametersDictionary = new Dictionary<string, object>()
        {
            { "MiscQualityPreset", this.graphicsSettingScript.GetCurrent_C4MasterAbstractGraphicsSettingPreset().miscQualityPreset.ToString() },
            { "Resolution", this.graphicsSettingScript.GetCurrent_C4MasterAbstractGraphicsSettingPreset().resolution.ToString() },
            {"MSAA", this.graphicsSettingScript.GetCurrent_C4MasterAbstractGraphicsSettingPreset().MSAA.ToString()},
            {"Capped30FPS", this.graphicsSettingScript.GetCurrent_C4MasterAbstractGraphicsSettingPreset().shouldCap30FPS},
            {"whenTarget30_averageFPS", fpsFinalReachingPercentageAround_30},
            {"whenTarget60_averageFPS", fpsFinalReachingPercentageAround_60},
        };
        // Sent as BattleEnd_PerformanceDataCollect; the two FPS values go out as ints and
        // Capped30FPS as the bool itself.
        AnalyticsResult analyticsResult = Analytics.CustomEvent("BattleEnd_PerformanceDataCollect", _parametersDictionary);
        Debug.Log("SendAverageFpsAndUserGraphicsSettingToUnityAnalytic ended - result = " + analyticsResult);
        DebugLogWholeDictionary(_parametersDictionary);
    }

    /// <summary>
    /// Summarizes one finished battle: team size, mean level and how many members fall in each of
    /// the four classes, then sends it as a custom event. A unit whose first class is none of
    /// Sword, Bow, Book or Wand throws before anything is sent.
    /// </summary>
    public static void Send_StageID_WinLose_BattleRecord_ToUnityAnalytic(string stageID
        , bool isVictory
        , int finalTickCount
        , List<CB_TeamUnitData> teamAllUnitsInfoList)
    {
        int teamMemberCount = teamAllUnitsInfoList.Count;

        int sumOfLevelOfAllMember = 0;
        foreach (var teamMember in teamAllUnitsInfoList)
        {
            sumOfLevelOfAllMember += teamMember.m_level;
        }
        // Float division: levels 10, 12 and 15 give 37 / 3 ≈ 12.33; an empty list gives 0 / 0,
        // which is NaN.
        float teamAverageLevel = (float)sumOfLevelOfAllMember / teamAllUnitsInfoList.Count;

        int totalSwordUnit = 0;
        int totalWandUnit = 0;
        int totalBookUnit = 0;
        int totalBowUnit = 0;
        foreach (var teamMember in teamAllUnitsInfoList)
        {
            // Only the first entry of the unit's m_class array decides the count, so each member
            // is counted once.
            CB_Database_UnitData dbUnitData = CDatabase.getUnitData(teamMember.m_unitId);
            string[] unitClass = dbUnitData.m_class;
            switch (unitClass[0])
            {
                case "Sword":
                    totalSwordUnit++;
                    break;
                case "Bow":
                    totalBowUnit++;
                    break;
                case "Book":
                    totalBookUnit++;
                    break;
                case "Wand":
                    totalWandUnit++;
                    break;
                default:
                    throw new System.NotImplementedException("other than 4 original class appeared");
            }
        }

        Dictionary<string, object> _parametersDictionary = new Dictionary<string, object>()
        {
            { "StageID", stageID },
            { "IsVictory", isVictory},
            { "FinalTickCount", finalTickCount},
            { "TeamMemberCount", teamMemberCount},
            { "TeamAverageLevel", teamAverageLevel},
            { "SwordUnitUsed", totalSwordUnit},
            { "BowUnitUsed", totalBowUnit},
            { "BookUnitUsed", totalBookUnit},
            { "WandUnitUsed", totalWandUnit},
        };
        AnalyticsResult analyticsResult = Analytics.CustomEvent("BattleEnd_GameplayRecordCollect", _parametersDictionary);
        Debug.Log("Send_StageID_WinLose_BattleRecord_ToUnityAnalytic completed - result = " + analyticsResult);
        DebugLogWholeDictionary(_parametersDictionary);
    }

    /// <summary>
    /// Logs each entry as key-&gt;value, one line per entry.
    /// </summary>
    private static void DebugLogWholeDictionary(Dictionary<string, object> dictionary)
    {
        foreach (var item in dictionary)
        {
            Debug.Log(item.Key + "->" + item.Value);
        }
    }
}
