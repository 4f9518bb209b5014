/*
 * Sets up a unit's view from its status data and plays a single action as a coroutine. OnSetUp
 * attaches buffs listed under "Buff" and weapon prefabs under the weapon keys. OnSingleAction
 * first registers the action's container with the manager if its id is unknown. It then runs, in
 * order: every unit's before-any hook, the acting unit's before-self hook, the action, a unit
 * queue pass, the after-self hook, every unit's after-any hook, and the UI queue refresh. OnAction
 * yields nothing.
 */
using System.Collections;
using IxriTro.Discription.Standard;
using UnityEngine;

public abstract class CB_UnitViewBasic : CB_UnitView
{
    protected override void OnSetUp(BehaviourType behaviourType, CSON param)
    {
        if (unitObject.m_status.ContainsKey("Buff"))
        {
            var buffsJson = unitObject.m_status.GetArray("Buff");

            for (int i = 0; i < buffsJson.Count; i++)
            {
                var singleBuff = buffsJson[i].Object;
                var singleBuffData = CActionReader.ReadBuffDescData(singleBuff);
                if (!string.IsNullOrEmpty(singleBuffData.type))
                {
                    var clone = singleBuffData.param.Clone();
                    // The unit is passed as both the buff's target and its source.
                    unitObject.AttachBuff(unitObject, singleBuffData.type, clone);
                }
            }
        }
        if (unitObject.m_status.ContainsKey("WeaponR"))
        {
            GameObject weapon = unitObject.m_status.GetAsset<GameObject>("WeaponR");
            reference.animationHelper.AttachToPart(CB_HierarchyHelper.Part.Weapon_R, weapon);
            // The animator is reset after each attachment, so a unit with both WeaponR and WeaponL
            // has it reset twice.
            reference.animationHelper.ResetAnimator();
        }
        if (unitObject.m_status.ContainsKey("WeaponL"))
        {
            GameObject weapon = unitObject.m_status.GetAsset<GameObject>("WeaponL");
            reference.animationHelper.AttachToPart(CB_HierarchyHelper.Part.Weapon_L, weapon);
            reference.animationHelper.ResetAnimator();
        }
        if (unitObject.m_status.ContainsKey("Weapon"))
        {
            GameObject weapon = unitObject.m_status.GetAsset<GameObject>("Weapon");
            // A plain "Weapon" entry goes on Mesh_Root rather than on a hand part.
            reference.animationHelper.AttachToPart(CB_HierarchyHelper.Part.Mesh_Root, weapon);
            reference.animationHelper.ResetAnimator();
        }
    }

    public override IEnumerator OnSingleAction(CB_TurnData turnData, int index)
    {
        var an = turnData.m_actions[index];

        // An unregistered container gets a fresh global id before it is stored, so the manager's
        // map is keyed by the new id and the old one is dropped.
        if (!CB_Manager.Instance.m_actionContainers.ContainsKey(an.actionContainer.m_id))
        {
            an.actionContainer.m_id = CGlobalID.Get();
            CB_Manager.Instance.m_actionContainers[an.actionContainer.m_id] = an.actionContainer;
        }

        var allunits = CB_Manager.Instance.TrueWorldData.m_allUnits;
        foreach (var unit in allunits)
        {
            // Each unit's routine is stepped to its end before the next unit's starts, and its
            // yielded values pass straight to the caller.
            var beforeAnyRoutine = CB_Coroutine.StartSeamlessCoroutine(unit.Value.OnBeforeAnyUnitAction(unitObject, an));
            while (beforeAnyRoutine.MoveNext())
            {
                yield return beforeAnyRoutine.Current;
            }
        }

        var beforeSelfRoutine = CB_Coroutine.StartSeamlessCoroutine(unitObject.OnBeforeSelfAction(an));
        while (beforeSelfRoutine.MoveNext())
        {
            yield return beforeSelfRoutine.Current;
        }

        var actionRoutine = CB_Coroutine.StartSeamlessCoroutine(an.actionContainer.m_actionData.m_action.Action(unitObject, an));
        while (actionRoutine.MoveNext())
        {
            yield return actionRoutine.Current;
        }

        // Queue processing sits between the action and the after hooks, so those hooks run only
        // once it has finished.
        var unitQueue = turnData.m_worldData.m_unitQueue;
        CB_Manager.ProcessUnitQueue(ref unitQueue, false, true);

        var afterSelfRoutine = CB_Coroutine.StartSeamlessCoroutine(unitObject.OnAfterSelfAction(an));
        while (afterSelfRoutine.MoveNext())
        {
            yield return afterSelfRoutine.Current;
        }

        foreach (var unit in allunits)
        {
            var afterAnyRoutine = CB_Coroutine.StartSeamlessCoroutine(unit.Value.OnAfterAnyUnitAction(unitObject, an));
            while (afterAnyRoutine.MoveNext())
            {
                yield return afterAnyRoutine.Current;
            }
        }

        // The UI queue is refreshed last, after every after-any hook has finished.
        var queueRoutine = CB_Coroutine.StartSeamlessCoroutine(CBUI_UnitQueue.Instance.SetTurnQueue(turnData));
        while (queueRoutine.MoveNext())
        {
            yield return queueRoutine.Current;
        }
    }
    protected override IEnumerator OnAction(CB_TurnData turnData)
    {
        // Ends at once without yielding anything.
        yield break;
    }
}
