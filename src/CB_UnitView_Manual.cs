using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turn flow for a unit driven by the player: camera and locator on turn start, action selection UI
/// during the action, gauge and hand refresh on turn end.
/// </summary>
public class CB_UnitView_Manual : CB_UnitViewBasic
{
	protected override IEnumerator OnUnitTurnStart(CB_TurnData turnData)
	{
		// The camera focus finishes before the locator appears, so the locator shows once the view
		// is centred.
		yield return CB_Coroutine.StartNewCoroutine (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine (transform.position));
		unitObject.unitView.hud.ShowLocator (true);
		yield return new WaitForSeconds (0.2f);
		// The hand is compacted (no gauge added: that comes at turn end) before the card bar is
		// rebuilt, so the hand shown has no gaps.
		CSingleton<CB_Manager>.Instance.FillGauge (unitObject.m_team, 0, true);
		CSingleton<CBUI_ActionSelection>.Instance.m_cardBar.SetCardUI (unitObject, CSingleton<CB_Manager> .Instance.GetCardsInHand (unitObject.m_team), true);
	}

	protected override IEnumerator OnAction(CB_TurnData turnData)
	{
		yield return CB_Coroutine.StartNewCoroutine (CSingleton<CBUI_ActionSelection>.Instance.ActionSelection (turnData));
	}

	protected override IEnumerator OnUnitTurnEnd(CB_TurnData turnData)
	{
		// The turn's gauge is added at its end, then the card bar is refreshed from the current hand.
		CSingleton<CB_Manager>.Instance.FillGauge (unitObject.m_team, CB_Setting.CARD_GAUGE_TURN_ENDED, true);
		CSingleton<CBUI_ActionSelection>.Instance.m_cardBar.SetCardUI (unitObject, CSingleton<CB_Manager>.Instance.GetCardsInHand (unitObject.m_team),true);
		CSingleton<CBUI_Manager>.Instance.ShowBigThumb(false);
		unitObject.unitView.hud.ShowLocator (false);
		yield break;
	}
}
