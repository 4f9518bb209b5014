/*
 * Shows a cost value as a number, a filled circle and a rotated pointer, and switches its look
 * between a normal and a delay style and between an active and a dimmed state.
 */
using UnityEngine;

public class CB_CostView : MonoBehaviour {
	public MeshRenderer barMesh;
    public CGeo2D_Cricle circle;

	public Transform pointer;
	public SpriteRenderer pointerSpriteRenderer;

	public CUI_TextView cost;
	public SpriteRenderer BaseRender;
	public SpriteRenderer FrontRender;
	public SpriteRenderer BlackRender;

	public Material[] BarMaterial;
	public Sprite[] Base;
	public Sprite[] Front;

	public enum ColorType
	{
		Normal,
		Delay,
	}
    public SpriteRenderer DelayFlag;

	public void SetNumber(int num)
	{
        // Twelve fills the circle: num 3 gives portion 0.25, so the pointer turns to 270 degrees
        // and the text reads 3; num 12 gives portion 1 and 0 degrees.
        float portion = num / 12f;
		circle.m_fraction = 0;
		circle.m_fraction = portion;
		pointer.localEulerAngles = new Vector3(0,0,360 - 360*portion);
		cost.m_text = num.ToString();
	}


	public void SetType(ColorType color)
	{
		// The enum value indexes all three arrays, so each needs the Normal entry at index 0 and
		// the Delay entry at index 1.
		barMesh.material = BarMaterial[(int)color];
		BaseRender.sprite = Base[(int)color];
		FrontRender.sprite = Front[(int)color];
		this.DelayFlag.gameObject.SetActive (color == ColorType.Delay);
	}

	public void SetActiveMode(bool active)
	{
		// Inactive shows the black renderer and greys the text, pointer and delay flag to half
		// brightness; the base and front sprites are not tinted.
		this.BlackRender.gameObject.SetActive (!active);
		if (active) {
			cost.Color = new Color (1, 1, 1, 1);
			pointerSpriteRenderer.color = new Color (1, 1, 1, 1);
            DelayFlag.color = new Color(1, 1, 1, 1);
        } else {
			cost.Color = new Color (0.5f, 0.5f, 0.5f, 1);
			pointerSpriteRenderer.color = new Color (0.5f, 0.5f, 0.5f, 1);
            DelayFlag.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
	}
}
