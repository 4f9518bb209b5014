using System;
using UnityEngine;

/// <summary>
/// A cheap light that registers itself with the vertex point light manager while enabled; the
/// manager picks which ones reach shaders.
/// </summary>
public class C4VertexPointLight : MonoBehaviour, IComparable<C4VertexPointLight>
{
    [Range(0,8f)]
    public float fullIntensityRadius;
    /// <summary>
    /// Guards against double registration, since both OnEnable and Start call AddToActiveLightList.
    /// </summary>
    bool isCurrentlyActive;


    [Range(0, 8)] 
    public float fallOffRange = 1;
    public Color color = Color.white;
    [Range(0, 8)]
    public float intensity = 1;

    [Range(0f,1)]
    public float affectDynamicCharPercentage = 0.5f;
    private void OnEnable()
    {
        this.AddToActiveLightList();
    }
    private void Start()
    {
        // Retries registration in case the manager instance did not exist yet when OnEnable ran.
        this.AddToActiveLightList();
    }

    private void AddToActiveLightList()
    {
        C4VertexPointLightManager instance = CSingleton<C4VertexPointLightManager>.Instance;

        if (instance && isCurrentlyActive == false)
        {
            instance.ActivatePointLight(this);
            isCurrentlyActive = true;
        }
    }

    private void OnDisable()
    {
        removeFromActiveLightList();
    }

    private void OnDestroy()
    {
        removeFromActiveLightList();
    }

    private void removeFromActiveLightList()
    {
        C4VertexPointLightManager instance = CSingleton<C4VertexPointLightManager>.Instance;

        if (instance && isCurrentlyActive == true)
        {
            instance.DeactivatePointLight(this);
            isCurrentlyActive = false;
        }
    }

    public bool willAffectRendering()
    {
        if (this.enabled == false)
        {
            return false;
        }

        // Contributes nothing only when both the full radius and the falloff are zero or less.
        if (this.fullIntensityRadius <= 0 && this.fallOffRange <= 0)
        {
            return false;
        }

        // Alpha is ignored; only black RGB counts as no light.
        if (this.color.r == 0 && this.color.g == 0 && this.color.b == 0)
        {
            return false;
        }

        if (this.intensity <= 0)
        {
            return false;
        }
        return true;
    }


    // The method called during sorting to compare objects
    public int CompareTo(C4VertexPointLight obj)
    {
        // Returning 1, or a positive number, indicates that this entry is greater than the other
        // Returning -1, or a negative number, indicates that the other is greater
        // If the method returns 0 then the compared objects are equal

        float thisValue = this.calculateLightImportance(this);
        float otherValue = this.calculateLightImportance(obj);

        if (thisValue > otherValue)
        {
            // Reversed ordering, so List.Sort puts the most important light first.
            return -1;
        }

        if (otherValue > thisValue)
        {
            return 1;
        }

        // If we got through all the conditions above, 
        // this entry is equal to the other
        return 0;
    }


    public float calculateLightImportance(C4VertexPointLight pointLight)
    {
        Color color = pointLight.color;

        // Color channels are already 0..1, so dividing by 255 only scales every light equally and
        // does not change the ordering.
        float colorBrightness = color.r / 255.0f + color.g / 255.0f + color.b / 255.0f;

        // Example: white, intensity 1, radius 2, falloff 2 gives (3/255) * 1 * 3 ≈ 0.035.
        return colorBrightness * pointLight.intensity * (pointLight.fullIntensityRadius + pointLight.fallOffRange/2.0f);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = this.color;
        Gizmos.DrawIcon(this.transform.position, "C4VertexPointLightGizmo.psd", true);
    }
 
}
