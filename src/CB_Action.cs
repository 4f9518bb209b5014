/*
 * Abstract base for battle actions. Get maps an action type to a concrete subclass, stores the
 * action data on it and then runs that subclass's SetUp. The abstract members supply targeting,
 * effects, validity, cost, description, the node view and the action coroutine itself.
 */
using System.Collections.Generic;

public abstract class CB_Action
{
	private CB_ActionData _actionData;

	protected abstract string actionNodeViewID { get; }

	public abstract bool m_SimulationMode { get; set; }

	public abstract void SetUp();

	public abstract List<CB_UnitObject> GetTarget(CB_UnitObject self, CB_ActionNode actionNode);

	public abstract void EffectOn(CB_UnitObject self, CB_UnitObject targetUnit, CB_ActionNode actionNode);

	public abstract void EffectOnSelf(CB_UnitObject self, CB_ActionNode actionNode);

	public abstract bool Valid(CB_UnitObject self, CB_ActionNode actionNode);

	public abstract System.Collections.IEnumerator Action(CB_UnitObject self, CB_ActionNode actionNode);

	public abstract int SPCost();

	public abstract int Description(CB_UnitObject self, CB_TurnData actionNode);

	public abstract CB_ActionNodeView CreateActionNodeView();

	private static CB_Action GetActionClass(EB_ActionType actionType)
	{
		// The result starts as Wait, so any action type not listed in the switch becomes a Wait
		// action.
		CB_Action result = new CB_Action_Wait();
		switch (actionType)
		{
		case EB_ActionType.Hit:
			result = new CB_Action_Hit();
			break;
		case EB_ActionType.Channeling:
			result = new CB_Action_Channeling();
			break;
		case EB_ActionType.Move:
			result = new CB_Action_BasicMove();
			break;
		case EB_ActionType.Wait:
			result = new CB_Action_Wait();
			break;
		}
		return result;
	}

	/// <summary>
	/// 取得拿 CB_ActionInfo 的子類
	/// </summary>
	public static CB_Action Get(CB_ActionData actInfo)
	{
		// The subclass is picked from m_actionType alone; the rest of the data reaches it through
		// BaseSetUp.
		CB_Action actionClass = GetActionClass(actInfo.m_actionType);
		actionClass?.BaseSetUp(actInfo);
		return actionClass;
	}

	public void BaseSetUp(CB_ActionData actData)
	{
		// The data is stored before SetUp runs, so a subclass's SetUp can already read actionData.
		_actionData = actData;
		SetUp();
	}

	public CB_ActionData actionData => _actionData;
}
