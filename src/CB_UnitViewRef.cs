/*
 * Holds references to a unit's rendering and animation components, and drives selection outline
 * and overlay color effects through the graphics controller. OnValidate fills any empty reference
 * by searching this object or its children, and it runs on Awake and OnEnable. Awake also stores
 * the material's face texture as the "Default" face when that keyword is on. Setters store colors
 * and widths, and Update animates outline thickness and overlay ratio each frame from a sine of
 * the time since level load.
 */
using UnityEngine;

public class CB_UnitViewRef : MonoBehaviour
{
    public CB_AnimationHelper animationHelper;
    public C4_CharGraphicsController graphicController;
    public C4Experiment_RendererLOD lodController;
    public Renderer rendererComponent;
    public CB_HierarchyHelper hierarchyHelper;
    public IxriTro.SpringManager springManager;
    public C4_CharCircularAlphaPlaneShadow circlarShadowMeshScript;
    public C4_CharAnimationSequenceManager animationSequenceManager;
    public C4_CharFaceAnimationController faceController;
    [HideInInspector]
    public CB_UnitView unitView;
    /// <summary>
    /// Peak overlay ratio from SetOverlayColor; the animated ratio swings between zero and this
    /// value.
    /// </summary>
    float _maxlerp;
    /// <summary>
    /// When true, Update pulses the outline thickness instead of holding it at the maximum.
    /// </summary>
    bool selectionAnimaiotn = false;
    /// <summary>
    /// Peak outline thickness; while animating, the thickness ranges from half of this up to all of
    /// it.
    /// </summary>
    float maxSelectionhightlight = 1f;
    public CB_UnitViewAsset UnitViewAsset;

    public void Awake()
    {
        // References are filled first so rendererComponent can be found before its material is
        // read.
        OnValidate();

        if (UnitViewAsset != null && rendererComponent != null && rendererComponent.material.IsKeywordEnabled("useFaceTex_ON"))
        {
            var defaultFace = rendererComponent.material.GetTexture("_FaceTex");
            if (defaultFace != null)
            {
                UnitViewAsset.SetFaceData("Default", defaultFace);
            }
        }
    }

    public void OnValidate()
    {
        if (rendererComponent == null)
        {
            // Only skinned mesh renderers on this object or its children are looked for.
            rendererComponent = GetComponentInChildren<SkinnedMeshRenderer>();
        }
        if (animationHelper == null)
        {
            animationHelper = GetComponent<CB_AnimationHelper>();
        }
        if (graphicController == null)
        {
            graphicController = GetComponent<C4_CharGraphicsController>();
        }
        if (hierarchyHelper == null)
        {
            hierarchyHelper = GetComponent<CB_HierarchyHelper>();
        }
        if (springManager == null)
        {
            springManager = GetComponent<IxriTro.SpringManager>();
        }
        if (lodController == null)
        {
            lodController = GetComponent<C4Experiment_RendererLOD>();
            // Children are searched only when this object has no LOD controller of its own.
            if (!lodController)
            {
                lodController = GetComponentInChildren<C4Experiment_RendererLOD>();
            }
        }
        if (circlarShadowMeshScript == null)
        {
            circlarShadowMeshScript = GetComponentInChildren<C4_CharCircularAlphaPlaneShadow>();
        }
        if (faceController == null)
        {
            faceController = GetComponentInChildren<C4_CharFaceAnimationController>();
        }
        if (animationSequenceManager == null)
        {
            animationSequenceManager = GetComponentInChildren<C4_CharAnimationSequenceManager>();
        }
    }

    private void OnEnable()
    {
        OnValidate();
    }

    public void ShowOverlayColor(bool show)
    {
        graphicController.shouldEnableColorLerp = show;
    }

    public void SetOverlayColor(Color color, float Maxlerp)
    {
        graphicController.colorLerp = color;
        _maxlerp = Maxlerp;
        // Applied at once so the new ratio shows now rather than on the next Update; nothing
        // changes if color lerp is off.
        UpdateOverlayLerpAnimation();
    }

    private void UpdateOverlayLerpAnimation()
    {
        if (graphicController.shouldEnableColorLerp)
        {
            float lerpSine = Mathf.Sin(5f * Time.timeSinceLevelLoad);
            float lerpAmount = Mathf.Abs(lerpSine);
            // |sin(5t)| repeats about every 0.63 s; with _maxlerp 0.8 the ratio is 0.8 where the
            // sine is 0 and 0 at its peaks.
            graphicController.colorLerpRatio = _maxlerp * (1f - lerpAmount);
        }
    }

    public void SetMulAddColor(Color color)
    {
        // White counts as no tint, so multiply and add are both switched off instead of being
        // applied with white.
        if (color == Color.white)
        {
            graphicController.shouldEnableColorMul = false;
            graphicController.shouldEnableColorAdd = false;
        }
        else
        {
            graphicController.shouldEnableColorMul = true;
            graphicController.shouldEnableColorAdd = true;
            graphicController.colorAdd = color;
            graphicController.colorMultiply = color;
        }
    }

    public void Select(bool select)
    {
        if (select)
        {
            graphicController.shouldEnableSelectionOutline = true;
        }
        else
        {
            graphicController.shouldEnableSelectionOutline = false;
        }
    }

    public void SetMaxSelectHighlightWidth(float w, bool anim)
    {
        maxSelectionhightlight = w;
        selectionAnimaiotn = anim;
        // Without animation the thickness is set once; with it, the thickness is set now and then
        // updated every frame.
        if (!anim)
        {
            graphicController.selectionOutlineThickness = maxSelectionhightlight;
        }
        else
        {
            UpdateSelectionAnimation();
        }
    }
    public void SetSelectColor(Color c)
    {
        graphicController.selectionOutlineColor = c;
    }

    private void UpdateSelectionAnimation()
    {
        if (selectionAnimaiotn && graphicController.shouldEnableSelectionOutline)
        {
            float outlineHighlightSine = Mathf.Sin(5f * Time.timeSinceLevelLoad);
            float outlineLerpAmount = Mathf.Abs(outlineHighlightSine);
            // With a maximum of 2, thickness runs from 1 where the sine is 0 up to 2 at its peaks.
            graphicController.selectionOutlineThickness = maxSelectionhightlight * (0.5f + 0.5f * outlineLerpAmount);
        }
    }

    private void Update()
    {
        // Each update checks its own enable flag, so calling both every frame is harmless when an
        // effect is off.
        UpdateSelectionAnimation();
        UpdateOverlayLerpAnimation();
    }
}
