/*
 * Cross-fades a renderer's material through an array of textures. A blend factor climbs from 0 to
 * 1 over secondsToSwitchOneTexture, and on each wrap the incoming texture becomes _MainTex while
 * the next one in the array, cycling, becomes _SecondAlphaAddTex.
 */
using UnityEngine;

public class AnimBlendSpriteSheetTest : MonoBehaviour 
{

    public Material target;

    public Texture2D[] allSpriteSequences;



    float blendFactor;
    // Use this for initialization
    void Start () {
	
	}

    [Range(0,2)]
    public float secondsToSwitchOneTexture = 1;
    int currentSpriteSequenceID = 100;//just an init value for wrap around reset
    // Update is called once per frame
    void Update () 
	{
        if (!target)
        {
            target = GetComponent<Renderer>().material;
        }

        blendFactor += Time.deltaTime/Mathf.Max(secondsToSwitchOneTexture,0.01f);

        if (blendFactor > 1)
        {
            // Keeps the overshoot, so 1.2 becomes 0.2 rather than restarting at 0. The Max above
            // stops a zero duration from dividing by zero.
            blendFactor %= 1;
			target.SetTexture("_MainTex",allSpriteSequences[currentSpriteSequenceID%allSpriteSequences.Length]);
			currentSpriteSequenceID ++;
			target.SetTexture("_SecondAlphaAddTex",allSpriteSequences[currentSpriteSequenceID%allSpriteSequences.Length]);
		}
        target.SetFloat("_MainTexIntensity", (1-blendFactor));
        target.SetFloat("_SecondAlphaAddIntensity", blendFactor);
    }
}
