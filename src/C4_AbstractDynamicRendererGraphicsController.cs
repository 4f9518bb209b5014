/*
 * Drives per-frame shader settings on the instance materials of one renderer found on this object
 * or its children. Each Update samples the additive vertex point-light color at the renderer's
 * bounds center and fades it toward black. For every material, it then toggles the multiply/add,
 * lerp and light-probe keywords and pushes their values. The public fields are runtime-only
 * settings that other code writes and Update reads every frame. While the outline flag is on, a
 * persistent extra render using a private outline material is registered with the command-buffer
 * singleton, and it is removed when the flag goes off. Awake must have filled the material list
 * and outline material before Update runs.
 */
using UnityEngine;

using Sirenix.OdinInspector;

public abstract class C4_AbstractDynamicRendererGraphicsController : MonoBehaviour
{
    /// <summary>
    /// Multiplies the surface color only while shouldEnableColorMul is set; white leaves the color
    /// unchanged.
    /// </summary>
    [System.NonSerialized]
    public Color colorMultiply = Color.white;

    /// <summary>
    /// Added on top of the vertex-light color only while shouldEnableColorAdd is set; black adds
    /// nothing.
    /// </summary>
    [System.NonSerialized]
    public Color colorAdd = Color.black;

    [HeaderAttribute("char/weapon surface rendering setting")]
    [System.NonSerialized]
    public bool shouldEnableColorMul = false;

    [System.NonSerialized]
    public bool shouldEnableColorAdd = false;

    /// <summary>
    /// Target color for the lerp, applied only while shouldEnableColorLerp is set and
    /// colorLerpRatio is above zero.
    /// </summary>
    [System.NonSerialized]
    public Color colorLerp = new Color(1, 0.2f, 0.2f, 1);

    [System.NonSerialized]
    public bool shouldEnableColorLerp = false;

    /// <summary>
    /// Values above 1 are clamped to 1 when sent; zero or a negative value turns the lerp keyword
    /// off instead.
    /// </summary>
    [System.NonSerialized]
    public float colorLerpRatio = 0f;
    
    [HeaderAttribute("char/weapon selection outline setting")]

    [System.NonSerialized]
    public bool shouldEnableSelectionOutline = false;

    [System.NonSerialized]
    public Color selectionOutlineColor = new Color(1, 0.1f, 0.1f, 0.9f);

    /// <summary>
    /// Sent to the shader multiplied by 3, so the default 1 becomes 3.
    /// </summary>
    [System.NonSerialized]
    public float selectionOutlineThickness = 1f;

    [HeaderAttribute("char/weapon ignore lighting setting")]

    [System.NonSerialized]
    public float ignoreLightProbePercentage = 0f;

    /// <summary>
    /// Lerp factor toward black for the sampled vertex light: 0 keeps it, 1 removes it.
    /// </summary>
    [System.NonSerialized]
    public float ignoreVertexLightPercentage = 0f;


    
    
    
    
    /// <summary>
    /// Serialized but hidden in the inspector; Reset fills it through Shader.Find when it is empty.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected Shader selectionOutlineShader;

    /// <summary>
    /// Property IDs are resolved once per type so the per-frame SetColor and SetFloat calls skip
    /// string lookups.
    /// </summary>
    protected static readonly int SID_ColorMul = 
        Shader.PropertyToID("_ColorMul");

    protected static readonly int SID_ColorAdd = 
        Shader.PropertyToID("_ColorAdd");

    protected static readonly int SID_ColorLerp = 
        Shader.PropertyToID("_ColorLerp");

    protected static readonly int SID_ColorLerpRatio =
        Shader.PropertyToID("_ColorLerpRatio");

    protected static readonly int SID_HighLightEdgeColor = 
        Shader.PropertyToID("_HighLightEdgeColor");

    protected static readonly int SID_HighLightEdgeThickness = 
        Shader.PropertyToID("_HighLightEdgeThickness");

    protected static readonly int SID_IgnoreLightProbePercentage = 
        Shader.PropertyToID("_IgnoreLightProbePercentage");

