using UnityEngine;

/// <summary>
/// Placeholder component: removes only itself on Start, leaving its GameObject in place.
/// </summary>
public class CDebugConsole : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Destroy(this);
	}
}
