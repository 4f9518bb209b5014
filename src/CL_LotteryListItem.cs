/*
 * Empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class CL_LotteryListItem : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
	
	}
}
