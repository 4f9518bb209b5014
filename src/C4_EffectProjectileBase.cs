/*
 * Base for projectiles launched through StartNow. StartNow records the start point, targets, end
 * point and animation sequence, may spawn a visual as a child, then runs mainAction. mainAction
 * waits for the subclass's afterStartActions, ends the visual, waits selfDestroyWaitTimeAfterHit
 * seconds and destroys the projectile object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public abstract class C4_EffectProjectileBase : MonoBehaviour
{

    #region final class
    [Header("projectile visual GameObject(optional)")]
    public GameObject projectileVisual;

    protected void EndSpawnedProjectileVisualThenCleanUp()
    {
        // Acts at most once per projectile, since both mainAction and subclasses call it. With no
        // spawned visual it does nothing.
        if (!spawnedProjectileVisual || spawnedProjectileVisualCleanUpCalled)
        {
            return;
        }

        spawnedProjectileVisualCleanUpCalled = true;

        if (spawnedProjectileVisual)
        {
            C4_SequencedUnityEvent _seqUnityEvent = spawnedProjectileVisual.GetComponent<C4_SequencedUnityEvent>();
            if (_seqUnityEvent)
            {
                _seqUnityEvent.FireAll();
            }
            else
            {
                // Without the sequenced event component, this destroys the projectile's own
                // GameObject, visual child included, which also stops its running coroutines.
                DestroyImmediate(gameObject);
            }
        }
    }

    #endregion
    protected Transform startTransform;
    protected GameObject[] allTargetGOs;
    protected CB_AnimationSequence actionAnimationControl;
    protected GameObject spawnedProjectileVisual;
    protected Vector3 startPos;
    protected Vector3 actionEndPos;

    bool spawnedProjectileVisualCleanUpCalled;

    public void StartNow(Transform startTransform, GameObject[] allTargetGOs, Vector3 actionEndPos, CB_AnimationSequence newActionAnimationControl)
    {
        this.startTransform = startTransform;
        this.startPos = startTransform.position;
        this.allTargetGOs = allTargetGOs;
        this.actionEndPos = actionEndPos;
        // The end point is moved to the start's height, so the path runs along a horizontal line
        // or arches above one.
        this.actionEndPos = new Vector3(this.actionEndPos.x, this.startPos.y, this.actionEndPos.z);
        this.actionAnimationControl = newActionAnimationControl;

        if (projectileVisual)
        {
            spawnedProjectileVisual = Instantiate(projectileVisual);
            // Parented with an identity local transform so the visual sits on and follows the
            // projectile.
            spawnedProjectileVisual.transform.parent = transform;
            spawnedProjectileVisual.transform.localPosition = Vector3.zero;
            spawnedProjectileVisual.transform.localRotation = Quaternion.identity;
            spawnedProjectileVisual.transform.localScale = Vector3.one;
        }

        StartCoroutine(mainAction());
    }

    #region virtual members
    #region coroutine
    IEnumerator mainAction()
    {
        // Yielding the started coroutine waits until afterStartActions has fully finished.
        yield return StartCoroutine(afterStartActions());
        EndSpawnedProjectileVisualThenCleanUp();
        yield return new WaitForSeconds(selfDestroyWaitTimeAfterHit);
        DestroyImmediate(gameObject);
    }

    [Header("projectile clean up setting")]
    public float selfDestroyWaitTimeAfterHit = 5f;

    protected abstract IEnumerator afterStartActions();
    #endregion
    #endregion

}
