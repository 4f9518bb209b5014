/*
 * Applies override requests to particle systems on this object. Each request is matched by
 * overrideID against every receiver entry, and a match can swap the renderer's shared material,
 * set the start color, or scale the lifetime multiplier. The requests come from
 * CB_AnimationSequence_MaterialColorOverrider when an effect is spawned.
 */
using UnityEngine;


public class C4EffectMaterialColorOverrideReceiver : MonoBehaviour
{
	public ParticleSystemOverrideReceiver[] allParticleOverridePackages;
    [System.Serializable]
    public class ParticleSystemOverrideReceiver
	{
		public string overrideID;
		public ParticleSystem materialOverrideTargetPS;
    }

    public void OverrideNow(ParticleSystemOverrideRequest[] allParticleOverridePackagesRequests)
    {
        foreach (var request in allParticleOverridePackagesRequests)
        {
            foreach (var item in allParticleOverridePackages)
            {
                // Matching uses exact string equality. One request can hit several entries that
                // share an ID, and an ID with no entry is ignored.
                if (request.overrideID == item.overrideID)
                {
                    if (request.shouldOverrideMaterial)
                    {
                        item.materialOverrideTargetPS.GetComponent<ParticleSystemRenderer>().sharedMaterial = request.overrideMaterial;
                    }
                    // MainModule is a struct, but its setters write through to the particle
                    // system, so assigning through this local copy takes effect.
                    var ps = item.materialOverrideTargetPS.main;

                    if (request.shouldOverrideColor)
                    {
                        ps.startColor = request.overrideColor;
                    }
                    if (request.shouldOverrideLifeTimeMultiplier)
                    {
                        Debug.Log("OriginalLife = " + ps.startLifetime);
                        Debug.Log("OriginalLifetimeMultiplier = " + ps.startLifetimeMultiplier);
                        Debug.Log("afterLifetimeMultiplierr = " + request.lifeTimeMultiplier);
                        // The multiplier compounds on the current value: applying 2 twice to a
                        // system that starts at 1 gives 4, not 2.
                        ps.startLifetimeMultiplier = ps.startLifetimeMultiplier * request.lifeTimeMultiplier;

                    }
                }
            }
        }
    }
    [System.Serializable]
    public class ParticleSystemOverrideRequest
    {
        public string overrideID;
        public bool shouldOverrideMaterial;
        public Material overrideMaterial;
        public bool shouldOverrideColor;
        public Color overrideColor;
        public bool shouldOverrideLifeTimeMultiplier;
        public float lifeTimeMultiplier;
    }
}
