/*
 * Plays character voice lines at set delays after an animation sequence event fires.
 * CharCVPlayTiming holds one delay, voice ID and force-stop flag, plus a played mark.
 * C4PlayCharCVOnTargetTiming adds a coroutine to the sequence's m_runEvent. The coroutine rolls
 * playChance once per due entry, marks the entry played, and ends when no unplayed entry is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[System.Serializable]
public class CharCVPlayTiming
{
    [HorizontalGroup("G")]
    public float time;
    [ValueDropdown("AllIds")]
    [HorizontalGroup("G"), BoxGroup("G/Left", false), HideLabel]
    public string CVId;
    public bool canForceStopCurrentPlayingCV;

    /// <summary>
    /// Not serialized, and only SetAlreadyPlayed changes it, so once marked an entry stays played.
    /// </summary>
    private bool _isPlayed = false;

    public void SetAlreadyPlayed()
    {
        _isPlayed = true;
    }

    public bool GetAlreadyPlayed()
    {
        return _isPlayed;
    }

    public static string[] AllIds
    {
        get
        {
            return CB_UnitSoundboard.SoundboardData.AllIds;
        }
    }
}

[RequireComponent(typeof(CB_AnimationSequence))]
public class C4PlayCharCVOnTargetTiming : MonoBehaviour
{
    [SerializeField, HideInInspector]
    private CB_AnimationSequence animationSequenceScript;

    public List<CharCVPlayTiming> list;
    [Range(0f, 1f)]
    public float playChance = 0.33f;

    private CB_UnitSoundboard soundBoard;
    private CB_UnitView unitView;
    private float timeStart;

    /// <summary>
    /// Editor-time lookup that stores the required CB_AnimationSequence in a hidden serialized
    /// field, so OnEnable can use it at runtime.
    /// </summary>
    void OnValidate()
    {
        if (!animationSequenceScript)
        {
            animationSequenceScript = GetComponent<CB_AnimationSequence>();
        }
    }

    private void OnEnable()
    {
        // The handler is added again on every enable.
        animationSequenceScript.m_runEvent.Add(ActionOnEventTrigger);
    }
    
    IEnumerator ActionOnEventTrigger(IB_AnimationSequenceDriver actionAniamtion){
        Debug.Log("Trigger CV!");
        this.timeStart = Time.time;
        this.unitView = this.animationSequenceScript.UnitAfter.unitView;
        var unitData= this.animationSequenceScript.UnitAfter.unitData;
        if (unitData != null)
        {
            var unitAsset = unitData.UnitAsset;
            if (unitAsset != null)
            {
                this.soundBoard = unitAsset.SoundBoard;
            }
        }

        // Without a soundboard or unit view the component disables itself and plays nothing.
        if (!soundBoard || !unitView)
        {
            this.enabled = false;
            yield break;
        }

        while (true)
        {
            float currentTime = Time.time;

            for (int i = 0; i < list.Count; i++)
            {
                // Each entry past its time that has not been played yet rolls a voice chance once.
                if (!list[i].GetAlreadyPlayed() && currentTime - timeStart > list[i].time)
                {
                    // With the default 0.33, about one due entry in three plays; every due entry
                    // is marked played either way, so a missed roll is not retried.
                    if (Random.value <= playChance)
                    {
                        this.unitView.PlayRandomVoiceByID(list[i].CVId, list[i].canForceStopCurrentPlayingCV);
                    }
                    list[i].SetAlreadyPlayed();
                }
            }

            bool isUnplayedCVRemain = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].GetAlreadyPlayed())
                {
                    isUnplayedCVRemain |= true;
                }
            }
            // Ends once every entry is marked; otherwise it waits one frame and checks again.
            if (!isUnplayedCVRemain)
            {
                yield break;
            }
            yield return null;
        }
    }
}
