/*
 * Collects the vertex point lights that register themselves and, each frame, packs up to 2, 4 or 8
 * of them into two fixed 8-entry Vector4 arrays that are set as global shader arrays. One of three
 * shader keywords is enabled to match the count. Each light is stored as position plus falloff
 * offset and as intensity-scaled color plus falloff slope. The same falloff is also evaluated on
 * the CPU to give a summed light color at a world position. Setup is lazy because lights can
 * register before Awake runs.
 */
using System.Collections.Generic;
using UnityEngine;


public class C4VertexPointLightManager : CSingleton<C4VertexPointLightManager>
{
    /// <summary>
    /// Set only by initIfNotReady; initArrayIfNotReady can build the same storage without setting
    /// it.
    /// </summary>
    bool isReady = false;

    /// <summary>
    /// Not serialized, so it stays at 8 unless code changes it; nextClosestLimit rounds it up to 2,
    /// 4 or 8.
    /// </summary>
    [Range(0, 8)]
    [System.NonSerialized]
    public int maximumVertexPointLightAllowed = CONST_MAX_VERTEX_POINTLIGHT_COUNT;
    const int CONST_MAX_VERTEX_POINTLIGHT_COUNT = 8;


    /// <summary>
    /// After a Sort the most important lights come first, and Update fills shader slots in list
    /// order.
    /// </summary>
    List<C4VertexPointLight> activeVertexPointLightList;


    //originally I want to create List<Vector4> in place of Vector4[]
    //https://forum.unity.com/threads/compute-buffers.165071/
    //but it does not work on some platform
    //so use array here instead
    Vector4[] _globalVertexPointLightColorXYZ_MulW_List;
    /// <summary>
    /// Position array: xyz is world position and w is the falloff offset. Color array: xyz is color
    /// times intensity times the global multiplier, and w is the falloff slope.
    /// </summary>
    Vector4[] _globalVertexPointLightPosXYZ_AddW_List;

    const string VertexPointLight2_MultiCompileKeyword = "globalVertexPointLight2";
    const string VertexPointLight4_MultiCompileKeyword = "globalVertexPointLight4";
    const string VertexPointLight8_MultiCompileKeyword = "globalVertexPointLight8";

    /// <summary>
    /// A value of -1 means the shader property ID has not been looked up yet.
    /// </summary>
    int _globalVertexPointLightColorXYZ_MulW_List_ShaderID = -1;
    int _globalVertexPointLightPosXYZ_AddW_List_ShaderID = -1;


    [System.NonSerialized]
    public float globalPointLightMultiplier = 1f;

    protected void Awake()
    {
        Debug.Log("C4VertexPointLightManager awake now");
        initIfNotReady();
    }


    /// <summary>
    /// Can be called by a light before this manager's Awake, so storage is created first; the
    /// Contains check keeps a light from being listed twice.
    /// </summary>
    public void ActivatePointLight(C4VertexPointLight newPointLight)
    {
        initIfNotReady();




        if (!this.activeVertexPointLightList.Contains(newPointLight))
        {
            activeVertexPointLightList.Add(newPointLight);
        }

    }

    void ClearAllArray()
    {
        activeVertexPointLightList = null;
        _globalVertexPointLightColorXYZ_MulW_List = null;
        _globalVertexPointLightPosXYZ_AddW_List = null;
    }

    void initIfNotReady()
    {
        if (isReady == true)
        {
            return;
        }

        // Starts from a fresh, empty list and fresh arrays.
        ClearAllArray();

        activeVertexPointLightList = new List<C4VertexPointLight>(CONST_MAX_VERTEX_POINTLIGHT_COUNT);

        _globalVertexPointLightColorXYZ_MulW_List = new Vector4[CONST_MAX_VERTEX_POINTLIGHT_COUNT];

        _globalVertexPointLightPosXYZ_AddW_List = new Vector4[CONST_MAX_VERTEX_POINTLIGHT_COUNT];
        isReady = true;
        Debug.Log("Is ready");
    }

