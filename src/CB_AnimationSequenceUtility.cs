/*
 * Static helpers that gather animation sequences from a prefab hierarchy and spawn one sequence
 * instance, either on a unit or at a grid position. Gathering walks sequence groups depth first,
 * so sub-sequences come before the object's own sequences. Both spawn methods clone the prefab's
 * object, place it, start the chosen sequence's Run coroutine with the given driver, and return
 * that component.
 */
using UnityEngine;
using System.Collections.Generic;
using CMath;

public class CB_AnimationSequenceUtility
{
    //Load All sub Sequence:
    public static CB_AnimationSequence[] LoadAnimationSequence(GameObject go)
    {
        if (go == null)
            return new CB_AnimationSequence[0];
        //Create Array:
        List<CB_AnimationSequence> animationSequences = new List<CB_AnimationSequence>();
        // Every group component on the object is visited in component order, and their
        // sub-sequences are concatenated.
        CB_AnimationSequence_SequenceGroup[] arraySeqGroup = go.GetComponents<CB_AnimationSequence_SequenceGroup>();
        for (int i = 0; i < arraySeqGroup.Length; i++)
        {
            GameObject[] subSequences = arraySeqGroup[i].m_SubSequence;
            for (int j = 0; j < subSequences.Length; j++)
            {
                animationSequences.AddRange(LoadAnimationSequence(subSequences[j]));
            }
        }

        //Add Itself:
        CB_AnimationSequence[] thisSeq = go.GetComponents<CB_AnimationSequence>();
        animationSequences.AddRange(thisSeq);

        return animationSequences.ToArray();
    }

    /// <summary>
    /// Maps a body-part enum value to a transform from the hierarchy helper. NONE and any value not
    /// listed give null, which the spawner treats as having no attachment point.
    /// </summary>
    private static Transform _getParts(CB_HierarchyHelper hh , EAA_BodyParts bodyParts)
    {
        switch (bodyParts)
        {
            case EAA_BodyParts.NONE: return null;
            case EAA_BodyParts.HEAD: return hh.getParts(CB_HierarchyHelper.Part.Head);
            case EAA_BodyParts.LEFT_HAND: return hh.getParts(CB_HierarchyHelper.Part.Hand_Left);
            case EAA_BodyParts.RIGHT_HAND: return hh.getParts(CB_HierarchyHelper.Part.Hand_Right);
        }
        return null;
    }

    public static CB_AnimationSequence SpawnSequenceAtUnit(IB_AnimationSequenceDriver driver , CB_UnitObject unit, CB_AnimationSequence prefab)
    {
        // The whole prefab object is cloned, and the sequence that is started later is found on
        // this clone.
        GameObject g = GameObject.Instantiate(prefab.gameObject);

        Transform t = null;
        if (prefab.m_bodyParts != EAA_BodyParts.NONE)
        {
            t = _getParts(unit.unitView.reference.hierarchyHelper , prefab.m_bodyParts);
        }

        //Check if is Child Position:
        if (prefab.m_ParentPosition)
        {
            //1. Default parent:
            g.transform.parent = unit.unitView.reference.animationSequenceManager.transform;
            // With a body part, the clone is reparented to that part and moved to its world
            // position, but it takes the unit's rotation rather than the part's.
            if (t != null)
            {
                g.transform.parent = t;
                g.transform.position = t.position;
                CRotation d = unit.m_rotation;
                g.transform.rotation = Quaternion.Euler(d.ToEuler());
                g.transform.localScale = Vector3.one;
            }
            else
            {
                //local:
                g.transform.localPosition = Vector3.zero;
                // Without a body part, the clone sits at the local origin of the sequence manager
                // and takes its orientation.
                g.transform.localRotation = Quaternion.identity;
                g.transform.localScale = Vector3.one;
            }
        }
        else
        {
            //Move to unit's position:
            if (t != null)
            {
                // When not parented, the clone is only placed in world space, at the body part or
                // else at the unit view, and always with the unit's rotation and unit scale.
                g.transform.position = t.position;
                CRotation d = unit.m_rotation;
                g.transform.rotation = Quaternion.Euler(d.ToEuler());
                g.transform.localScale = Vector3.one;
            }
            else
            {
                g.transform.position = unit.unitView.transform.position;
                CRotation d = unit.m_rotation;
                g.transform.rotation = Quaternion.Euler(d.ToEuler());
                g.transform.localScale = Vector3.one;
            }
        }
        // One prefab object can carry several sequence components. Only the first whose time phase
        // equals the prefab's is started and returned. If none matches, the method returns null
        // and the clone stays in the scene with nothing running.
        CB_AnimationSequence[] sequenceRoot = g.GetComponents<CB_AnimationSequence>();
        for (int i = 0; i < sequenceRoot.Length; i++)
        {
            if (sequenceRoot[i].GetTimePhase() == prefab.GetTimePhase())
            {
                CB_Coroutine.StartNewCoroutine(sequenceRoot[i].Run(driver));
                return sequenceRoot[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The clone goes to the grid position's world point with identity rotation and no parent. The
    /// first sequence component is started, with no time-phase check.
    /// </summary>
    public static CB_AnimationSequence SpawnSequenceAt(IB_AnimationSequenceDriver driver, CGridVector pos, CB_AnimationSequence prefab)
    {
        GameObject g = GameObject.Instantiate(prefab.gameObject);
        g.transform.position = pos.ToVector3();
        g.transform.rotation = Quaternion.identity;
        CB_AnimationSequence sequenceRoot = g.GetComponent<CB_AnimationSequence>();
        CB_Coroutine.StartNewCoroutine(sequenceRoot.Run(driver));
        return sequenceRoot;
    }
}
