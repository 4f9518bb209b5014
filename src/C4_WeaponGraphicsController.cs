/*
 * Spawns a one-off particle effect shaped to the weapon's renderer when weapons switch, and
 * removes it on request or on disable. At most one spawned effect exists at a time, because
 * spawning destroys the previous one first.
 */
using System;
using UnityEngine;
using static UnityEngine.Mathf;

public class C4_WeaponGraphicsController : C4_AbstractDynamicRendererGraphicsController
{
    public GameObject spawnWeaponParticle;
    ParticleSystem spawnedParticle;

    public float thresholdShowWeaponDuration = 0.3f;
    public float targetFinishThresholdDistance = 0.6f;


    /*---monobehaviour functions---*/
    void OnDisable()
    {
        // Disabling the controller removes any spawned effect.
        StopAllSwitchWeaponVfxNow();
    }

    /*---public functions---*/



    public void PlaySwitchWeaponVfxOnce()
    {
        // Reset is called first when the renderer or outline shader reference is missing.
        if (!rendererComponent || !selectionOutlineShader)
            Reset();
        spawnParticle();
    }

    public void StopAllSwitchWeaponVfxNow()
    {
        if (spawnedParticle)
            Destroy(spawnedParticle.gameObject);
    }


    /*---private functions---*/
    void spawnParticle()
    {
        if (!spawnWeaponParticle)
        {
            Debug.LogWarning(gameObject.name + " do not have spawnWeaponParticle");
            return;
        }
        StopAllSwitchWeaponVfxNow();
        // Parented to this transform and zeroed locally; the prefab must have a ParticleSystem on
        // its root object.
        spawnedParticle = Instantiate(spawnWeaponParticle, transform).GetComponent<ParticleSystem>();
        spawnedParticle.transform.localPosition = Vector3.zero;
        ParticleSystem.ShapeModule particleShape = spawnedParticle.shape;

        // Only MeshRenderer and SkinnedMeshRenderer can drive the emission shape; any other
        // renderer logs an error and throws after the effect has already been spawned.
        if (rendererComponent is MeshRenderer)
        {
            particleShape.shapeType= ParticleSystemShapeType.MeshRenderer;
            particleShape.meshRenderer = rendererComponent as MeshRenderer;
        }
        else if (rendererComponent is SkinnedMeshRenderer)
        {
            particleShape.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
            particleShape.skinnedMeshRenderer = rendererComponent as SkinnedMeshRenderer;
        }
        else
        {
            Debug.LogError("Can't set spawn weapon particle on mesh position");
            throw new NotImplementedException("Can't set spawn weapon particle on mesh position");
        }
    }
}
