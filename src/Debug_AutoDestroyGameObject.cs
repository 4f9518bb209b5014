/*
 * Destroys its GameObject after counting whole one-second waits up to destroyAfterSeconds, so 2.5
 * rounds up to three waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Debug_AutoDestroyGameObject : MonoBehaviour
{
	public float destroyAfterSeconds = 5;
	IEnumerator Start()
	{
		float time = 0;
		while (time < destroyAfterSeconds)
		{
			time++;
			yield return new WaitForSeconds(1);
		}
		
		DestroyImmediate(gameObject);
	}
}
