/// <summary>
/// Exposes the acting unit and its targets, each in before and after snapshots, along with the turn
/// data, the action node and the current time phase. It also offers calls to set the phase and to
/// play a unit's damage animation.
/// </summary>
public interface IB_AnimationSequenceDriver
{
    int UnitId { get; }

    CB_UnitObject UnitBefore { get; }

    CB_UnitObject UnitAfter { get; }

    System.Collections.Generic.List<int> TargetIds { get; }

    System.Collections.Generic.List<CB_UnitObject> TargetsBefore { get; }

    System.Collections.Generic.List<CB_UnitObject> TargetsAfter { get; }

    CB_ActionNode ActionNode { get; }

    CB_TurnData BeforeTurnData { get; }

    CB_TurnData AfterTurnData { get; }

    string TimePhaseNow { get; }

    void SetTimePhase(string timephase);

    void PlayUnitDamageAnimation(CB_UnitObject unit, bool showDamageNumber);
}
