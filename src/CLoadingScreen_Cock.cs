/*
 * Places the object by screen aspect: x is 6.5 at 16:9 or wider, and about 4.9 at 4:3.
 */
using UnityEngine;

public class CLoadingScreen_Cock : MonoBehaviour {

    void Start()
    {
        
    }

    void Update()
    {
        transform.localPosition = Vector3.Lerp(new Vector3(0, -4.25f,8), new Vector3(6.5f, -4.25f, 8), 
            (float)Screen.width / (float)Screen.height / 1.7777778f); // HACK: 16:9
    }
}
