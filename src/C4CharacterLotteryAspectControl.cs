using UnityEngine;

/// <summary>
/// Shifts the top-right group sideways when the screen is narrower or wider than 16:9.
/// </summary>
public class C4CharacterLotteryAspectControl : MonoBehaviour {
    public Transform topRightGroup;
    Vector3 topRightGroupOriginalPos;
    public float topRightHorizonOffsetMul = 1f;
    // Start is called before the first frame update
    void Start() {
        // The start position is the base, so shifts never add up over frames.
        topRightGroupOriginalPos = topRightGroup.position;
    }

    // Update is called once per frame
    void Update() {
        // At 16:9 the result is 0 and the group stays put; at 4:3 it is (1.78/1.33 - 1) * 4, about
        // 1.33 units times the multiplier.
        float widthScale = (16f / 9f) / ((float)Screen.width / Screen.height);
        //do minus 1
        widthScale -= 1f;
        //convert actual to widthScale
        
        widthScale *= 4f;
        topRightGroup.position = topRightGroupOriginalPos + new Vector3(widthScale * topRightHorizonOffsetMul, 0, 0);
    }
}
