/*
 * Replaces a used skill card in the team's hand. Before one of the unit's own skill actions it
 * records where that card sits in the team's hand. After the action it calls ReplaceCardInHard on
 * that slot, refreshes the card bar and reports itself triggered. Attaching from a skill action
 * records the slot the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;

//当前手牌如果在主角手牌里，则摸一张牌，这个建议放到卡牌，而不是放到英雄身上。

public class CB_Buff_DrawCardOfUsed : CB_Buff_General
{
    /// <summary>
    /// -1 means no slot is recorded; the after-action step acts only on a non-negative index.
    /// </summary>
    private int handindex = -1;

    public override string GetBuffClassName()
    {
        return "DrawCardOfUsed";
    }

    protected override void OnAttach()
    {
        base.OnAttach();

        if(ActionNode != null && ActionNode.actionContainer.m_actionData.m_category == CB_ActionData.EActionCategory.SKILL)
        {
            handindex = CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus[unitObject.m_team].m_cardInHand.IndexOf(ActionNode.actionContainer.m_id);
        }
    }
    protected override IEnumerator OnBeforeSelfAction(CB_ActionNode actionNode)
    {
        // Steps through the base hook's enumerator and re-yields each item, so the base behaviour
        // finishes before the slot is looked up.
        IEnumerator baseAction = CB_Coroutine.StartSeamlessCoroutine(base.OnBeforeSelfAction(actionNode));
        while (baseAction.MoveNext())
        {
            yield return baseAction.Current;
        }
        if (actionNode.actionContainer.m_actionData.m_category == CB_ActionData.EActionCategory.SKILL)
        {
            handindex = CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus[unitObject.m_team].m_cardInHand.IndexOf(actionNode.actionContainer.m_id);
        }
    }

    protected override IEnumerator OnAfterSelfAction(CB_ActionNode actionNode)
    {
        IEnumerator baseAction = CB_Coroutine.StartSeamlessCoroutine(base.OnAfterSelfAction(actionNode));
        while (baseAction.MoveNext())
        {
            yield return baseAction.Current;
        }
        if (actionNode.actionContainer.m_actionData.m_category == CB_ActionData.EActionCategory.SKILL)
        {
            if(handindex >= 0)
            {
                CSingleton<CB_Manager>.Instance.ReplaceCardInHard(unitObject.m_team, handindex);
                CSingleton<CBUI_CardBar>.Instance.ReFresh();

                Triggered();
            }
        }
    }
}
