/*
 * Slider handler that truncates its value to an int and stores it as the maximum number of vertex
 * point lights.
 */
using UnityEngine;
using UnityEngine.UI;

public class C4_SetVertexPointLightByUI : MonoBehaviour {

    public void SetVertexPointLightCount(float pointLightCount)
    {
        CSingleton<C4VertexPointLightManager>.Instance.maximumVertexPointLightAllowed = (int)pointLightCount;
    }
}
