/*
 * Hooks a projectile spawn into the sibling animation sequence's run events while this component
 * is enabled. When run, it instantiates the projectile prefab and waits one frame. It then gathers
 * the acting unit's body-part transform, the action's end position and the targets chosen by the
 * action's area type. It passes these to the projectile's StartNow and destroys its own
 * GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxriTro.Discription.Standard;

[RequireComponent(typeof(CB_AnimationSequence))]
public class C4_SpawnEffectProjectile : MonoBehaviour {
    CB_AnimationSequence AA_General_SequenceScript;
    [Header("define what projectile prefab to spawn when triggered")]
    public C4_EffectProjectileBase projectileToSpawn;
    public CB_HierarchyHelper.Part projectileStartPos = CB_HierarchyHelper.Part.Hand_Right;
    /// <summary>
    /// OnEnable also calls Reset when the sequence reference is missing, so the lookup happens at
    /// runtime as well.
    /// </summary>
    void Reset() {
        if(!AA_General_SequenceScript) {
            AA_General_SequenceScript = GetComponent<CB_AnimationSequence>();
        }
    }

    void OnEnable() {
        if(!AA_General_SequenceScript) {
            Reset();
        }

        AA_General_SequenceScript.m_runEvent.Add(Run);
    }

    void OnDisable() {
        AA_General_SequenceScript.m_runEvent.Remove(Run);
    }

    IEnumerator Run(IB_AnimationSequenceDriver ActionAnimationData) {
        var spawnedProjectile = GameObject.Instantiate(projectileToSpawn.gameObject);
        spawnedProjectile.name = "Spawned - " + gameObject.name;
        yield return null;

        var projectileBaseScript = spawnedProjectile.GetComponent<C4_EffectProjectileBase>();

        Transform projectileStartTransform = AA_General_SequenceScript.UnitBefore.unitView.reference.hierarchyHelper.getParts(projectileStartPos);
        Vector3 projectileActionEndPos = ActionAnimationData.ActionNode.m_actionPosition.ToVector3();

        var areaInfo = CActionReader.ReadAreaInfo(AA_General_SequenceScript.ActionNode.actionContainer.m_actionData.m_param.GetObject("Area"));
        // The array is sized by the target count. SINGLE needs at least one target and fills only
        // slot 0. CIRCLE copies every target. The other area types throw NotImplementedException.
        GameObject[] allTargetGOs = new GameObject[AA_General_SequenceScript.TargetsAfter.Count];
        switch(areaInfo.areaType) {
            case CAreaInfo.EAreaType.SINGLE:
                allTargetGOs[0] = AA_General_SequenceScript.TargetsAfter[0].unitView.gameObject;
                break;

            case CAreaInfo.EAreaType.CIRCLE:
                for(int i=0;i<allTargetGOs.Length;++i) {
                    allTargetGOs[i] = AA_General_SequenceScript.TargetsAfter[i].unitView.gameObject;
                }
                break;

            case CAreaInfo.EAreaType.NONE:
                throw new NotImplementedException();
            
            case CAreaInfo.EAreaType.LINE:
                throw new NotImplementedException();

            default:
                throw new NotImplementedException();
        };
    


        projectileBaseScript.StartNow(
        
            startTransform: projectileStartTransform,
            allTargetGOs: allTargetGOs,
            actionEndPos: projectileActionEndPos,
            newActionAnimationControl: AA_General_SequenceScript);

        // The spawner removes itself once the projectile has been started; the projectile is a
        // separate object and stays.
        GameObject.Destroy(this.gameObject);
    }

}
