/*
 * Scales a particle system's emission over distance and its start speed by how fast the object
 * moves in world space. Speed is the distance moved since the last frame divided by
 * Time.deltaTime.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class C4WeaponLottery_PsEmitrateOverSpeed : MonoBehaviour
{
    private ParticleSystem ps;
    public float emitRateMultiplier = 0.3333f;
    public float startSpeedMultiplier = 0.333f;
    private Vector3 lastFrameWorldPos;

    // Use this for initialization
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        lastFrameWorldPos = transform.position;
    }


    // Update is called once per frame
    void Update()
    {

        // For example, moving 0.1 units in 0.02 s gives v = 5, and with the default multipliers
        // both settings become about 1.67.
        float v = Vector3.Distance(transform.position, lastFrameWorldPos) / Time.deltaTime;
        ParticleSystem.EmissionModule em = ps.emission;
        em.rateOverDistanceMultiplier = v * emitRateMultiplier;
        ParticleSystem.MainModule main = ps.main;
        main.startSpeedMultiplier = v * startSpeedMultiplier;
        lastFrameWorldPos = transform.position;
    }
}
