using UnityEngine;

/// <summary>
/// Reports the end of an animator state to the CB_AnimationHelper on the same object, keyed by the
/// state's short name hash as a decimal string.
/// </summary>
public class CB_AnimationHelper_StateEndHelper : StateMachineBehaviour {

	float length;
	float timeStart;
	int call;
	int g_id;

	public CB_AnimationHelper_StateEndHelper() {}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		timeStart = Time.time;
		length = stateInfo.length;
		
		call++;
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		// Once call has dropped to zero or below, this behaviour does not report until the next enter.
		if (call <= 0)
		{
			return;
		}
		
		// Time-based end check; it fires once after the length elapses, lowering call.
		if (Time.time - timeStart >= length ) {
			CB_AnimationHelper comp = animator.GetComponent<CB_AnimationHelper>();
			if(comp != null){
				comp.OnAnimationEnded((string.Empty + stateInfo.shortNameHash) );
                call--;
            }else {
                // this animator doesn't have this comp
            }
		}
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if (call <= 0)
		{
			return;
		}
			CB_AnimationHelper comp = animator.GetComponent<CB_AnimationHelper>();;
			if(comp != null){
				comp.OnAnimationEnded((string.Empty + stateInfo.shortNameHash));
			}else {
                // this animator doesn't have this comp
            }

        // Lowered even when no CB_AnimationHelper is present.
        call--;
	}

}