    public void DeactivatePointLight(C4VertexPointLight pointLightToDisable)
    {
        if (activeVertexPointLightList.Contains(pointLightToDisable))
        {
            activeVertexPointLightList.Remove(pointLightToDisable);
        }
        else
        {
            // An unlisted light is not an error here; only the current count is logged.
            Debug.Log("Invalid DeactivatePointLight call by " + pointLightToDisable.transform.root.name + ". Now Total = " + this.activeVertexPointLightList.Count);
        }
    }



    /// <summary>
    /// A CPU version of the shader falloff for dynamic characters. It sums every active light
    /// rather than only the capped, sorted set, clamps intensity and affectDynamicCharPercentage to
    /// 0..1, and does not apply the ×4 factor used for the shader arrays.
    /// </summary>
    public Color CalculateAdditiveLightColorAtWorldPos(Vector3 worldPos)
    {
        if (null == this.activeVertexPointLightList)
        {
            this.initArrayIfNotReady();
            if (null == this.activeVertexPointLightList)
            {
                Debug.LogError("activeVertexPointLightList is still null, need check init logic. race condition");
                return Color.black;
            }
        }

        Color finalLightColor = new Color(0, 0, 0, 0);


        for (int i = 0; i < activeVertexPointLightList.Count; i++)
        {
            Vector2 FOMAD = convertFullIntensityRadius_FallOffRangeToMAD(activeVertexPointLightList[i].fullIntensityRadius, activeVertexPointLightList[i].fallOffRange);
            if (activeVertexPointLightList[i].gameObject == null)
            {
                continue;
            }
            if (activeVertexPointLightList[i].gameObject.transform == null)
            {
                continue;
            }
            float distance = Vector3.Distance(worldPos, activeVertexPointLightList[i].transform.position);

            // With radius 1 and falloff 1, FOMAD is (-1, 2), so distance 1.5 gives 0.5. A white
            // light with intensity 1 and percentage 0.5 then adds 0.25.
            float processedDistance = Mathf.Clamp01(distance * FOMAD.x + FOMAD.y);


            Color thisLightColor = processedDistance
                * activeVertexPointLightList[i].color
                * Mathf.Clamp01(activeVertexPointLightList[i].intensity)
                * Mathf.Clamp01(activeVertexPointLightList[i].affectDynamicCharPercentage);

            finalLightColor += thisLightColor;
        }


        return finalLightColor * this.globalPointLightMultiplier;
    }

    #region properties

    public List<C4VertexPointLight> ActiveVertexPointLightList
    {
        get
        {
            return activeVertexPointLightList;
        }
    }

    #endregion



