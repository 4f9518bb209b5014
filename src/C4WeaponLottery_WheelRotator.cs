/*
 * Spins the object about z at a random 60–119 degrees per second in a random direction, multiplied
 * by 4 × (tension + 1).
 */
using UnityEngine;

public class C4WeaponLottery_WheelRotator : C4WeaponLottery_AbstractTensionLevelVisualUser
{
    private float rotateSpeed;
    private float rotateSpeedTensionMultipier;

    protected override void Instance_OnTensionLevelChange(int newTensionLevel)
    {
        // Level 0 gives 4, level 1 gives 8 and level 2 gives 12.
        rotateSpeedTensionMultipier = (newTensionLevel + 1) * 4;
    }

    //// Use this for initialization
    protected void Start()
    {
        base.Start();
        rotateSpeed = Random.Range(60, 120);
        rotateSpeed *= Random.value > 0.5 ? 1 : -1;
        // Applies level 0 at once, so before any tension change the wheel turns at 240–476 degrees
        // per second.
        Instance_OnTensionLevelChange(0);
    }

    void LateUpdate()
    {
        transform.Rotate(0, 0, rotateSpeed * rotateSpeedTensionMultipier * Time.deltaTime);
    }
}
