using UnityEngine;

/// <summary>
/// Empty.
/// </summary>
public class C4WeaponLottery_AllSpriteColorTint : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