    void Update()
    {
        initShaderIDIfNotReady();
        initArrayIfNotReady();


        //sort active pointlight from important to not important
        if (
            activeVertexPointLightList.Count > CONST_MAX_VERTEX_POINTLIGHT_COUNT || 
            activeVertexPointLightList.Count > this.nextClosestLimit(maximumVertexPointLightAllowed)
            )
        {
            // Sorting uses the lights' CompareTo, which puts higher importance first, and runs
            // only when there are more lights than slots.
            activeVertexPointLightList.Sort();
            activeVertexPointLightList.Sort();
        }

        // Counts the slots written so far; it is also the next free index in both arrays.
        var finalLightsAffectRendering = 0;
        for (int globalLightCounter = 0; globalLightCounter < activeVertexPointLightList.Count; globalLightCounter++)
        {
            // With maximumVertexPointLightAllowed 3 the limit rounds up to 4, so the fifth
            // qualifying light ends the loop.
            if (finalLightsAffectRendering >= this.nextClosestLimit(maximumVertexPointLightAllowed) || 
                finalLightsAffectRendering >= CONST_MAX_VERTEX_POINTLIGHT_COUNT 
                )
            {
                break;
            }

            // Skipped lights are disabled, have no radius or falloff, are black or have zero
            // intensity, and they take no slot.
            if (activeVertexPointLightList[globalLightCounter].willAffectRendering() == false)
            {
                continue;
            }



            //the FOMAD value is used to make distance parameter a 0~1 range. The magic number is to make the falloff linear, instead of exp squared
            Vector2 FOMAD = convertFullIntensityRadius_FallOffRangeToMAD(activeVertexPointLightList[globalLightCounter].fullIntensityRadius, activeVertexPointLightList[globalLightCounter].fallOffRange);

            this._globalVertexPointLightPosXYZ_AddW_List[finalLightsAffectRendering] = new Vector4(activeVertexPointLightList[globalLightCounter].transform.position.x, activeVertexPointLightList[globalLightCounter].transform.position.y, activeVertexPointLightList[globalLightCounter].transform.position.z, FOMAD.y);
            // For example, intensity 2 and multiplier 0.5 give 1, so the color is stored
            // unchanged.
            float realIntensity = activeVertexPointLightList[globalLightCounter].intensity * this.globalPointLightMultiplier;
            this._globalVertexPointLightColorXYZ_MulW_List[finalLightsAffectRendering] = new Vector4(this.activeVertexPointLightList[globalLightCounter].color.r * realIntensity, this.activeVertexPointLightList[globalLightCounter].color.g * realIntensity, this.activeVertexPointLightList[globalLightCounter].color.b * realIntensity, FOMAD.x);

            finalLightsAffectRendering++;
        }

        //reset the rest unused array
        for (int lightCounter = finalLightsAffectRendering; lightCounter < CONST_MAX_VERTEX_POINTLIGHT_COUNT; lightCounter++)
        {
            // A zero color and slope make unused slots contribute nothing; their position entries
            // keep old values.
            this._globalVertexPointLightColorXYZ_MulW_List[lightCounter] = new Vector4(0, 0, 0, 0);
        }


        #region apply global pointlight

        // Scales rgb of every slot by 4 and leaves the w slope alone, so a packed 0.5 becomes 2.
        for (int i = 0; i < this._globalVertexPointLightColorXYZ_MulW_List.Length; i++)
        {
            Vector4 color = this._globalVertexPointLightColorXYZ_MulW_List[i];
            float multiplyAttemanuationByN = 4;
            Vector4 multiplyRGBByThis = new Vector4(multiplyAttemanuationByN, multiplyAttemanuationByN, multiplyAttemanuationByN, 1f);
            color = Vector4.Scale(color, multiplyRGBByThis);
            this._globalVertexPointLightColorXYZ_MulW_List[i] = color;
        }




        // The keyword is chosen from the number of lights actually written, not from the limit.
        this.setCorrectVertexPointLightCountInShader(finalLightsAffectRendering);//in the investigation phase, use this multi_compile method.


        // The IDs were resolved at the start of Update, so both arrays are always sent under valid
        // property IDs.
        Shader.SetGlobalVectorArray(this._globalVertexPointLightColorXYZ_MulW_List_ShaderID, this._globalVertexPointLightColorXYZ_MulW_List);
        Shader.SetGlobalVectorArray(this._globalVertexPointLightPosXYZ_AddW_List_ShaderID, this._globalVertexPointLightPosXYZ_AddW_List);

        #endregion
    }

    void OnDisable()
    {
        // Clears all three keywords so none stays enabled once the manager stops updating.
        this.DisableAllVertexPointLightShaderKeyword();
        Debug.Log("---Disable " + this.GetType());
    }



    /// <summary>
    /// Maps 0–2 to 2, 3–4 to 4 and anything larger, including values above 8, to 8.
    /// </summary>
    int nextClosestLimit(int userDefineLightLimit)
    {
        if (userDefineLightLimit <= 2)
        {
            return 2;
        }
        else
        if (userDefineLightLimit <= 4)
        {
            return 4;
        }
        else
        {
            return CONST_MAX_VERTEX_POINTLIGHT_COUNT;
        }
    }

