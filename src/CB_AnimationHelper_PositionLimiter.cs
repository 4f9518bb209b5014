/*
 * State-machine behaviour that logs "Moving" on every state move, then calls the base handler.
 */
using UnityEngine;

public class CB_AnimationHelper_PositionLimiter : StateMachineBehaviour
{

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log("Moving");
        base.OnStateMove(animator, stateInfo, layerIndex);
    }
}
