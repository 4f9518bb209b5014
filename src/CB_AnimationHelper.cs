/*
 * Drives one unit's Animator and the transforms around it in battle. It triggers idle, action,
 * damage, dead and move states, swaps action clips through a rebuilt override controller, mounts
 * attachments on bones, spawns hit effects and turns the unit toward targets. Coroutines register
 * a string key (usually an Animator hash written as text) in waitIDmap under a fresh id.
 * CallAnimationEvent and OnAnimationEnded remove matching keys, so callers can poll
 * IsAnimationEnded or wait in WaitAnimationEventCall. During a move, LateUpdate folds this
 * object's root-motion offset into the parent unit view. unitViewRef is fetched in Start, so most
 * methods expect Start to have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CB_AnimationHelper : MonoBehaviour
{
    /// <summary>
    /// Signature of handlers for onAnimationEventCall, which receive the same string passed to
    /// CallAnimationEvent.
    /// </summary>
    public delegate void AnimationEvent(string para);

    public event AnimationEvent onAnimationEventCall;

    private CB_UnitViewRef unitViewRef;

    /// <summary>
    /// Names of placeholder clips in the base controller that SetAction replaces with the action,
    /// weapon and action-idle clips.
    /// </summary>
    public const string ACTION_BASE_CLIP = "_anim_action_base";
    public const string ACTION_WEAPON_BASE_CLIP = "_anim_action_weaponbase";
    public const string ACTION_IDLE_BASE_CLIP = "_anim_action_actionIdle_base";

    /// <summary>
    /// Start and goal of the current PlayMove in the unit view's parent space; LateUpdate measures
    /// progress from OriginLocation.
    /// </summary>
    Vector3 TargetLocation;
    Vector3 OriginLocation;

    public Animator animator;
    public int AnimationRegisterId;
    RuntimeAnimatorController rac;

    /// <summary>
    /// Animator parameter and state hashes, computed once per instance; ACTION, DAMAGE and DEAD are
    /// also turned into decimal strings to serve as wait keys.
    /// </summary>
    [HideInInspector]
    public readonly int IDLE = Animator.StringToHash("Idle");

    [HideInInspector]
    public readonly int MOVE = Animator.StringToHash("Move");

    [HideInInspector]
    public readonly int TargetDistance = Animator.StringToHash("TargetDistance");

    [HideInInspector]
    public readonly int MovementSpeed = Animator.StringToHash("MovementSpeed");

    [HideInInspector]
    public readonly int ACTION = Animator.StringToHash("Action");
    
    [HideInInspector]
    public readonly int DAMAGE = Animator.StringToHash("Damage");
    
    [HideInInspector]
    public readonly int DEAD = Animator.StringToHash("Dead");
    
    [HideInInspector]
    public readonly int DEADLY = Animator.StringToHash("Deadly");
    
    [HideInInspector]
    public readonly int ACTION_IDLE = Animator.StringToHash("ActionIdle");

    string lastActionBaseClip = ACTION_BASE_CLIP;
    string lastActionWeaponBaseClip = ACTION_WEAPON_BASE_CLIP;
    string lastActionIdleBaseClip = ACTION_IDLE_BASE_CLIP;

    /// <summary>
    /// Editor callback on adding or resetting the component; it fills animator from the Animator
    /// this component requires on the same object.
    /// </summary>
    void Reset()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
    }

    void Awake()
    {
        // Prepares iTween on this object so the unface rotation in UnFaceTargetInternal can run.
        iTween.Init(this.gameObject);
    }
    
    [SerializeField, HideInInspector]
    //the list must has sortLength size, otherwise it will have index_out_of_bound exception
    private List<GameObject> attachmentGameObjects = new List<GameObject>(new GameObject[8]);

    /// <summary>
    /// Goal of the active move; LateUpdate keeps the unit view facing it every frame.
    /// </summary>
    private Vector3 moveTo = Vector3.zero;
    
    // Use this for initialization
    void Start()
    {
        unitViewRef = GetComponent<CB_UnitViewRef>();
    }

    /// <summary>
    /// 生命状态指示应当需求发生更改的位置 
    /// </summary>
    public void CheckDeadly()
    {
        if (unitViewRef == null)
            Debug.LogError("CheckDeadly: unitViewRef null");
        else if (unitViewRef.unitView == null)
            Debug.LogError("CheckDeadly: unitViewRef.unitView null");
        else if (unitViewRef.unitView.unitObject == null)
            Debug.LogError("CheckDeadly: unitViewRef.unitView.unitObject null");
        else
        {
            // Deadly is set when hp is at most 20% of HpMax: with HpMax 150 the cut-off is 30, so
            // hp 30 is deadly and hp 31 is not. The Play methods call this first so the flag is
            // current when the Animator picks its next transition.
            if ((unitViewRef.unitView.unitObject.m_hp <= 0.2f * unitViewRef.unitView.unitObject.GetStatus("HpMax").Int))
            {
                animator.SetBool(DEADLY, true);
            } else
            {
                animator.SetBool(DEADLY, false);
            }
        }
    }

    /// <summary>
    /// gWaitId only grows, so every wait gets a unique id; several ids may map to the same watched
    /// string.
    /// </summary>
    private int gWaitId = 0;
    private Dictionary<int, string> waitIDmap = new Dictionary<int,string>();

    public IEnumerator WaitAnimationEventCall(string para)
    {
        // Holds the caller's coroutine one frame at a time until CallAnimationEvent or
        // OnAnimationEnded removes this id's entry by matching para.
        int waitID = ++gWaitId;
        waitIDmap[waitID] = para;
        while (waitIDmap.ContainsKey(waitID))
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Stores the given clips in the fields below (a null argument keeps the earlier clip) and
    /// rebuilds the override on the base controller, so clips from earlier calls stay applied. With
    /// actionIdle false the action and weapon slots change, otherwise the action-idle slots.
    /// </summary>
    public void SetAction(AnimationClip actionClip, AnimationClip weaponActionClip, bool actionIdle)
    {
        if (!actionIdle)
        {
            if (actionClip != null)
                ActionClip = actionClip;
            if (weaponActionClip != null)
                WeaponActionClip = weaponActionClip;
        }
        else
        {
            if (actionClip != null)
                ActionClipIdle = actionClip;
            if (weaponActionClip != null)
                WeaponActionClipIdle = weaponActionClip;
        }
        RuntimeAnimatorController rac = animator.runtimeAnimatorController;
        AnimatorOverrideController aoc = rac as AnimatorOverrideController;
        // An existing override is unwrapped to its base controller so overrides do not nest one
        // inside another on repeated calls.
        if (aoc != null)
        {
            rac = aoc.runtimeAnimatorController;
        }

        AnimatorOverrideController override_aoc = new AnimatorOverrideController();
        override_aoc.runtimeAnimatorController = rac;
        if (ActionClip != null)
            override_aoc[lastActionBaseClip] = ActionClip;
        if (WeaponActionClip != null)
            override_aoc[lastActionWeaponBaseClip] = WeaponActionClip;
        if (ActionClipIdle != null)
            override_aoc[lastActionIdleBaseClip] = ActionClipIdle;

        animator.runtimeAnimatorController = override_aoc;
    }
    
    /// <summary>
    /// Replaces the controller with an empty override of the base one, dropping applied clips; the
    /// clip fields stay set, so the next SetAction reapplies them.
    /// </summary>
    public void ResetAnimator()
    {
        RuntimeAnimatorController rac = animator.runtimeAnimatorController;
        AnimatorOverrideController aoc = rac as AnimatorOverrideController;
        if (aoc != null)
        {
            rac = aoc.runtimeAnimatorController;
        }

        AnimatorOverrideController override_aoc = new AnimatorOverrideController();
        override_aoc.runtimeAnimatorController = rac;


        animator.runtimeAnimatorController = override_aoc;
    }

    /// <summary>
    /// Latest clips given to SetAction, kept between calls.
    /// </summary>
    AnimationClip ActionClip;
    AnimationClip WeaponActionClip;

    AnimationClip ActionClipIdle;
    AnimationClip WeaponActionClipIdle;
    
    /// <summary>
    /// Runs the delegate, which starts an animation, and records the key it returns under a new id,
    /// so IsAnimationEnded reports false for that key until an event removes it.
    /// </summary>
    IEnumerator WaitAnimationEnd(PlayAnimtionDelegate playAnimation)
    {
        int waitID = ++gWaitId;
        waitIDmap[waitID] = playAnimation();
        while (!waitIDmap.ContainsKey(waitID))
        {
            yield return 0;
        }
    }

    /// <summary>
    /// 等待动画完成
    /// 如果动画需要播放完，建议使用strongAnimation方式
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsAnimationEnded(string id)
    {
        // Scans every pending wait; a key with no entry, including one never registered, counts as
        // ended.
        foreach (KeyValuePair<int, string> kvp in waitIDmap) 
        {
            if (kvp.Value == id) 
            {
                return false;
            }
        }
        return true;
    }

    delegate string PlayAnimtionDelegate();
    
    /// <summary>
    /// An index beyond the list or an empty slot gives null.
    /// </summary>
    public GameObject GetAttachment(CB_HierarchyHelper.Part part)
    {
        if (((int) part) < attachmentGameObjects.Count && attachmentGameObjects[(int)part] != null)
        {
            return attachmentGameObjects[(int)part];
        }
        return null;
    }
    
    /// <summary>
    /// Clears the slot and returns the object without destroying it, so the caller takes charge of
    /// it.
    /// </summary>
    public GameObject RemoveAttachment(CB_HierarchyHelper.Part part)
    {
        if (((int)part) < attachmentGameObjects.Count && attachmentGameObjects[(int) part] != null)
        {
            GameObject tmp = attachmentGameObjects[(int) part];
            attachmentGameObjects[(int) part] = null;
            return tmp;
        }
        return null;
    }
    
    /// <summary>
    /// Instantiates the prefab on the bone for part, destroys what was there and records the new
    /// instance in the slot. Returns early if the prefab is null or the hierarchy has no transform
    /// for the part.
    /// </summary>
    public void AttachToPart(CB_HierarchyHelper.Part part, GameObject weaPrefab)
    {
        if (weaPrefab == null)
            return;
        
        Transform targetTransform = GetComponent<CB_HierarchyHelper>().getParts(part);
        if (targetTransform == null)
            return;
        
        GameObject newInstantiatedAttachment = (GameObject) Instantiate(weaPrefab);
   
        GameObject removedAttachment = null;
        removedAttachment = GetAttachment(part);

        if (newInstantiatedAttachment != null && removedAttachment != null)
        {
            // .destroy the attachments which would follow the weapon's bone move
            var removedWeaponAttachment = removedAttachment.GetComponent<CB_WeaponAttachment>();
            if (removedWeaponAttachment != null)
            {
                // moveToRoot is parented to the bone as a sibling of the attachment, so destroying
                // the attachment alone would leave it behind.
                Destroy(removedWeaponAttachment.moveToRoot);
            }
            Destroy(removedAttachment);
        }

        if (newInstantiatedAttachment != null)
        {
            var newWeaponAttachment = newInstantiatedAttachment.GetComponent<CB_WeaponAttachment>();
            if (newWeaponAttachment != null)
            {
                // Hangs moveToRoot on the bone itself with an identity local transform so it
                // follows the bone's motion.
                newWeaponAttachment.moveToRoot.transform.parent = targetTransform;
                newWeaponAttachment.moveToRoot.transform.localPosition = Vector3.zero;
                newWeaponAttachment.moveToRoot.transform.localRotation = Quaternion.identity;
                newWeaponAttachment.moveToRoot.transform.localScale = Vector3.one;
            }
            // removedAttachment now refers to the new instance, so the effect lookup below acts on
            // the new weapon.
            removedAttachment = newInstantiatedAttachment;
            attachmentGameObjects[(int) part] = removedAttachment;
         
	        newInstantiatedAttachment.transform.parent = targetTransform;
            newInstantiatedAttachment.transform.localEulerAngles = Vector3.zero;
            newInstantiatedAttachment.transform.localPosition = Vector3.zero;
            newInstantiatedAttachment.transform.localScale = Vector3.one;
        }
        // Plays the switch effect once if the attached object has a graphics controller.
        var vfx = removedAttachment.GetComponent<C4_WeaponGraphicsController>();
        if(vfx)
        {
            vfx.PlaySwitchWeaponVfxOnce();
        }
    }

    /// <summary>
    /// 播放攻击
    /// 1，播放下一个动画
    /// 2，这个效果并没有必要存到剧本中，要同步也没有要紧，大家没人发发现位移对其产生影响，因为位移也没有必要存放到剧本中去
    /// </summary>
    public IEnumerator PlayAction(AnimationClip ac, AnimationClip WeaponAnimation)
    {
        // Expected play time in seconds: a 2 s clip at Animator speed 2 gives 1 s.
        var length = ac.length / animator.speed;
        float timePlay = Time.timeSinceLevelLoad;
        
        // Applies the clips and fires the Action trigger inside WaitAnimationEnd, registering the
        // Action hash as a wait key.
        CB_Coroutine.StartNewCoroutine(WaitAnimationEnd(() =>
            {
                SetAction(ac, WeaponAnimation, false);
                PlayAction();
                return ACTION.ToString();
            }
        ));

        // First loop: wait until ac appears on layer 0, or stop if the layer reports no clips.
        while (true)
        {
            var clips = animator.GetCurrentAnimatorClipInfo(0);

            if (clips.Length == 0)
                break;

            bool anyTrue = false;
            for (int counter = 0; counter < clips.Length; counter++)
            {
                if (clips[counter].clip == ac)
                {
                    anyTrue = true;
                    break;
                }
            }

            if (anyTrue)
                break;

            yield return 0;
        }


        // Second loop: stop when ac leaves layer 0, the state is no longer Action or the expected
        // length has passed; length is recomputed each frame because animator.speed may change.
        while (true)
        {
            var anyTrue = false;
            var clips = animator.GetCurrentAnimatorClipInfo(0);
            if (clips.Length == 0)
                break;

            for (int counter = 0; counter < clips.Length; counter++)
            {
                if (clips[counter].clip == ac)
                {
                    anyTrue = true;
                }
            }

            if (!anyTrue)
                break;

            length = ac.length / animator.speed;
            if ((animator.GetCurrentAnimatorStateInfo(0).shortNameHash != ACTION || Time.timeSinceLevelLoad - timePlay >= length))
            {
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Short hash of the base layer's current state, comparable with the hash fields above.
    /// </summary>
    public int GetCurrentAnimatorState()
    {
        return animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
    }
    
    public void PlayIdle()
    {
        //we must check a unit's state together with setting animators' states
        // seems like the only place we must check unit's dead or deadly
        CheckDeadly();

        animator.SetTrigger(IDLE);
        animator.SetTrigger(IDLE);
    }
    
    public void SetActionIdle(bool actionIdle)
    {
        //we must check a unit's state together with setting animators' states
        // seems like the only place we must check unit's dead or deadly
        CheckDeadly();

        // ACTION_IDLE is a bool, so it persists until set again, unlike the triggers.
        animator.SetBool(ACTION_IDLE, actionIdle);
    }
    
    public void PlayAction()
    {
        //we must check a unit's state together with setting animators' states
        // seems like the only place we must check unit's dead or deadly
        CheckDeadly();

        animator.SetTrigger(ACTION);
    }
    
    public void PlayActionNoBlend()
    {
        //we must check a unit's state together with setting animators' states
        // seems like the only place we must check unit's dead or deadly
        CheckDeadly();

        // Play jumps straight into the Action state with no transition, unlike the trigger in
        // PlayAction.
        animator.Play(ACTION);
    }


    /// <summary>
    /// Token counter: FaceTarget hands out its value and StopUnfaceTarget bumps it, so only the
    /// newest token can start an unface.
    /// </summary>
    int faceTargetId = 0;
    
    public int FaceTarget(CB_UnitObject damanger)
    {
        // During a move the unit keeps facing its destination, so the look-at is skipped, but a
        // token is still issued.
        if (!UnitEnteredMovingState) {
            transform.LookAt(damanger.unitView.transform.position);
        }
        
        faceTargetId++;
        return faceTargetId;
    }

    public void UnFaceTarget(int id)
    {
        // A stale id does nothing. For example, if FaceTarget returns 3 and a later call returns
        // 4, then UnFaceTarget(3) is ignored.
        if (id >= faceTargetId)
        {
            StopUnfaceTarget();

            // Turns back only when not moving and Health reads Healthy; starting the coroutine by
            // name lets StopUnfaceTarget stop it by name.
            if (!UnitEnteredMovingState && unitViewRef.unitView.unitObject.GetStatus("Health").String == "Healthy")
            {
                StartCoroutine("UnFaceTargetInternal");
            }
        }
    }

    IEnumerator UnFaceTargetInternal()
    {
        //to make sure that the face target animation wont get interrupted by unface target operation
        yield return 0;
        // Holds while a Damage wait key is still registered, so the turn does not start during a
        // hit reaction.
        if(!IsAnimationEnded(DAMAGE.ToString()))
        while (!IsAnimationEnded(DAMAGE.ToString()))
        {
            yield return 0;
        }
        // Eases the local rotation back to zero over 0.5 s under a name built from the unit view,
        // which StopUnfaceTarget uses to cancel it.
        iTween.RotateTo(gameObject, iTween.Hash(
            "name", ((Component)unitViewRef.unitView).name + "_unface",
            "rotation", new Vector3(0.0f, 0.0f, 0.0f),
            "islocal", true,
            "time", 0.5f));
    }

    /// <summary>
    /// Invalidates outstanding tokens, stops a pending or running unface and snaps the local
    /// rotation to identity.
    /// </summary>
    public void StopUnfaceTarget()
    {
        this.faceTargetId++;
        StopCoroutine("UnFaceTargetInternal");
        iTween.StopByName(gameObject, ((Component)unitViewRef.unitView).name + "_unface");
        transform.localRotation = Quaternion.identity;
    }
    
    public void PlayTimeChange(int timeChange)
    {
        // The hit-effect prefab is loaded on first use and cached in hitEffect, which PlayDamage
        // and PlayDead share.
        if (hitEffect == null)
        {
            hitEffect = CAssetLoader.GetAsset<GameObject>("_effect_HitEffect");
        }
        GameObject temp_effect = (GameObject)Instantiate(hitEffect);
        CBUI_HitDamageEffect effect = temp_effect.GetComponent<CBUI_HitDamageEffect>();
        effect.SetUnitFollow(unitViewRef.unitView);
        effect.setTime(timeChange);
    }

    [HideInInspector]
    public int HitEffectCount;
    GameObject hitEffect;
    public void PlayDamage(CB_DamageInfo damage)
    {
        //we must check a unit's state together with setting animators' states
        // seems like the only place we must check unit's dead or deadly
        CheckDeadly();

        // The floating damage effect appears for any damage type except NONE.
        if (damage != null && ((EB_DamageType)damage.damage.damageType) != EB_DamageType.NONE)
        {
            if (hitEffect == null)
            {
                hitEffect = CAssetLoader.GetAsset<GameObject>("_effect_HitEffect");
            }
            GameObject temp_effect = (GameObject)Instantiate(hitEffect);
            CBUI_HitDamageEffect effect = temp_effect.GetComponent<CBUI_HitDamageEffect>();
            effect.SetUnitFollow(unitViewRef.unitView);
            effect.SetDamage(damage);
        }
        // The hit reaction runs for null damage and for the NONE, physical or magical types; other
        // types show only the effect.
        if (damage == null || (EB_DamageType)damage.damage.damageType == EB_DamageType.NONE || damage.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE || damage.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
        {
            CB_Coroutine.StartNewCoroutine(PlayDamageInternal());
        }        
    }

    IEnumerator PlayDamageInternal()
    {
        // Plays a random Hit sound when the unit has a sound board.
        if (unitViewRef.unitView.unitObject.unitData.UnitAsset.SoundBoard != null) {
            var clip = unitViewRef.unitView.unitObject.unitData.UnitAsset.SoundBoard.GetRandomClipById("Hit");
            if (clip != null) {
            	CGlobalManager.Instance.AudioManager.PlaySFX(clip);
            }
        }

        SetFace ("Damaged");
        yield return CB_Coroutine.StartNewCoroutine(WaitAnimationEnd(() =>
        {
            animator.SetTrigger(DAMAGE);
            return DAMAGE.ToString();
        }));
        
        // Waits until the Damage state is entered and then left before restoring the default face.
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("Damage"))
        {
            yield return 0;
        }
        
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("Damage"))
        {
            yield return 0;
        }

        SetFace ("Default");
    }

    /// <summary>
    /// Default restores the face; any other id overrides the face texture with that id's texture
    /// from the view asset, if one is found. Nothing happens without both a renderer and a face
    /// controller.
    /// </summary>
    private void SetFace(string targetFaceID)
    {
        if (unitViewRef.rendererComponent != null && unitViewRef.faceController != null)
        {
            if (targetFaceID == "Default")
            {
                unitViewRef.faceController.resetFace();
            } 
            else 
            {
                if (unitViewRef.UnitViewAsset != null)
                {
                    Texture originalFaceTexture2D = unitViewRef.UnitViewAsset.GetFace(targetFaceID);
                    if (originalFaceTexture2D != null)
                    {
                        unitViewRef.faceController.overrideFace(originalFaceTexture2D as Texture2D);
                    }
                }
            }
        }
    }

    public void PlayDead(CB_DamageInfo damage)
    {
        //this function is called multiple times, causing Damage motion and hit effect again and again
        if (!unitViewRef.unitView.gameObject.activeSelf) {
            // PlayDeadInternal ends by deactivating the unit view, so calls made after that return
            // here.
            return;
        }
        if (damage != null)
        {
            // Unlike PlayDamage, here the effect is spawned only for the NONE, physical and
            // magical types.
            if ((EB_DamageType)damage.damage.damageType == EB_DamageType.NONE || damage.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE || damage.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
            {
                if (hitEffect == null)
                {
                    hitEffect = CAssetLoader.GetAsset<GameObject>("_effect_HitEffect");
                }
                GameObject temp_effect = (GameObject)Instantiate(hitEffect);
                CBUI_HitDamageEffect effect = temp_effect.GetComponent<CBUI_HitDamageEffect>();
                effect.SetUnitFollow(unitViewRef.unitView);
                effect.SetDamage(damage);
            }
        
        }
        StartCoroutine(PlayDeadInternal());
    }
    
    IEnumerator PlayDeadInternal()
    {
        if (unitViewRef.unitView.unitObject.unitData.UnitAsset.SoundBoard != null) {
            var clip = unitViewRef.unitView.unitObject.unitData.UnitAsset.SoundBoard.GetRandomClipById("Hit");
            if (clip != null) {
                CGlobalManager.Instance.AudioManager.PlaySFX(clip);
            }
        }

        // Hides the unit's HUD for the rest of the death sequence.
        unitViewRef.unitView.hud.Show(false);
        


        SetFace ("Damaged");

        // Time from the start of the death sequence until the final 0.2 s tail.
        float FIXED_DURATION_OF_FULLDEAD = 1.5f; // second
        float timeBeforeDeadAnimation = Time.time;

        yield return StartCoroutine(WaitAnimationEnd(() =>
        {
            // if keep using .SetTrigger(), dead animation will be interrupted by Idle animation
            // under status, DEAD = deadly = true, so it shouldn't be true that Idle can be triggered no matter what.
            animator.Play(DEAD);
            return DEAD.ToString();
        }));
        
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("Dead"))
        {
            yield return 0;
        }

        // Pads the sequence to 1.5 s: if reaching Dead took 0.4 s, the wait is 1.1 s, then 0.2 s
        // more before the unit view is deactivated.
        float timeUsedByDeadAnimation = Time.time - timeBeforeDeadAnimation;
        yield return new WaitForSeconds(FIXED_DURATION_OF_FULLDEAD - timeUsedByDeadAnimation);
        yield return new WaitForSeconds(.2f);
        unitViewRef.unitView.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// 播放移动
    /// 1，播放下一个动画
    /// 2，这个效果并没有必要存到剧本中，要同步也没有要紧，大家没人发发现位移对其产生影响，因为位移也没有必要存放到剧本中去
    /// </summary>
    public void PlayMove()
    {
        // Fires the Move trigger; the coroutine overload below also sets the parameters that steer
        // the move.
        animator.SetTrigger(MOVE);
    }

    /// <summary>
    /// Moves the unit view to locationTo using root motion gathered in LateUpdate;
    /// UnitEnteredMovingState stops FaceTarget's look-at and unfacing for the whole move.
    /// </summary>
    public IEnumerator PlayMove(Transform unitView, Vector3 locationTo)
    {
        UnitEnteredMovingState = true;

        TargetLocation = locationTo;
        OriginLocation = unitView.localPosition;

        yield return new WaitForSeconds(.1f);
        
        // Cancels any pending unface so it cannot rotate the unit mid-move.
        StopUnfaceTarget();
        transform.localRotation = Quaternion.identity;
        unitView.LookAt(locationTo);
        
        float Length = Vector3.Distance(TargetLocation, OriginLocation);
        // Moves shorter than 0.01 end here and clear UnitEnteredMovingState.
        if (Length < 0.01f) {
            UnitEnteredMovingState = false;
            yield break;
        }
        // A large TargetDistance keeps the Animator moving until LateUpdate feeds in the real
        // remaining distance.
        animator.SetFloat(TargetDistance, 999.0f);
        animator.SetFloat(MovementSpeed, 1.0f);

        PlayMove();

        moving = true;

		moveTo = locationTo;
		moveLength = Length;

        // movebuff accumulates the root-motion position starting at the origin.
        movebuff = this.OriginLocation;

        // LateUpdate clears moving; this checks once per physics step.
        while (moving)
        {
            yield return new WaitForFixedUpdate();
        }

        // Snaps to the exact goal and clears the child's offsets once the move ends.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        unitView.transform.localPosition = locationTo;
        moving = false;
        UnitEnteredMovingState = false;
    }

    bool UnitEnteredMovingState = false;

    /// <summary>
    /// moving is set by PlayMove and cleared in LateUpdate; moveLength is the straight-line
    /// distance of the move.
    /// </summary>
    bool moving;
	float moveLength;
    Vector3 movebuff;
    
	public void LateUpdate(){
		
		if (unitViewRef.unitView != null)
		{
            //內部物件的位移，最多只能將位置往外推到跟範圍一樣遠，不然很容易會把怪物推出場景外
            if (transform.localPosition.magnitude > unitViewRef.unitView.unitObject.m_radius.unityUnit * 0.5f) {
                // With m_radius of 2 units the offset is capped at 1, so an offset of (3,0,4)
                // becomes (0.6,0,0.8).
                transform.localPosition = transform.localPosition.normalized * (unitViewRef.unitView.unitObject.m_radius.unityUnit * 0.5f);
            }
		}

		if(moving){
            unitViewRef.unitView.transform.LookAt(moveTo);
            // Root motion moved this child; its offset is rotated into the parent's space, added
            // to movebuff and then zeroed so it is counted once.
            movebuff += unitViewRef.unitView.transform.localRotation * transform.localPosition;
            transform.localPosition = Vector3.zero;

            float current = Vector3.Distance(movebuff, OriginLocation);
            // The remaining distance steers the Animator, and MovementSpeed eases toward 0.6 near
            // the goal: 1.5 left gives min(1, 2.0) = 1, 0.3 left gives 0.8, and 0.1 left gives
            // 0.6.
            animator.SetFloat(TargetDistance, moveLength - current);
            animator.SetFloat(MovementSpeed, Mathf.Min(1, Mathf.Abs(moveLength - current - 0.1f) + 0.6f));
            // The visible unit view trails movebuff, closing a 20·deltaTime share of the gap each
            // frame.
            unitViewRef.unitView.transform.localPosition = Vector3.Lerp(unitViewRef.unitView.transform.localPosition, movebuff, 20f * Time.deltaTime);
			if(current >= moveLength){
				moving = false;
			}

			// localPosition was zeroed above, so this ends the move once less than 0.1 remains.
			if (moveLength - current  < 0.1 && transform.localPosition == Vector3.zero)
			{
				moving = false;	
			}
		}
	}

    /// <summary>
    /// Forwards the event to subscribers, then clears every wait whose key equals the parameter,
    /// releasing all matching waiters at once.
    /// </summary>
    public void CallAnimationEvent(string parameter)
    {
        if (onAnimationEventCall != null)
            onAnimationEventCall(parameter);
        
        // Ids are collected first because a Dictionary cannot be changed while it is being
        // enumerated.
        List<int> removeIds = new List<int>();
        foreach (KeyValuePair<int, string> kvp in waitIDmap)
        {
            if (kvp.Value == parameter)
            {
                removeIds.Add(kvp.Key);
            }
        }

        for (int counter = 0; counter < removeIds.Count; counter++)
        {
            waitIDmap.Remove(removeIds[counter]);
        }
    }

    /// <summary>
    /// Unlike CallAnimationEvent, this removes only the first entry matching the hash string, so
    /// waits sharing a key are released one per call.
    /// </summary>
    public void OnAnimationEnded(string shortHash)
    {
		string para = shortHash.ToString ();
        List<int> removeIds = new List<int>();
        foreach (KeyValuePair<int, string> kvp in waitIDmap)
        {
            if (kvp.Value == para)
            {
                removeIds.Add(kvp.Key);
				break;
            }
        }

        for (int counter = 0; counter < removeIds.Count; counter++)
        {
            waitIDmap.Remove(removeIds[counter]);
        }
    }
}
