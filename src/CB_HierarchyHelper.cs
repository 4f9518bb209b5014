/*
 * Resolves body parts of a rigged model to Transforms under a fixed root path, in edit mode as
 * well as play mode. getParts finds the root when needed and first tries the part's known relative
 * path. If that fails, it searches by the last path segment through FindDepthreathFirstRecursive,
 * and for a weapon part still missing it creates an anchor under the matching hand. Results are
 * cached per Part, and the cache is cleared whenever the root is found again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class CB_HierarchyHelper : MonoBehaviour 
{
    public enum Part
    {
        Hand_Left,
        Hand_Right,
        Head,
        Foot_Left,
        Foot_Right,
        Weapon_L,
        Weapon_R,
        Mesh_Root,
    }

    Transform root;
    [NonSerialized]
    string[] PartsToGameObjectName = new string[]{
		"Spine1_M/Chest_M/Scapula_L/Shoulder_L/Elbow_L/Wrist_L",
		"Spine1_M/Chest_M/Scapula_R/Shoulder_R/Elbow_R/Wrist_R",
		"Spine1_M/Chest_M/Neck_M/Head_M",
		"Hip_L/Knee_L/Ankle_L",
		"Hip_R/Knee_R/Ankle_R",
		"Spine1_M/Chest_M/Scapula_L/Shoulder_L/Elbow_L/Wrist_L/Weapon_L",
		"Spine1_M/Chest_M/Scapula_R/Shoulder_R/Elbow_R/Wrist_R/Weapon_R"
	};

    string rootPath = "Group/Main/DeformationSystem/Root_M";

    void Start()
    {
        if (root == null)
        {
            this.root = transform.Find(rootPath);
            cache.Clear();
        }
    }

    void OnEnable()
    {
        if (root == null)
        {
            this.root = transform.Find(rootPath);
            cache.Clear();
        }
    }

    Dictionary<Part, Transform> cache = new Dictionary<Part, Transform>();
    public Transform getParts(Part p)
    {
        //リソース削除などがあるのでstartに置いておいちゃだめ
        if (root == null)
        {
            this.root = transform.Find(rootPath);
            cache.Clear();
        }

        if(root == null)
        {
            return null;
        }
        // This check comes before the cache and the path lookup, because Mesh_Root would index
        // past the end of PartsToGameObjectName.
        if(p == Part.Mesh_Root)
        {
            return this.transform;
        }
        Transform result;
        // Found parts, including generated weapon anchors, are cached per Part. The cache is
        // cleared whenever the root has to be found again.
        if(cache.TryGetValue(p,out result))
        {
            return result;
        }

        string path = PartsToGameObjectName[(int)p];

        result = root.Find(path);
        if (result == null)
        {
            string[] pathSplit = path.Split('/');
            if (pathSplit.Length > 0)
            {
                //全体検索
                result = this.transform.FindDepthreathFirstRecursive(pathSplit[pathSplit.Length-1]);
            }
        }
        //知っているパスを手入力で入れるため、ウエポンパスを毎回書き加えるのは困難であり ゆえに穴開きは
        //またいでも強行突破してよい。 それぞれの名前の敵が居ない場合は　とりあえずNullになってそのうち落ちる技にする
        if (result == null)
        {
            if(p == Part.Weapon_L || p == Part.Weapon_R)
            {
                GameObject obj = new GameObject();
                if (p == Part.Weapon_L)
                {
                    obj.name = "Weapon_L";

                    // The recursive getParts call resolves and caches the hand first. If the hand
                    // is missing, null is returned before the weapon is cached, so a later call
                    // tries again.
                    Transform handLeft = this.getParts(Part.Hand_Left);
                    if (handLeft == null)
                    {
                        return null;
                    }
                    obj.transform.parent = handLeft;
                    //左手ウエポンの位置・・・
                    obj.transform.localPosition = new Vector3(0.0503f, -0.0066f, 0.0058f);
                    obj.transform.localEulerAngles = new Vector3(0.0f, 90.0f, -180.0f);
                    obj.transform.localScale = Vector3.one;
                }
                else
                {
                    obj.name = "Weapon_R";
                    Transform handRight = this.getParts(Part.Hand_Right);
                    if (handRight == null)
                    {
                        return null;
                    }
                    obj.transform.parent = handRight;
                    //右手ウエポンの位置・・・
                    obj.transform.localPosition = new Vector3(-0.0503f, 0.0066f, -0.0058f);
                    obj.transform.localEulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
                    obj.transform.localScale = Vector3.one;
                }
                result = obj.transform;
            }
        }
        // A null result for a non-weapon part is cached too, so that part is not looked up
        // again until the root is found again.
        cache.Add(p, result);
        return result;
    }
}
