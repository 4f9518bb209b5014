using UnityEngine;

/// <summary>
/// Level of detail for a unit's renderer: each frame it assigns the mesh of the LOD that the
/// distance to the main camera picks, lodMeshes[0] being the highest quality. LOD i is used up to
/// (i + 1) * lodDistanceStep * QualitySettings.lodBias, e.g. a step of 10 and a bias of 0.5 keep
/// LOD 0 within 5 units. A mesh is only assigned when the LOD changes.
/// </summary>
public class C4Experiment_RendererLOD : MonoBehaviour
{
    [Header("will try to find in same transform if null")]
    public Renderer targetRenderer;
    public Mesh[] lodMeshes;
    public float lodDistanceStep = 10f;

    int currentLod = -1;

    bool shouldForceHighestQualityLOD = false;
    /// <summary>
    /// Close-up views (result screen, unit detail) keep LOD 0 whatever the distance. Turning it on
    /// applies LOD 0 at once, because the result screen disables this component right after.
    /// </summary>
    public bool ShouldForceHighestQualityLOD
    {
        set
        {
            shouldForceHighestQualityLOD = value;
            if (value)
            {
                applyLod(0);
            }
        }
    }

    void Update()
    {
        if (shouldForceHighestQualityLOD || !Camera.main)
        {
            applyLod(0);
            return;
        }

        float distance = (Camera.main.transform.position - transform.position).magnitude;
        applyLod(Mathf.FloorToInt(distance / (lodDistanceStep * QualitySettings.lodBias)));
    }

    /// <summary>
    /// For frozen copies such as illusion shadows: the cheapest mesh is set once and the per-frame
    /// switch stops.
    /// </summary>
    public void ApplyFastestLodToRendererThenDisableSelf()
    {
        applyLod(int.MaxValue);
        enabled = false;
    }

    void applyLod(int lod)
    {
        if (lodMeshes == null || lodMeshes.Length == 0)
        {
            return;
        }
        if (!targetRenderer)
        {
            targetRenderer = GetComponent<Renderer>();
        }

        lod = Mathf.Clamp(lod, 0, lodMeshes.Length - 1);
        if (lod != currentLod)
        {
            targetRenderer.AssignSharedMesh(lodMeshes[lod]);
            currentLod = lod;
        }
    }
}
