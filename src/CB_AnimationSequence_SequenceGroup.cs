/*
 * Holds an inspector-assigned array of sub-sequence GameObjects and has no behaviour.
 */
using UnityEngine;

public class CB_AnimationSequence_SequenceGroup : MonoBehaviour
{
    public GameObject[] m_SubSequence;
}
