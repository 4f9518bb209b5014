/*
 * On each enable, raises a world-space threshold distance on the weapon's material from zero to a
 * target over a set duration. It then spawns a particle prefab whose shape module emits from the
 * weapon mesh, and that particle is destroyed on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class C4SwitchWeaponTriggerEffect : MonoBehaviour {
    public MeshRenderer WeaponRenderer;
    public GameObject particleGOToSpawn;
    ParticleSystem spawnedParticle;
    public float thresholdShowWeaponDuration = 0.3f;
    public float targetFinishThresholdDistance = 0.6f;

    void OnEnable() {
        Debug.Log("burst particle once");
        StartCoroutine(ThresHoldShowMesh());
    }

    IEnumerator ThresHoldShowMesh() {
        float t01 = 0f;
        var targetMaterial = WeaponRenderer.material;
        targetMaterial.SetFloat("_WorldSpaceThresholdDistance", 0);
        while(t01 <= 1f) {
            targetMaterial.SetFloat("_WorldSpaceThresholdDistance", t01 * targetFinishThresholdDistance);
            Debug.Log(t01);
            // Progress per frame is deltaTime over the duration: with 0.3 s at 60 fps that is
            // about 0.056 a step, so roughly 18 frames pass before t01 exceeds 1.
            t01 += (Time.deltaTime / thresholdShowWeaponDuration);
            yield return null;
        }
        targetMaterial.SetFloat("_WorldSpaceThresholdDistance", targetFinishThresholdDistance);
        spawnParticle();

    }

    void OnDisable() {
        if(spawnedParticle) {
            Destroy(spawnedParticle.gameObject);
        }
    }

    void spawnParticle() {
        var spawnedGO = GameObject.Instantiate(particleGOToSpawn);
        spawnedParticle = spawnedGO.GetComponent<ParticleSystem>();
        var thisShapeModule = spawnedParticle.shape;
        thisShapeModule.meshRenderer = WeaponRenderer;
    }
}
