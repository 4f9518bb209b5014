/*
 * Runs coroutines in batches ordered by a multi-part priority. Next files each enumerator under
 * its priority in Jobs, which is sorted ascending. A single driver takes the lowest key and starts
 * every enumerator in that batch at once. It waits until each enumerator has removed itself on
 * completion, then drops the batch. CB_Coroutine_Utility builds priorities from the turn's time
 * tick, an action number, a phase and a per-phase sub-action counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CB_Coroutine : CSingleton<CB_Coroutine> {
  /// <summary>
  /// Jobs.Values[0] is the smallest key. Enumerators added to this batch while it runs are started
  /// on the next pass, and the coroutines map keeps any enumerator from starting twice. A
  /// lower-priority batch queued meanwhile still waits for this one to empty.
  /// </summary>
  private IEnumerator CoroutineQueue() {
    var wotf = new WaitForEndOfFrame();
    while (true) {
      while (Jobs.Count == 0)
        yield return wotf;

      var ci = Jobs.Values[0];
      while (ci.function.Count > 0) {
        for (var j = 0; j < ci.function.Count; j++) {
          var ie = ci.function[j];
          if (!ci.coroutines.ContainsKey(ie))
            ci.coroutines[ie] = StartCoroutine(SubCoroutine(ci, ie));
        }

        if (ci.function.Count > 0)
          yield return wotf;
      }

      Jobs.Remove(ci.priority);
    }
  }

  /// <summary>
  /// Removing fun on completion is what lets the driver finish the batch.
  /// </summary>
  private IEnumerator SubCoroutine(CoroutineInfo ci, IEnumerator fun) {
    var readFun = StartSeamlessCoroutine(fun);
    while (readFun.MoveNext())
      yield return readFun.Current;

    ci.function.Remove(fun);
  }

  /// <summary>
  /// The driver starts on first use. A priority equal under Priority.Compare joins the existing
  /// batch. A new key is cloned so that later changes to the caller's array cannot disturb the
  /// sorted list.
  /// </summary>
  private void next(Priority priority, IEnumerator cor) {
    if (CoroutineQueueCoroutine == null)
      CoroutineQueueCoroutine = StartCoroutine(CoroutineQueue());

    if (Jobs.ContainsKey(priority)) {
      var index = Jobs.IndexOfKey(priority);
      if (index >= 0)
        Jobs.Values[index].function.Add(cor);
    } else {
      var ci = new CoroutineInfo();
      ci.function.Add(cor);
      ci.priority = priority.Clone();
      Jobs.Add(ci.priority, ci);
    }
  }

  public static void Next(Priority priority, IEnumerator cor) =>
      CGlobalManager.Instance.Coroutine.next(priority, cor);

  public static Coroutine StartNewCoroutine(IEnumerator cor) =>
      CGlobalManager.Instance.Coroutine.StartCoroutine(cor);

  /// <summary>
  /// Clearing the driver reference lets the next Next call start a fresh driver.
  /// </summary>
  public void KillAllCoroutine() {
    StopAllCoroutines();
    CoroutineQueueCoroutine = null;
    Jobs.Clear();
  }

  /// <summary>
  /// Steps the enumerator by hand. A yielded Coroutine or one of the listed wait instructions,
  /// matched by exact type, is run in its own coroutine, and that Coroutine is yielded so the
  /// wrapper waits for it. Null and all other values pass through unchanged.
  /// </summary>
  public static IEnumerator StartSeamlessCoroutine(IEnumerator cor) {
    while (cor.MoveNext()) {
      if (cor.Current == null) {
        yield return cor.Current;
      } else {
        var type = cor.Current.GetType();
        if (type == typeof(Coroutine) ||
            type == typeof(WaitForSeconds) ||
            type == typeof(WaitForEndOfFrame) ||
            type == typeof(WaitForSecondsRealtime) ||
            type == typeof(WaitUntil) ||
            type == typeof(WaitWhile)) {
          yield return StartNewCoroutine(SubCoroutine(cor.Current));
        } else {
          yield return cor.Current;
        }
      }
    }
  }

  private static IEnumerator SubCoroutine(object cor) {
    yield return cor;
    yield break;
  }

  public class Priority : IComparer<Priority>, IComparable<Priority> {
    /// <summary>
    /// Lexicographic comparison in which a missing entry counts as 0. Example: [3,1] and [3,1,0,0]
    /// compare equal and share one batch; [3,0,5] sorts before [3,1] because at index 1, 0 &lt; 1.
    /// </summary>
    public int Compare(Priority x, Priority y) {
      for (int max = Mathf.Max(x.prioritys.Length, y.prioritys.Length), i = 0;
           i < max;
           i += 1) {
        var num = i < x.prioritys.Length ? x.prioritys[i] : 0;
        var num2 = i < y.prioritys.Length ? y.prioritys[i] : 0;
        var num3 = num.CompareTo(num2);
        if (num3 != 0)
          return num3;
      }

      return 0;
    }

    public int CompareTo(Priority y) => Compare(this, y);

    public Priority Clone() {
      var priority = new Priority();
      priority.prioritys = new int[prioritys.Length];
      prioritys.CopyTo(priority.prioritys, 0);
      return priority;
    }

    public int[] prioritys = new int[1];
  }

  public class CoroutineInfo {
    public Priority priority;

    public Dictionary<IEnumerator, Coroutine>
    coroutines = new Dictionary<IEnumerator, Coroutine>();

    public List<IEnumerator> function = new List<IEnumerator>();
  }

  private Coroutine CoroutineQueueCoroutine;

  public SortedList<Priority, CoroutineInfo> Jobs = new SortedList<Priority, CoroutineInfo>();
}

public class CB_Coroutine_Utility {
  /// <summary>
  /// The values -1, 0 and 1 are used directly as the third priority entry. Within one tick and
  /// action, BEFORE work therefore runs first and AFTER work last.
  /// </summary>
  public enum EActionPhase {
    BEFORE = -1,

    ACTION,

    AFTER
  }

  public static int ActionNumber;

  public static CB_Coroutine_Utility.EActionPhase ActionPhase =
      CB_Coroutine_Utility.EActionPhase.BEFORE;

  private static int SubActionBefore;

  private static int SubActionAction;

  private static int SubActionAfter;

  /// <summary>
  /// Reads and writes the counter of the current ActionPhase, so each phase counts its sub-actions
  /// separately.
  /// </summary>
  public static int SubAction {
    get {
      switch (ActionPhase) {
        case EActionPhase.AFTER:
          return SubActionAfter;

        case EActionPhase.BEFORE:
          return SubActionBefore;

        default:
          return SubActionAction;
      }
    }

    set {
      switch (ActionPhase) {
        case EActionPhase.AFTER:
          SubActionAfter = value;
          break;

        case EActionPhase.BEFORE:
          SubActionBefore = value;
          break;

        default:
          SubActionAction = value;
          break;
      }
    }
  }

  public static void ResetPriority() {
    ActionNumber = 0;
    ActionPhase = EActionPhase.BEFORE;
    SubActionBefore = 0;
    SubActionAction = 0;
    SubActionAfter = 0;
  }

  public static CB_Coroutine.Priority Priority(int TickNumber,
                                               int ActionNumber,
                                               int ActionPhase,
                                               int subActionNumber) => new CB_Coroutine.Priority {
                                                 prioritys = new[] {
                                                   TickNumber,
                                                   ActionNumber,
                                                   ActionPhase,
                                                   subActionNumber
                                                 }
                                               };

  /// <summary>
  /// Example: tick 5, ActionNumber 2, phase AFTER and sub-action 0 give [5, 2, 1, 0]. Without a
  /// manager or a current turn the tick is -1, which sorts ahead of any non-negative tick.
  /// </summary>
  public static void Next(IEnumerator cor) {
    if (CSingleton<CB_Manager>.Instance != null) {
      var currentTurnData = CSingleton<CB_Manager>.Instance.m_currentTurnData;
      if (currentTurnData != null) {
        CB_Coroutine.Next(Priority(currentTurnData.m_TimeTick,
                                   ActionNumber,
                                   (int)ActionPhase,
                                   SubAction),
                          cor);
        return;
      }

      CB_Coroutine.Next(Priority(-1, ActionNumber, (int)ActionPhase, SubAction), cor);
      return;
    }

    CB_Coroutine.Next(Priority(-1, ActionNumber, (int)ActionPhase, SubAction), cor);
  }

}
