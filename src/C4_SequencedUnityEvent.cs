/*
 * Invokes a list of UnityEvents in order, waiting for each entry's delay before its event. The
 * sequence runs on enable when autoplay is set, or through FireAll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class C4_SequencedUnityEvent : MonoBehaviour {
    public bool autoPlayOnEnable = false;

    [SerializeField]
    public DelayThenTriggerActions[] allDelayThenTriggerActionsDefine;
    [Serializable]
    public class DelayThenTriggerActions {
        [Tooltip("only positive value is useful, delayTime is sequenced")]
        public float sequencedWaitForSecond;
        public UnityEvent OnShouldStopEmission;
    }
    public void FireAll() {
        // Each call starts its own coroutine, so calling twice runs two overlapping sequences.
        StartCoroutine(RunAllSequencedUnityEvents());
    }
    IEnumerator RunAllSequencedUnityEvents() {
        int index = 0;
        while(index < allDelayThenTriggerActionsDefine.Length) {
            // Delays add up along the list: entries of 0.5 and 1 fire at 0.5 s and 1.5 s after the
            // start.
            yield return new WaitForSeconds(allDelayThenTriggerActionsDefine[index].sequencedWaitForSecond);
            allDelayThenTriggerActionsDefine[index].OnShouldStopEmission.Invoke();
            ++index;
        }

    }

    private void OnEnable() {
        if(autoPlayOnEnable) {
            FireAll();
        }
    }
}
