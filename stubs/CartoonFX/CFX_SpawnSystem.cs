// Stand-in for the Cartoon FX effect pack's spawn system (CFX_SpawnSystem): a pool that hands out preloaded copies of effect objects.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of effect prefabs. GetNextObject hands out the next copy of a source object in
/// turn, preferring one that isn't active, and activates it. A source that wasn't preloaded gets a
/// pool of one copy on first use. The pool lives on one scene object (created when first needed).
/// </summary>
public class CFX_SpawnSystem : MonoBehaviour
{
	static CFX_SpawnSystem instance;

	public GameObject[] objectsToPreload = new GameObject[0];
	public int[] objectsToPreloadTimes = new int[0];

	[System.NonSerialized] readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
	[System.NonSerialized] readonly Dictionary<GameObject, int> nextIndex = new Dictionary<GameObject, int>();

	static CFX_SpawnSystem Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<CFX_SpawnSystem>();
				if (instance == null) { instance = new GameObject("CFX_SpawnSystem").AddComponent<CFX_SpawnSystem>(); }
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null) { instance = this; }
		for (int i = 0; i < objectsToPreload.Length; i++)
		{
			int times = i < objectsToPreloadTimes.Length ? objectsToPreloadTimes[i] : 1;
			PreloadObject(objectsToPreload[i], times);
		}
	}

	/// <summary>Next pooled copy of the source, activated (null for a null source).</summary>
	public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
	{
		if (sourceObj == null) { return null; }
		CFX_SpawnSystem pool = Instance;
		List<GameObject> copies;
		if (!pool.pools.TryGetValue(sourceObj, out copies)) { PreloadObject(sourceObj, 1); copies = pool.pools[sourceObj]; }
		copies.RemoveAll(c => c == null);   // copies destroyed since
		if (copies.Count == 0) { copies.Add(pool.MakeCopy(sourceObj)); }

		int start = pool.nextIndex[sourceObj] % copies.Count;
		int chosen = start;
		for (int k = 0; k < copies.Count; k++)
		{
			int i = (start + k) % copies.Count;
			if (!copies[i].activeSelf) { chosen = i; break; }
		}
		pool.nextIndex[sourceObj] = chosen + 1;
		GameObject go = copies[chosen];
		if (activateObject)
		{
			go.SetActive(false);    // restarts an effect that is still playing
			go.SetActive(true);
		}
		return go;
	}

	/// <summary>Makes poolSize inactive copies of the source ready (adds to an existing pool).</summary>
	public static void PreloadObject(GameObject sourceObj, int poolSize = 1)
	{
		if (sourceObj == null) { return; }
		CFX_SpawnSystem pool = Instance;
		List<GameObject> copies;
		if (!pool.pools.TryGetValue(sourceObj, out copies))
		{
			copies = new List<GameObject>();
			pool.pools[sourceObj] = copies;
			pool.nextIndex[sourceObj] = 0;
		}
		for (int i = 0; i < Mathf.Max(1, poolSize); i++) { copies.Add(pool.MakeCopy(sourceObj)); }
	}

	GameObject MakeCopy(GameObject sourceObj)
	{
		GameObject copy = Instantiate(sourceObj);
		copy.name = sourceObj.name;
		copy.SetActive(false);
		copy.transform.SetParent(transform, true);
		return copy;
	}
}
