/*
 * Shows an effect when its CB_AnimationSequence runs, either by activating a prepared GameObject
 * or by instantiating a copy of it, then notifies OnRun listeners with the sequence and the shown
 * object. Subclasses customise the flow through virtual hooks. EnableConditionTest decides whether
 * to show at all, ShouldDoExtraWaitCoroutineUntilSpawn and ExtraWaitCoroutineUntilSpawn can delay
 * the spawn, and DestroySelfMethod controls cleanup. Components such as the material overrider and
 * the sequence forwarder subscribe to OnRun to act on the spawned object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CB_AnimationSequence))]
public class CB_AnimationSequence_Effect : MonoBehaviour
{
    public CB_AnimationSequence m_seqence;

    [Space(10)]
    public EffectShowMethod effectShowMethod;

    public GameObject m_effectGameObject;

    [Tooltip("if use effectShowMethod == InstaniateGO, can assign a transform to define local transform property")]
    public Transform effectGOInstantiateLocalTransformOverride;
    public bool shouldUseSequenceObjectAsParent = true;

    [Tooltip("if LifeTime <= 0, will not destroy")]
    public float m_LifeTime = 5;

    public delegate void RunAction(CB_AnimationSequence sequence, GameObject spawnGO);

    public event RunAction OnRun;

    protected virtual void OnValidate()
    {
        if (!m_seqence)
        {
            m_seqence = GetComponent<CB_AnimationSequence>();
        }
    }
    // Use this for initialization
    protected virtual void OnEnable()
    {
        // Added on each enable and removed on each disable, so the handler is registered once per
        // enabled period.
        m_seqence.m_runEvent.Add(Run);
        if (effectShowMethod == EffectShowMethod.EnableGO && m_effectGameObject)
        {
            // In EnableGO mode the prepared object starts hidden, so that Run is what reveals it.
            m_effectGameObject.SetActive(false);
        }
    }

    protected virtual void OnDisable()
    {
        m_seqence.m_runEvent.Remove(Run);
    }


    IEnumerator Run(IB_AnimationSequenceDriver actionAniamtion)
    {

        if (EnableConditionTest())
        {
            if(ShouldDoExtraWaitCoroutineUntilSpawn())
            {
                // Run yields each value the returned enumerator produces, so it does not go on to
                // the spawn until that enumerator is exhausted.
                var cor = CB_Coroutine.StartSeamlessCoroutine(ExtraWaitCoroutineUntilSpawn());
                while(cor.MoveNext())
                    yield return cor.Current;
            }
            // Stays null when no effect object is assigned; OnRun listeners still fire and receive
            // null.
            GameObject spawnGO=null;
            if (m_effectGameObject) {
                switch (effectShowMethod)
                {
                    case EffectShowMethod.EnableGO:

                        m_effectGameObject.SetActive(true);
                        spawnGO = m_effectGameObject;

                        break;
                    case EffectShowMethod.InstaniateGO:

                            // The copy is parented to this object without keeping its world pose,
                            // so the local values below are relative to the sequence object;
                            // without an override, the copy sits exactly on this object.
                            if (shouldUseSequenceObjectAsParent)
                            {
                                spawnGO = GameObject.Instantiate(m_effectGameObject, transform, false);
                                if(effectGOInstantiateLocalTransformOverride)
                                {
                                    spawnGO.transform.localPosition = effectGOInstantiateLocalTransformOverride.localPosition;
                                    spawnGO.transform.localRotation = effectGOInstantiateLocalTransformOverride.localRotation;
                                    spawnGO.transform.localScale = effectGOInstantiateLocalTransformOverride.localScale;
                            }
                            else
                                {
                                    spawnGO.transform.localPosition = Vector3.zero;
                                    spawnGO.transform.localRotation = Quaternion.identity;
                                    spawnGO.transform.localScale = Vector3.one;
                            }
                            }
                            else
                            {
                                // The copy is unparented. The override's local position is added
                                // in world space, and its rotation and scale are composed onto the
                                // copy's own. For example, a localPosition of (0,1,0) places the
                                // copy one world unit above this object, whatever its rotation.
                                spawnGO = GameObject.Instantiate(m_effectGameObject, transform.position, transform.rotation);
                                if(effectGOInstantiateLocalTransformOverride)
                                {
                                    spawnGO.transform.position = spawnGO.transform.position+ effectGOInstantiateLocalTransformOverride.localPosition;
                                spawnGO.transform.rotation = spawnGO.transform.rotation* effectGOInstantiateLocalTransformOverride.localRotation;
                                spawnGO.transform.localScale = Vector3.Scale(spawnGO.transform.localScale, effectGOInstantiateLocalTransformOverride.localScale);
                            }
                        }

                        break;
                    default:
                        // Reached only for values outside the two defined modes.
                        throw new System.NotImplementedException();
                }
            }

            
            
            if (OnRun!=null)
                OnRun(m_seqence, spawnGO);
        }

        // Cleanup starts only while this object is active, since StartCoroutine cannot run on an
        // inactive GameObject.
        if (gameObject.activeInHierarchy)
            yield return StartCoroutine(DestroySelfMethod());
    }

    protected virtual IEnumerator DestroySelfMethod()
    {
        // Zero or negative lifetimes skip the wait and never destroy. With 5, the whole sequence
        // GameObject is destroyed 5 seconds after Run reaches this point, whether or not the
        // effect was shown.
        if (m_LifeTime > 0)
        {
            yield return new WaitForSeconds(m_LifeTime);
            Destroy(m_seqence.gameObject);
        }
    }


    /// <summary>
    /// Default hooks: always show the effect, with no extra wait.
    /// </summary>
    protected virtual bool EnableConditionTest()
    {
        return true;
    }
    protected virtual IEnumerator ExtraWaitCoroutineUntilSpawn()
    {
        yield break;
    }
    protected virtual bool ShouldDoExtraWaitCoroutineUntilSpawn()
    {
        return false;
    }
    public enum EffectShowMethod

    { EnableGO,InstaniateGO}
    
}
