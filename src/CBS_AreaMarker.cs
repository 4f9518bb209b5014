/*
 * Tags a scene object with an area id; the component also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CBS_AreaMarker : MonoBehaviour
{
    public int areaId;
}
