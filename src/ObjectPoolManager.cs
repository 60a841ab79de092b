/*
 * Keeps a name-keyed registry of ObjectPool components that all live on this singleton's
 * GameObject, and forwards requests to them by name. Pools arrive in two ways: CreatePool adds and
 * configures a new component, while LoadAsyncCoroutine picks up uninitialized pools already
 * attached and fills them one after another. Destroying a pool removes its name at once, even when
 * the pool itself waits before it is torn down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ObjectPoolManager : MonoSingleton<ObjectPoolManager>
{
    private Dictionary<string, ObjectPool> objectPools = new Dictionary<string, ObjectPool>();

    protected override void init()
    {
        base.init();
    }

    public IEnumerator LoadAsyncCoroutine()
    {
        Debug.Log("Loading ObjectPoolManager...");

        var allPools = GetComponents<ObjectPool>();
        for (int i = 0; i < allPools.Length; i++)
        {
            if (!allPools[i].IsInit)
            {
                // Skips pools that are already registered, such as ones from CreatePool with
                // isInit false, so they are not renamed and added twice.
                if (!objectPools.ContainsValue(allPools[i]))
                {
                    AddPool(allPools[i]);
                }
                yield return StartCoroutine(allPools[i].LoadAsyncCoroutine());
                yield return null;
            }
        }
    }

    private void AddPool(ObjectPool objectPool)
    {
        // An empty or taken name becomes "ObjectPool" plus a number counting up from count + 1
        // until free, so each registered pool has a unique key.
        int suffix = objectPools.Count + 1;
        // With two pools registered and a new pool named "", suffix starts at 3 and the pool
        // becomes ObjectPool3, or ObjectPool4 if that name is taken.
        while (objectPools.ContainsKey(objectPool.poolName) || objectPool.poolName == string.Empty)
        {
            string newName = "ObjectPool" + suffix++;
            Debug.LogWarning("ObjectPool named [" + objectPool.poolName + "] already exists. It has been renamed to " + newName);
            objectPool.poolName = newName;
        }
        objectPools.Add(objectPool.poolName, objectPool);
    }

    private void RemovePool(string poolName)
    {
        if (objectPools.ContainsKey(poolName))
        {
            objectPools.Remove(poolName);
        }
        else
        {
            Debug.LogError("ObjectPool named [" + poolName + "] not found.");
        }
    }

    public ObjectPool GetPool(string poolName)
    {
        if (objectPools.ContainsKey(poolName))
        {
            return objectPools[poolName];
        }
        else
        {
            Debug.LogError("ObjectPool named [" + poolName + "] not found.");
        }
        return null;
    }

    /// <summary>
    /// Unlike GetPool, this checks without logging an error when the name is missing.
    /// </summary>
    public bool HasPool(string poolName)
    {
        return objectPools.ContainsKey(poolName);
    }


    public ObjectPool CreatePool(string poolName, GameObject pooledObjectPrefab, Transform poolContainer = null, int initialSize = 10,
                                            ObjectPool.GrowMode growMode = ObjectPool.GrowMode.AutoGrow, bool autoReturnWhenDisabled = true,
                                            Action<GameObject> instantiatedHandler = null, bool isAsync = false, bool isInit = true)
    {
        ObjectPool newObjectPool = this.gameObject.AddComponent<ObjectPool>();
        newObjectPool.poolName = poolName;
        newObjectPool.pooledObjectPrefab = pooledObjectPrefab;
        newObjectPool.poolContainer = poolContainer;
        newObjectPool.initialSize = initialSize;
        newObjectPool.growMode = growMode;
        newObjectPool.autoReturnWhenDisabled = autoReturnWhenDisabled;
        // The handler is attached before initialization so it runs on every object the pool
        // creates; a null handler is ignored.
        newObjectPool.AddInstantiatedHandler(instantiatedHandler);

        AddPool(newObjectPool);

        // With isInit false the pool stays empty until InitPool or the manager's
        // LoadAsyncCoroutine runs.
        if (isInit)
        {
            newObjectPool.InitPool(isAsync);
        }

        return newObjectPool;
    }

    public void DestroyPool(ObjectPool objectPool)
    {
        if (objectPool != null)
        {
            // The name is freed right away, so requests by name fail at once while the pool still
            // waits for its active objects.
            RemovePool(objectPool.poolName);
            objectPool.DestroyPool();
        }
    }

    public void DestroyPool(string poolName)
    {
        // An unknown name logs an error and passes null on, and the overload then ignores it.
        ObjectPool pool = GetPool(poolName);
        DestroyPool(pool);
    }

    public void DestroyPoolImmediate(ObjectPool objectPool)
    {
        if (objectPool != null)
        {
            RemovePool(objectPool.poolName);
            objectPool.DestroyPoolImmediate();
        }
    }

    public void DestroyPoolImmediate(string poolName)
    {
        ObjectPool pool = GetPool(poolName);
        DestroyPoolImmediate(pool);
    }

    public GameObject RequestObject(string poolName)
    {
        ObjectPool objectPool = GetPool(poolName);
        if (objectPool != null)
        {
            return objectPool.RequestObject();
        }
        else
        {
            return null;
        }
    }
}