    /// <summary>
    /// Rebuilds only the pieces that are missing or the wrong length and leaves existing
    /// registrations in place.
    /// </summary>
    void initArrayIfNotReady()
    {
        if (null == activeVertexPointLightList)
        {
            activeVertexPointLightList = new List<C4VertexPointLight>(CONST_MAX_VERTEX_POINTLIGHT_COUNT);
            
            Debug.Log("Init activeVertexPointLightList");
        }
        if (this._globalVertexPointLightColorXYZ_MulW_List == null || this._globalVertexPointLightColorXYZ_MulW_List.Length != CONST_MAX_VERTEX_POINTLIGHT_COUNT)
        {
            this._globalVertexPointLightColorXYZ_MulW_List = new Vector4[CONST_MAX_VERTEX_POINTLIGHT_COUNT];
        }

        if (this._globalVertexPointLightPosXYZ_AddW_List == null || this._globalVertexPointLightPosXYZ_AddW_List.Length != CONST_MAX_VERTEX_POINTLIGHT_COUNT)
        {
            this._globalVertexPointLightPosXYZ_AddW_List = new Vector4[CONST_MAX_VERTEX_POINTLIGHT_COUNT];
        }
    }

    void initShaderIDIfNotReady()
    {
        if (_globalVertexPointLightColorXYZ_MulW_List_ShaderID == -1)
        {
            _globalVertexPointLightColorXYZ_MulW_List_ShaderID = Shader.PropertyToID("_globalVertexPointLightColorXYZ_MulW_List");
        }

        if (_globalVertexPointLightPosXYZ_AddW_List_ShaderID == -1)
        {
            _globalVertexPointLightPosXYZ_AddW_List_ShaderID = Shader.PropertyToID("_globalVertexPointLightPosXYZ_AddW_List");
        }
    }

    /// <summary>
    /// Gives slope x and offset y so that x·distance+y is 1 at FullIntensityRadius and 0 at
    /// FullIntensityRadius+FallOffRange. For example, radius 2 and falloff 4 give x = -0.25 and y =
    /// 1.5. The 0.01 floor keeps a zero falloff from dividing by zero.
    /// </summary>
    Vector2 convertFullIntensityRadius_FallOffRangeToMAD(float FullIntensityRadius, float FallOffRange)
    {
        FallOffRange = Mathf.Max(0.01f, FallOffRange);
        //x
        float zero_Equal_Pos = FullIntensityRadius;

        //y
        float one_Equal_Pos = FullIntensityRadius + FallOffRange;


        //(0-1)/(zeroEqualPos-oneEqualPos)
        float _FOMAD_xValue = (-1f) * (1f / (one_Equal_Pos - zero_Equal_Pos));
        //-1 * 0-(xValue)*oneEqualPos;
        float _FOMAD_yValue = (-1f) * _FOMAD_xValue * one_Equal_Pos;
        return new Vector2(_FOMAD_xValue, _FOMAD_yValue);
    }




    /// <summary>
    /// 0–2 lights select the 2-light keyword, 3–4 the 4-light one and 5–8 the 8-light one, after
    /// all three keywords are cleared.
    /// </summary>
    void setCorrectVertexPointLightCountInShader(int finalLightsAffectRendering)
    {
        this.DisableAllVertexPointLightShaderKeyword();
        if (finalLightsAffectRendering <= 2)
        {
            Shader.EnableKeyword(VertexPointLight2_MultiCompileKeyword);
        }
        else
        if (finalLightsAffectRendering <= 4)
        {
            Shader.EnableKeyword(VertexPointLight4_MultiCompileKeyword);
        }
        else
        if (finalLightsAffectRendering <= CONST_MAX_VERTEX_POINTLIGHT_COUNT)
        {
            Shader.EnableKeyword(VertexPointLight8_MultiCompileKeyword);
        }
        else
        {
            throw new System.NotSupportedException("Do not support more than 8 vertex point lights");
        }
    }



    void DisableAllVertexPointLightShaderKeyword()
    {
        Shader.DisableKeyword(VertexPointLight2_MultiCompileKeyword);
        Shader.DisableKeyword(VertexPointLight4_MultiCompileKeyword);
        Shader.DisableKeyword(VertexPointLight8_MultiCompileKeyword);
    }

    protected override void OnDestroy()
    {
        Debug.Log("DESTROY");
        base.OnDestroy();
    }

}
