using UnityEngine;

/// <summary>
/// Material for post-process
/// to convert to other platform, (Unity5 -> PS4?) first to write a similar C4PostProcessMaterial, then do minor modification to the two script -
/// C4PostProcessEffectMasterRenderer and the main framework C4GeneralPostProcessFramework for specific property bride
/// </summary>
public  abstract class C4PostProcessMaterial : MonoBehaviour
{
    //no real material asset - they use their own script

    public Shader shader;

    Material mat;

    int passNum = 0;

    public Material Mat
    {
        get
        {
            if (mat == null)
            {
                // Only logs; a Material is still created with the missing shader.
                if (!shader)
                {
                    Debug.LogError("Shader not assign");
                }
                mat = new Material(shader);
                // The material is kept out of the scene and never saved, so it lasts across scene
                // loads until destroyed by code.
                mat.hideFlags = HideFlags.HideAndDontSave;

            }
            return mat;
        }
    }

    public int PassNum
    {
        get
        {
            return passNum;
        }
        // Only subclasses pick the pass that the framework uses in SetPass.
        protected set
        {
            passNum = value;
        }

    }

    public abstract bool isPostProcessNeeded();
    public abstract bool isScreenMxNPlaneNeeded();

}
