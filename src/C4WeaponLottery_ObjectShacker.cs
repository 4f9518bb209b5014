/*
 * Jitters the object around its starting local position in LateUpdate. The amplitude is a random
 * 0.03–0.06 times the tension level, so at tension 0 the object rests at its start.
 */
using UnityEngine;

public class C4WeaponLottery_ObjectShacker : C4WeaponLottery_AbstractTensionLevelVisualUser
{
    private float shackIntensity;
    private float shackIntensityTensionMultipier;

    private Vector3 originalLocalPos;

    protected override void Instance_OnTensionLevelChange(int newTensionLevel)
    {
        shackIntensityTensionMultipier = newTensionLevel;
    }

    protected override void Start()
    {
        base.Start();
        shackIntensity = Random.Range(0.01f, 0.02f) * 3f;
        originalLocalPos = transform.localPosition;
    }


    void LateUpdate()
    {
        // The z offset is always 0, and any other change to the local position is overwritten each
        // frame.
        transform.localPosition = originalLocalPos
            + new Vector3(
                Random.Range(-1f, 1f) * shackIntensity * shackIntensityTensionMultipier,
                Random.Range(-1f, 1f) * shackIntensity * shackIntensityTensionMultipier
                );
    }
}
