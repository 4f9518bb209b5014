/*
 * Abstract MonoBehaviour that shows and edits the setup of one action. SetUp binds the action and
 * calls OnSetUp, SetView draws it for a unit's action node, and Control hands an origin and a
 * target position plus a node to subclass code.
 */
using UnityEngine;

public abstract class CB_ActionNodeView : MonoBehaviour {

    /// <summary>
    /// Separate first-call flags let the view and the control each run their one-time init
    /// independently of the other.
    /// </summary>
    bool firstTimeSetup = true;
    bool firstTimeSetupControl = true;

    private CB_Action _action;

    public CB_Action action {
        get {
            return _action;
        }
    }
    public CB_ActionData actionInfo {
        get {
            // Reads through _action, so it throws until SetUp has been called.
            return _action.actionData;
        }
    }

    public void SetUp (CB_Action act) {
        _action = act;
        OnSetUp();
    }
    public abstract void OnSetUp ();

    public void SetView (CB_UnitObject unit, CB_ActionNode actionNode, bool showControl) {
        // On the first call InitView runs before SetViewInner; later calls go straight to
        // SetViewInner.
        if (firstTimeSetup) {
            InitView(unit, actionNode);
            firstTimeSetup = false;
        }
        SetViewInner(unit, actionNode, showControl);
    }

    public void Control (Vector3 origin, Vector3 target, CB_UnitObject unit, CB_ActionNode output_actionNode) {
        if (firstTimeSetupControl) {
            InitControl(origin, target, unit, output_actionNode);
            firstTimeSetupControl = false;
        }
        ControlInner(origin, target, unit, output_actionNode);
    }

    protected abstract void InitControl (Vector3 origin, Vector3 target, CB_UnitObject unit, CB_ActionNode output_actionNode);
    protected abstract void ControlInner (Vector3 origin, Vector3 target, CB_UnitObject unit, CB_ActionNode output_actionNode);

    protected abstract void InitView (CB_UnitObject unit, CB_ActionNode actionNode);
    protected abstract void SetViewInner (CB_UnitObject unit, CB_ActionNode actionNode, bool showControl);

    public abstract void SetLocationAvailable (bool available);
}
