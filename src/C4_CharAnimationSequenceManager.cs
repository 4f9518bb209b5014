/*
 * Pins this object to its parent's origin, unrotated at unit scale, whenever inspector values
 * validate.
 */
using UnityEngine;

using Sirenix.OdinInspector;

public class C4_CharAnimationSequenceManager : MonoBehaviour {

    void OnValidate ()
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
