/*
 * Bobs the object along its local z between 0.125 and 0.075, once every π/10 seconds.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CB_ANVComponent_ActionLineSet_Arrow : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {
        float deltalength = Mathf.Sin(10 * Time.timeSinceLevelLoad % Mathf.PI);
        transform.localPosition = new Vector3(0,0,0.125f - 0.05f * deltalength);
    }
}
