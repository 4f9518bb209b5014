/*
 * Abstract MonoBehaviour whose coroutine animates movement between two world positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class CB_ActionView_Movement : MonoBehaviour {
    public abstract IEnumerator Movement (Vector3 from, Vector3 to);
}
