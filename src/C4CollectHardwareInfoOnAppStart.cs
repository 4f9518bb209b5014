using UnityEngine;

public class C4CollectHardwareInfoOnAppStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
        C4CollectPlayDataFromUser.SendDeviceHardwareInfoToUnityAnalytic();
    }

    // Update is called once per frame
    void Update () {
	
	}
}
