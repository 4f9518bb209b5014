/*
 * Draws a queue icon: team-colored sprites and materials, a circular gauge with a rotating
 * pointer, a blend between compact and full size, a next marker and a pulsing target tint. SetSP
 * only stores a target, and Update eases the displayed value toward it every frame, so gauge
 * changes animate instead of jumping. SetTargetMode turns the icon red. While target mode is on,
 * Update overwrites that color every frame with a pulse.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class CBUI_UnitQueueElement_Icon : MonoBehaviour
{
    [FoldoutGroup("Ref")]
    [SerializeField] private SpriteRenderer IconRenderer;

    [FoldoutGroup("Ref")]
    [SerializeField] private SpriteRenderer BaseSpriteRenderer;

    [FoldoutGroup("Ref")]
    [SerializeField] private SpriteRenderer BaseBaseSpriteRenderer;

    [FoldoutGroup("Ref")]
    [SerializeField] private CGeo2D_FlatCricle FrontCricle;

    [FoldoutGroup("Ref")]
    [SerializeField] private MeshRenderer FrontCricleMR;

    [FoldoutGroup("Ref")]
    [SerializeField] private SpriteRenderer ArrowLeft;

    [FoldoutGroup("Ref")]
    [SerializeField] private SpriteRenderer ArrowRight;

    [FoldoutGroup("Ref")]
    [SerializeField] private SpriteRenderer HighLightSpriteRendererBlue;

    [FoldoutGroup("Ref")]
    [SerializeField] private SpriteRenderer HighLightSpriteRendererRed;


    [FoldoutGroup("Ref")]
    [SerializeField] private SpriteRenderer NextSpriteRenderer;

    [FoldoutGroup("Ref")]
    [SerializeField] private GameObject BuffState;
    //BaseBaseRes

    [FoldoutGroup("BaseBaseSprite")]
    [SerializeField] private Sprite BaseBaseBlue;

    [FoldoutGroup("BaseBaseSprite")]
    [SerializeField] private Sprite BaseBaseRed;

    //BaseResource
    [FoldoutGroup("BaseSprite")]
    [SerializeField] private Sprite BaseBlue;

    [FoldoutGroup("BaseSprite")]
    [SerializeField] private Sprite BaseRed;

    //FrontResource
    [FoldoutGroup("FrontSprite")]
    [SerializeField] private Material FrontBlue;

    [FoldoutGroup("FrontSprite")]
    [SerializeField] private Material FrontRed;

    //Arrow
    [FoldoutGroup("ArrowSprite")]
    [SerializeField] private Sprite ArrowLeftBlue;

    [FoldoutGroup("ArrowSprite")]
    [SerializeField] private Sprite ArrowRightBlue;

    [FoldoutGroup("ArrowSprite")]
    [SerializeField] private Sprite ArrowLeftRed;

    [FoldoutGroup("ArrowSprite")]
    [SerializeField] private Sprite ArrowRightRed;

    public SpriteRenderer SPBar;

    [FoldoutGroup("Ref")]
    [SerializeField]
    Transform pointer;


    public EB_Team debugTeam;

    [UnityEngine.Range(0f, 1f)]
    public float debugSize;

    [UnityEngine.Range(0, 12)]
    public int debugSp;

    /// <summary>
    /// Target gauge value in the 0–1 range, set by SetSP.
    /// </summary>
    float sp;
    /// <summary>
    /// Value actually drawn; it trails sp.
    /// </summary>
    float spBuff;

    bool _targeting = false;

    // Update is called once per frame
    void Update()
    {
        // The lerp factor is deltaTime × 10: at 60 fps it is about 0.17, so about a sixth of the
        // gap closes each frame. Mathf.Lerp clamps factors above 1, so frames of 0.1 s or longer
        // snap straight to sp.
        spBuff = Mathf.Lerp(spBuff, sp, Time.deltaTime * 10);

        SetSPInner(spBuff);

        if (_targeting)
		{
            // |sin(5t)| repeats every π/5 ≈ 0.63 s. At 0 the tint is (1, 0, 0, 0.7), translucent
            // red; at the peak it is (1, 0.8, 0.8, 1).
            float scale = Mathf.Sin(5 * Time.timeSinceLevelLoad);
            scale = Mathf.Abs(scale);
            IconRenderer.color = new Color(1, 0.8f * scale, 0.8f * scale, 0.7f + 0.3f * scale);
		}
    }

    public void ShowBuffState(bool show)
    {
        BuffState.SetActive(show);
    }

    public void ShowNext(bool show)
    {
        // When the next marker shows, the left arrow moves to x -20 to make room; otherwise it
        // sits at 0.
        NextSpriteRenderer.gameObject.SetActive(show);

        if (show)
        {
            ArrowLeft.transform.localPosition = new Vector3(-20, 0, 50);
        }
        else {
            ArrowLeft.transform.localPosition = new Vector3(0, 0, 50);
        }
    }

    public void SetTeamColor(EB_Team team)
    {
        // World, Enemy and any other value use the red set; Player1 and Player2 use the blue set.
        // In every case exactly one of the two highlight objects is active.
        switch (team)
        {
            case EB_Team.World:
                BaseSpriteRenderer.sprite = BaseRed;
                BaseBaseSpriteRenderer.sprite = BaseBaseRed;
                FrontCricleMR.material = FrontRed;
                ArrowLeft.sprite = ArrowLeftRed;
                ArrowRight.sprite = ArrowRightRed;
                HighLightSpriteRendererBlue.gameObject.SetActive(false);
                HighLightSpriteRendererRed.gameObject.SetActive(true);
                break;
            case EB_Team.Player1:
                BaseSpriteRenderer.sprite = BaseBlue;
                BaseBaseSpriteRenderer.sprite = BaseBaseBlue;
                FrontCricleMR.material = FrontBlue;
                ArrowLeft.sprite = ArrowLeftBlue;
                ArrowRight.sprite = ArrowRightBlue;
                HighLightSpriteRendererBlue.gameObject.SetActive(true);
                HighLightSpriteRendererRed.gameObject.SetActive(false);
                break;
            case EB_Team.Player2:
                BaseSpriteRenderer.sprite = BaseBlue;
                BaseBaseSpriteRenderer.sprite = BaseBaseBlue;
                FrontCricleMR.material = FrontBlue;
                ArrowLeft.sprite = ArrowLeftBlue;
                ArrowRight.sprite = ArrowRightBlue;
                HighLightSpriteRendererBlue.gameObject.SetActive(true);
                HighLightSpriteRendererRed.gameObject.SetActive(false);
                break;
            case EB_Team.Enemy:
                BaseSpriteRenderer.sprite = BaseRed;
                BaseBaseSpriteRenderer.sprite = BaseBaseRed;
                FrontCricleMR.material = FrontRed;
                ArrowLeft.sprite = ArrowLeftRed;
                ArrowRight.sprite = ArrowRightRed;
                HighLightSpriteRendererBlue.gameObject.SetActive(false);
                HighLightSpriteRendererRed.gameObject.SetActive(true);
                break;
            default:
                BaseSpriteRenderer.sprite = BaseRed;
                BaseBaseSpriteRenderer.sprite = BaseBaseRed;
                FrontCricleMR.material = FrontRed;
                ArrowLeft.sprite = ArrowLeftRed;
                ArrowRight.sprite = ArrowRightRed;
                HighLightSpriteRendererBlue.gameObject.SetActive(false);
                HighLightSpriteRendererRed.gameObject.SetActive(true);
                break;
        }
    }

    public void SetSize(float t)
    {
        // t 0 gives scale 0.7, x 80 and the right arrow at 60; t 1 gives 1, 100 and 100; t 0.5
        // gives 0.85, 90 and 80. Local y is kept.
        transform.localScale = Vector3.Lerp(new Vector3(0.7f, 0.7f, 1), Vector3.one, t);
        transform.localPosition = Vector3.Lerp(new Vector3(80, transform.localPosition.y, 0), new Vector3(100, transform.localPosition.y, 0), t);
        ArrowRight.transform.localPosition = Vector3.Lerp(new Vector3(60, 0, 50), new Vector3(100, 0, 50), t);
        // The highlight is fully opaque only above 0.95 and fully transparent otherwise.
        if (t > 0.95f)
        {
            HighLightSpriteRendererBlue.color = new Color(1, 1, 1, 1);
            HighLightSpriteRendererRed.color = new Color(1, 1, 1, 1);
        }
        else {
            HighLightSpriteRendererBlue.color = new Color(1, 1, 1, 0);
            HighLightSpriteRendererRed.color = new Color(1, 1, 1, 0);
        }
    }

    public void SetSP(float t)
    {
        sp = t;
    }

    void SetSPInner(float t)
    {
        // The gauge fraction is 1 − t and the pointer turns 360 × t degrees, so t 0.25 gives
        // fraction 0.75 and a 90° pointer.
        FrontCricle.m_fraction = 1 - t;
        pointer.eulerAngles = new Vector3(0, 0, Mathf.Lerp(0, 360, t));
    }

    public void SetTargetMode(bool targeting)
	{
        // Turning target mode off restores white, and Update stops pulsing because it tints only
        // while _targeting is set.
        _targeting = targeting;
        if (targeting)
        {
            IconRenderer.color = Color.red;
        }
        else {
            IconRenderer.color = Color.white;
        }
    }
}