    protected static readonly string _ColorLerpOnString = "colorLerp_ON";
    protected static readonly string _ColorMulAddOnString = "colorMulAdd_ON";
    protected static readonly string _IgnoreLightProbePercentageOnString = "ignoreLightProbePercentage_ON";
    
    protected Renderer rendererComponent;
    /// <summary>
    /// Taken from Renderer.materials, which yields per-renderer instances, so keyword and color
    /// changes do not touch the shared material assets.
    /// </summary>
    protected Material[] rendererMaterialList;

    protected Material selectionOutlineMaterial;

    /// <summary>
    /// Null means no outline render is registered; otherwise it holds the exact object that was
    /// added, so the same one can be removed.
    /// </summary>
    C4CommandBufferAdditionalRender.AdditionalRender commandBufferSetting;

    /// <summary>
    /// Recomputed at the start of each Update; isColorMulAddNeeded reads it, so it must be set
    /// before the material loop.
    /// </summary>
    Color vertexPointLightCurrentColor;

    C4VertexPointLightManager _vertexPointLightManager;
    /// <summary>
    /// Fetches the singleton lazily; Unity's bool check also fetches it again if the cached object
    /// was destroyed.
    /// </summary>
    protected C4VertexPointLightManager VertexPointLightManager
    {
        get
        {
            if(!_vertexPointLightManager)
            {
                _vertexPointLightManager = CSingleton<C4VertexPointLightManager>.Instance;
            }
            return _vertexPointLightManager;
        }
    }
    
    /// <summary>
    /// Prefers a SkinnedMeshRenderer over a MeshRenderer; if neither is found, it logs an error and
    /// returns before the shader lookup.
    /// </summary>
    protected void Reset()
    {
        rendererComponent = this.GetComponentInChildren<SkinnedMeshRenderer>();
        if (rendererComponent == null)
        {
            rendererComponent = this.GetComponentInChildren<MeshRenderer>();
            if (rendererComponent == null)
            {
                Debug.LogError ("Can't find any renderer from this game object", this);
                return;
            }
        }

        if (!selectionOutlineShader)
        {
            selectionOutlineShader = Shader.Find("Hidden/IxriTro/ScriptingUse/SelectionEdge");
            Debug.LogWarning("selectionOutlineShader not set, reset using Shader.Find()");
        }
    }

    /// <summary>
    /// HideAndDontSave keeps the created outline material out of saved scenes and hidden from the
    /// editor.
    /// </summary>
    protected void Awake()
    {
        if (!rendererComponent || !selectionOutlineShader)
        {
            Reset();
        }


        rendererMaterialList = rendererComponent.materials;

        selectionOutlineMaterial = new Material (selectionOutlineShader);
        selectionOutlineMaterial.hideFlags = HideFlags.HideAndDontSave;
        selectionOutlineMaterial.EnableKeyword ("uniformEdgeThickness_ON");
    }

