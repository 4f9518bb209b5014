/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;
using IxriTro.Discription.Standard;

public class CB_UnitView_AnimationHelper : MonoBehaviour {
    void Start() {

    }

    void Update() {

    }
}
