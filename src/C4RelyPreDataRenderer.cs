using UnityEngine;

/// <summary>
/// Marks a renderer that samples data rendered before it, the main RT copy (_C4ScreenTexture);
/// while one is active the culling manager has the copy made. It keeps the renderer, layer and
/// material as last read, so whoever switches them calls RuntimeFullUpdateAll afterwards.
/// </summary>
public class C4RelyPreDataRenderer : MonoBehaviour
{
    [Header("will try to find in same transform if null")]
    public Renderer targetRenderer;

    [System.NonSerialized]
    public int renderLayer;
    [System.NonSerialized]
    public Material renderMaterial;

    void Awake()
    {
        RuntimeFullUpdateAll();
    }

    public void RuntimeFullUpdateAll()
    {
        if (!targetRenderer)
        {
            targetRenderer = GetComponent<Renderer>();
        }
        renderLayer = gameObject.layer;
        renderMaterial = targetRenderer ? targetRenderer.sharedMaterial : null;
    }
}
