/*
 * Shows the unit turn order as a row of queue elements, one per unit id. GetElement creates each
 * element from a template when first needed and caches it in QueueElements. SetWorldQueue,
 * SetTurnQueue and SetSPUsing each hide every cached element first, then re-show and tween only
 * the units in their queue to local x = index × 140. SetTurnQueue and SetSPUsing leave a 40-unit
 * gap after the current unit. SetSPUsing previews a reordered queue: it copies the list, clones
 * the given unit with extra delay and runs CB_Manager.ProcessUnitQueue on the copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CBUI_UnitQueue : CSingleton<CBUI_UnitQueue>
{
    [SerializeField] GameObject UnitQueueElementTemplate;
    [SerializeField] Transform parentTranfrom;

	private List<CB_UnitObject> _unitQueue;

    /// <summary>
    /// Keyed by unit m_id; entries are never removed here, only hidden.
    /// </summary>
    public Dictionary<int, CBUI_UnitQueueElement> QueueElements = new Dictionary<int, CBUI_UnitQueueElement>();

	
    void Start()
	{
        // The template stays hidden so only instantiated copies appear; GetElement activates each
        // copy explicitly.
        UnitQueueElementTemplate.gameObject.SetActive(false);
    }

    public void SetTargetedUnit(bool targeted, int unitid)
	{
        // Ids without an element are ignored; no element is created here.
        if (QueueElements.ContainsKey(unitid))
        {
            QueueElements[unitid].SetTargetMode(targeted);
        }
    }

    public IEnumerator SetWorldQueue(CB_WorldData worldData)
	{
        _unitQueue = worldData.m_unitQueue;
        // Hiding everything first means units that left the queue stay hidden, because the loop
        // below re-enables only listed units.
        foreach(var q in QueueElements)
		{
            q.Value.gameObject.SetActive(false);
		}

        for (int i = 0; i < _unitQueue.Count; i++)
        {
            var element = GetElement(_unitQueue[i]);
            // Slot i sits at local x = i × 140, so the third unit tweens to 280 over 1.5 seconds.
            iTween.MoveTo(element.gameObject, iTween.Hash(
                "position", new Vector3(i * 140, 0, 0),
                "islocal", true,
                "time", 1.5f
            ));
            // Passes 12 − delay as sp; the element converts it back to delay / 12, so a delay of 3
            // gives 9 here and a gauge value of 0.25.
            element.SetUnitInfo(false, _unitQueue[i], 12 - _unitQueue[i].m_delay.m_delay);
            element.gameObject.SetActive(true);
            // Only the head of the queue shows the next marker.
            element.SetNext(i == 0);
        }
		yield return 0;
    }

    public IEnumerator SetTurnQueue(CB_TurnData turnData)
	{
        _unitQueue = turnData.m_worldData.m_unitQueue;

        foreach (var q in QueueElements)
        {
            q.Value.gameObject.SetActive(false);
        }

        float offset = 0;
        for (int i = 0; i < _unitQueue.Count; i++)
        {
            var element = GetElement(_unitQueue[i]);
            // The two branches differ only in the offset step. The current unit keeps its own slot
            // and every later unit moves 40 further right: with the current unit at index 1, index
            // 1 goes to 140 and index 2 to 320.
            if (_unitQueue[i].m_id == turnData.m_currentUnit.m_id)
            {
                iTween.MoveTo(element.gameObject, iTween.Hash(
                    "position", new Vector3(i * 140 + offset, 0, 0),
                    "islocal", true,
                    "time", 0.5f
                ));
                // The first argument is true here, so this element is drawn at full size.
                element.SetUnitInfo(_unitQueue[i].m_id == turnData.m_currentUnit.m_id, _unitQueue[i], 12 - _unitQueue[i].m_delay.m_delay);
                element.gameObject.SetActive(true);
                
                offset += 40;
            }
            else
            {
                iTween.MoveTo(element.gameObject, iTween.Hash(
                    "position", new Vector3(i * 140 + offset, 0, 0),
                    "islocal", true,
                    "time", 0.5f
                ));
                element.SetUnitInfo(_unitQueue[i].m_id == turnData.m_currentUnit.m_id, _unitQueue[i], 12 - _unitQueue[i].m_delay.m_delay);
                element.gameObject.SetActive(true);
            }
            element.SetNext(i == 0);
        }
        yield break;
    }

    public CBUI_UnitQueueElement GetElement(CB_UnitObject unit)
	{
        // A new element is parented under parentTranfrom with zero local position and unit scale,
        // so it starts at the row origin before any tween. A cached element is returned unchanged;
        // callers refresh its info afterwards.
        if (! QueueElements.ContainsKey(unit.m_id))
        {
            var element = Instantiate(UnitQueueElementTemplate).GetComponent<CBUI_UnitQueueElement>();
            element.transform.parent = parentTranfrom;
            element.transform.localPosition = Vector3.zero;
            element.transform.localScale = Vector3.one;
            element.gameObject.SetActive(true);
            element.SetUnitInfo(false, unit, 12 - unit.m_delay.m_delay);
            QueueElements[unit.m_id] = element;
            return element;
        }
        return QueueElements[unit.m_id];
	}

    public void SetSPUsing(CB_TurnData turnData, CB_UnitObject unit, int sp, int spUsing)
    {
        // The array is sized from m_unitQueueId but filled from m_unitQueue; List.CopyTo throws
        // ArgumentException if m_unitQueue has more entries than that.
        CB_UnitObject[] copy = new CB_UnitObject[turnData.m_worldData.m_unitQueueId.Count];
        turnData.m_worldData.m_unitQueue.CopyTo(copy);
        List<CB_UnitObject> queue = new List<CB_UnitObject>(copy);

        // Only the entry whose m_id matches is replaced, by a clone whose delay grows by spUsing;
        // for example, delay 2 with spUsing 4 calls SetToDelayTail(6). `unit` is then rebound to
        // that clone.
        for (int i = 0; i < queue.Count; i++)
        {
            if (queue[i].m_id == unit.m_id)
            {
                queue[i] = queue[i].Clone();
                queue[i].m_delay.SetToDelayTail(queue[i].m_delay.m_delay + spUsing);
                unit = queue[i];
            }
        }

        // The reordering runs on the copied list, so the positions below reflect the previewed
        // order.
        CB_Manager.ProcessUnitQueue(ref queue, false, false);


        foreach (var q in QueueElements)
        {
            q.Value.gameObject.SetActive(false);
        }

        float offset = 0;
        for (int i = 0; i < queue.Count; i++)
        {
            var element = GetElement(queue[i]);
            // Full size is chosen by turnData.m_currentUnit, not by the `unit` argument.
            element.SetUnitInfo(queue[i].m_id == turnData.m_currentUnit.m_id, queue[i], 12 - queue[i].m_delay.m_delay);
            element.gameObject.SetActive(true);
            if (queue[i].m_id != turnData.m_currentUnit.m_id)
			{
                iTween.MoveTo(element.gameObject, iTween.Hash(
                    "position", new Vector3(i * 140 + offset, 0, 0),
                    "islocal", true,
                    "time", 0.5f
                ));
            }
            else {

                

                // The current unit arcs along three points that dip 100 below the midpoint. The
                // duration is its horizontal distance / 500, so moving from x 0 to 420 takes 0.84
                // s. No tween starts when it is already in place.
                var targetPos = new Vector3(i * 140 + offset, 0, 0);
                if (element.transform.localPosition != targetPos)
                {
                    iTween.MoveTo(element.gameObject, iTween.Hash(
                        "path", new Vector3[]{
                        element.transform.localPosition,
                        (element.transform.localPosition + targetPos) *0.5f - new Vector3(0, 100, 0),
                        targetPos
                    },
                        "islocal", true,
                        "time", UnityEngine.Mathf.Abs(element.transform.localPosition.x - targetPos.x)/ 500f
                    ));
                }
                offset += 40;
            }
            element.SetNext(i == 0);
        }
    }
}
