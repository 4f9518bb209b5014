/*
 * Shows a unit's thumbnail sprite, class shield and rarity base. Set clears the icon, then takes
 * the sprite from CPerSceneCache or queues LoadThumb, which loads the CB_UnitAsset and caches it.
 * Because loading is deferred, each step first checks that _unitdata still refers to the same unit
 * before it touches the renderer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CUnitThumbView : MonoBehaviour {

	public SpriteRenderer IconRenderer;
    public GameObject[] RarityBase;
	public GameObject[] RarityLong;
	public GameObject[] RarityShort;
	public enum ThumbType
	{
		Normal, 
		WithDiscription
	}

	public GameObject ClassShieldPerfab;
	public Transform ClassShieldTrs;
	[SerializeField][HideInInspector]CClassShield _classShield;
	/// <summary>
	/// Created from ClassShieldPerfab under ClassShieldTrs on first access.
	/// </summary>
	public CClassShield ClassShield
	{
		get {
			if(_classShield == null)
			{
				_classShield = Instantiate(ClassShieldPerfab).GetComponent<CClassShield>();
				_classShield.transform.SetParent(ClassShieldTrs);
				_classShield.transform.Reset();
            }
			return _classShield;
		}
    }
    CB_UnitData _unitdata;
	public void Set(CB_UnitData unitdata)
	{
		// Clearing first means no earlier unit's icon stays visible while a load is pending. A
		// null unit stops here and leaves the shield and rarity as they were.
		IconRenderer.sprite = null;
		_unitdata = unitdata;
		if (unitdata == null) return;
		if (CPerSceneCache.Contain(unitdata.m_unitAssetId))
		{
            var obj = CPerSceneCache.GetObject<CB_UnitAsset>(unitdata.m_unitAssetId);
			IconRenderer.sprite = obj.QuadThumb;
        }
		else
		{
			CB_Coroutine_Utility.SubAction++;
            CB_Coroutine_Utility.Next(LoadThumb(unitdata));
		}
		ClassShield.Set(unitdata.m_class[0]);
		ClassShield.SetRarityBoard(unitdata.dbData.m_rarity);
		for(int i = 0; i < RarityBase.Length; i++)
		{
			if(RarityBase[i] != null){
                RarityBase[i].gameObject.SetActive(false);
            }
		}
		// Only rarities 3 to 5 show a base, indexed by rarity, so RarityBase needs at least six
		// entries.
		if(unitdata.dbData.m_rarity <= 5 && unitdata.dbData.m_rarity >= 3)
			RarityBase[unitdata.dbData.m_rarity].gameObject.SetActive(true);
	}

	IEnumerator LoadThumb(CB_UnitData unitdata)
	{
		if (_unitdata != unitdata) yield break;
		// The cache is checked again, since an earlier queued load may already have stored this
		// asset.
		if (CPerSceneCache.Contain(unitdata.m_unitAssetId))
		{
            var obj = CPerSceneCache.GetObject<CB_UnitAsset>(unitdata.m_unitAssetId);
			IconRenderer.sprite = obj.QuadThumb;
        }
		else
		{
			CAssetLoader.ObjectLoader<CB_UnitAsset> load = new CAssetLoader.ObjectLoader<CB_UnitAsset>();
        	yield return CB_Coroutine.StartNewCoroutine(load.GetAsset(unitdata.m_unitAssetId));
			// Drops the result if Set was called with another unit during the load.
			if (_unitdata != unitdata) yield break;
			IconRenderer.sprite = load.obj.QuadThumb;
			CPerSceneCache.SetObject(unitdata.m_unitAssetId, load.obj);
		}
	}

	public void SetType(ThumbType type)
	{
		if(type == ThumbType.Normal)
		{
			for(int i = 0; i < RarityShort.Length; i++)
			{
				RarityShort[i].gameObject.SetActive(true);
			}
			for(int i = 0; i < RarityLong.Length; i++)
			{
				RarityLong[i].gameObject.SetActive(false);
			}
		}
		else if(type == ThumbType.WithDiscription)
		{
			for(int i = 0; i < RarityShort.Length; i++)
			{
				RarityShort[i].gameObject.SetActive(false);
			}
			for(int i = 0; i < RarityLong.Length; i++)
			{
				RarityLong[i].gameObject.SetActive(true);
			}
		}
	}
}
