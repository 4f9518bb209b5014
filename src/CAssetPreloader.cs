/*
 * Warms up assets: each id is loaded into the CAssetLoader cache, one GameObject copy is
 * instantiated and destroyed, and a frame is yielded on every third id (0, 3, 6…); Clean empties
 * the cache.
 */
using System.Collections;
using UnityEngine;

public class CAssetPreloader : MonoBehaviour
{
	public string[] ids;

	public IEnumerator Load()
	{
		for (int i = 0; i < ids.Length; i++)
		{
			yield return StartCoroutine(CAssetLoader.LoadOnCache(ids[i]));
			GameObject asset = CAssetLoader.GetAsset<GameObject>(ids[i]);
			if (asset != null)
			{
				GameObject instance = Object.Instantiate(asset);
				if (i % 3 == 0)
				{
					yield return 0;
				}
				Object.Destroy(instance);
			}
		}
		yield return 0;
	}

	public IEnumerator Clean()
	{
		CAssetLoader.CleanCache();
		yield break;
	}
}