    /// <summary>
    /// An early return leaves every material with whatever it was last given.
    /// </summary>
    protected virtual void Update()
    {
        if(rendererComponent == null)
        {
            return;
        }

        if(rendererComponent.gameObject == null)
        {
            return;
        }

        if(VertexPointLightManager == null)
        {
            return;
        }

        if(VertexPointLightManager.gameObject == null)
        {
            return;
        }

        if (VertexPointLightManager && rendererComponent != null && rendererComponent.gameObject != null)
        {
            vertexPointLightCurrentColor = VertexPointLightManager.CalculateAdditiveLightColorAtWorldPos(rendererComponent.bounds.center);
        }
        else
        {
            vertexPointLightCurrentColor = Color.black;
        }

        // Example: sampled (0.4, 0.2, 0) with ignoreVertexLightPercentage 0.5 gives (0.2, 0.1, 0).
        vertexPointLightCurrentColor = 
            Color.Lerp(vertexPointLightCurrentColor, Color.black, ignoreVertexLightPercentage);


        foreach (Material selectedRendererMaterial in rendererMaterialList)
        {
            if (isColorMulAddNeeded())
            {

                Color registeredMulColor = Color.white;
                if (shouldEnableColorMul)
                {
                    registeredMulColor = colorMultiply;
                }

                // The add color starts from the vertex light, so point lights show even with the
                // custom add off; light (0.2, 0.1, 0) plus colorAdd (0.1, 0, 0) gives (0.3, 0.1,
                // 0).
                Color registeredAddColor = vertexPointLightCurrentColor;
                if (shouldEnableColorAdd)
                {
                    registeredAddColor += colorAdd;
                }

                selectedRendererMaterial.EnableKeyword(_ColorMulAddOnString);
                selectedRendererMaterial.SetColor(SID_ColorMul, registeredMulColor);
                selectedRendererMaterial.SetColor(SID_ColorAdd, registeredAddColor);
            }
            else
            {
                selectedRendererMaterial.DisableKeyword(_ColorMulAddOnString);
            }

            if (shouldEnableColorLerp && colorLerpRatio > 0)
            {
                selectedRendererMaterial.EnableKeyword(_ColorLerpOnString);
                selectedRendererMaterial.SetColor(SID_ColorLerp, colorLerp);
                selectedRendererMaterial.SetFloat(SID_ColorLerpRatio, Mathf.Clamp01(colorLerpRatio));
            }
            else
            {
                selectedRendererMaterial.DisableKeyword(_ColorLerpOnString);
            }

            if (ignoreLightProbePercentage > 0)
            {
                float clampedIgnoreLightProbePercentage = Mathf.Clamp01(ignoreLightProbePercentage);
                selectedRendererMaterial.EnableKeyword(_IgnoreLightProbePercentageOnString);
                selectedRendererMaterial.SetFloat(SID_IgnoreLightProbePercentage, clampedIgnoreLightProbePercentage);
            }
            else
            {
                selectedRendererMaterial.DisableKeyword(_IgnoreLightProbePercentageOnString);
            }
        }

        // The registration changes only when the flag and the stored setting disagree, so one
        // outline render is added per enable.
        if (shouldEnableSelectionOutline && commandBufferSetting == null)
        {
            commandBufferSetting = new C4CommandBufferAdditionalRender.AdditionalRender();
            commandBufferSetting.renderTiming = UnityEngine.Rendering.CameraEvent.AfterImageEffectsOpaque;
            commandBufferSetting.material = selectionOutlineMaterial;
            commandBufferSetting.renderAllSubMeshes = false;
            commandBufferSetting.renderer = rendererComponent;

            // add command buffer to C4CommandBufferAdditionalRender
            CSingleton<C4CommandBufferAdditionalRender>.Instance.AddSinglePersistenceAdditionalRender(
                commandBufferSetting);

        }
        else if (!shouldEnableSelectionOutline && commandBufferSetting != null)
        {
            CSingleton<C4CommandBufferAdditionalRender>.Instance.RemoveSinglePersistenceAdditionalRender(
                commandBufferSetting);
            commandBufferSetting = null;
        }

        // Set every frame while enabled, so changes to color or thickness take effect immediately.
        if (shouldEnableSelectionOutline)
        {
            selectionOutlineMaterial.SetColor (SID_HighLightEdgeColor, selectionOutlineColor);
            selectionOutlineMaterial.SetFloat (SID_HighLightEdgeThickness, selectionOutlineThickness*3);
        }
    }

    /// <summary>
    /// Returns true if the vertex light exceeds 0.01 on any RGB channel. Otherwise, with at least
    /// one flag on, it returns true when the multiply is below 1 or the add is above 0 on any RGB
    /// channel. Alpha is ignored, e.g. colorAdd (0, 0, 0, 1) alone returns false.
    /// </summary>
    protected bool isColorMulAddNeeded ()
    {
        if (vertexPointLightCurrentColor.r > 0.01f ||
            vertexPointLightCurrentColor.g > 0.01f ||
            vertexPointLightCurrentColor.b > 0.01f)
        {
            return true;
        }

        if (!shouldEnableColorAdd && !shouldEnableColorMul)
        {
            return false;
        }

        if (colorMultiply.r < 1 || colorMultiply.g < 1 || colorMultiply.b < 1)
        {
            return true;
        }

        if (colorAdd.r > 0 || colorAdd.g > 0 || colorAdd.b > 0)
        {
            return true;
        }

        return false;
    }
}
