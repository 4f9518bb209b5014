using UnityEngine;

/// <summary>
/// Debug button that toggles each listed object on or off.
/// </summary>
public class Debug_OnOffEffectObject : MonoBehaviour {
    public GameObject[] allTargets;
    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        
    }
    void OnGUI() {
        // The button sits at fixed pixel coordinates, so it can be offscreen on small displays.
        if(GUI.Button(new Rect(600, 600, 100, 50), "On/Off effect")) {
            foreach(GameObject thisGO in allTargets) {
                thisGO.SetActive(!thisGO.activeSelf);
            }
        }
    }
}
