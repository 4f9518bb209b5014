/*
 * When the sibling receiver reports that an animation sequence is ready, this component points the
 * emission shape of each listed particle system at the renderer of the sequence's resulting unit,
 * so particles are emitted from that renderer's mesh vertices. The event subscription lives only
 * while the component is enabled. If the renderer is missing or has no shared mesh, it logs an
 * error and, when the flag is set, turns off emission on every listed system.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// RequireComponent keeps the receiver on the same object, which the GetComponent calls in OnEnable
/// and OnDisable rely on.
/// </summary>
[RequireComponent(typeof(CB_AnimationSequenceReceiver))]
public class C4_SetAnimSeqUnitRendererToParticleSystem : MonoBehaviour
{
    //If it can't get sharedMesh, disable these particle system:
    public bool disableParticleSystemIfError = false;
    public List<ParticleSystem> targetParticleSystemsNeedRendererForEmissionShape;

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the handler attached at most once,
        // and only while the component is enabled.
        GetComponent<CB_AnimationSequenceReceiver>().OnAnimSeqReady += C4_SetAnimSeqUnitRendererToParticleSystem_OnAnimSeqReady;
    }

    private void OnDisable()
    {
        GetComponent<CB_AnimationSequenceReceiver>().OnAnimSeqReady -= C4_SetAnimSeqUnitRendererToParticleSystem_OnAnimSeqReady;
    }

    void C4_SetAnimSeqUnitRendererToParticleSystem_OnAnimSeqReady(CB_AnimationSequence sequence)
    {
        // The renderer comes from UnitAfter, the unit as it is once the sequence has run.
        var targetRenderer = sequence.UnitAfter.unitView.reference.rendererComponent;

        // Unity's object truthiness makes this branch catch both a null reference and a destroyed
        // renderer.
        if (!targetRenderer)
        {
            Debug.LogError("C4_SetAnimSeqUnitRendererToParticleSystem receieve null renderer target");
            disableAllParticleIfNeeded();
            return;
        }

        // A renderer with no extractable shared mesh is handled the same way as a missing
        // renderer.
        if (!targetRenderer.ExtractSharedMesh())
        {
            Debug.LogError("C4_SetAnimSeqUnitRendererToParticleSystem receieve renderer target OK, but sharedMesh is Null");
            disableAllParticleIfNeeded();
            return;
        }

        foreach (var ps in targetParticleSystemsNeedRendererForEmissionShape)
        {
            // The renderer's type selects the shape mode. A renderer that is neither skinned nor a
            // plain mesh renderer leaves that particle system unchanged.
            if (targetRenderer is SkinnedMeshRenderer)
            {
                // The shape module struct writes through to its particle system, so setting fields
                // on this local copy changes the system itself.
                var shapeModule = ps.shape;
                shapeModule.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
                shapeModule.meshShapeType = ParticleSystemMeshShapeType.Vertex;
                shapeModule.skinnedMeshRenderer = targetRenderer as SkinnedMeshRenderer;
            }
            else if (targetRenderer is MeshRenderer)
            {
                var shapeModule = ps.shape;
                shapeModule.shapeType = ParticleSystemShapeType.MeshRenderer;
                shapeModule.meshShapeType = ParticleSystemMeshShapeType.Vertex;
                shapeModule.meshRenderer = targetRenderer as MeshRenderer;
            }
        }
    }


    /// <summary>
    /// The log line runs even when the flag is off. Only emission is switched off, so particles
    /// that are already alive keep playing out.
    /// </summary>
    void disableAllParticleIfNeeded()
    {
        Debug.Log("Disable all particle now, because error exist");
        if (disableParticleSystemIfError)
        {
            foreach (var ps in targetParticleSystemsNeedRendererForEmissionShape)
            {
                var emit = ps.emission;
                emit.enabled = false;
            }
        }
    }
}
