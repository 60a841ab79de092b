/*
 * Keeps reusable instances of one prefab so they can be handed out and taken back instead of being
 * created and destroyed each time. RequestObject moves an object from the inactive list to the
 * active list, and ReturnObject moves it back and deactivates it. InitPool must run first to
 * prefill initialSize objects, either at once or spread over frames by a coroutine. Each new
 * object gets a PooledObject component that points back here, so disabling it can return it
 * automatically, and any registered instantiated handler is run on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ObjectPool : MonoBehaviour
{
    private const int ASYNC_LOAD_COUNT = 50;   // number of instantiation per update when InitPoolAsync
    public string poolName;
    public GameObject pooledObjectPrefab;
    public Transform poolContainer;
    public int initialSize;
    public enum GrowMode
    {
        None,                   // Returns null when no inactive object is left
        AutoGrow,               // Will increase pooled object count
        RecycleFirst            // Will recycle active object and return
    }
    public GrowMode growMode = GrowMode.AutoGrow;
    public bool autoReturnWhenDisabled = false;

    private bool isInit = false;
    /// <summary>
    /// Every pooled object is in exactly one of these two lists. activePool keeps request order, so
    /// index 0 is the object handed out longest ago.
    /// </summary>
    private List<GameObject> inactivePool = new List<GameObject>();
    private List<GameObject> activePool = new List<GameObject>();
    private Action<GameObject> instantiatedHandler;

    public bool IsInit
    {
        get
        {
            return isInit;
        }
    }

    public void InitPool(bool isAsync = false)
    {
        if (isInit)
        {
            return;
        }

        if (!isAsync)
        {
            if (pooledObjectPrefab != null)
            {
                for (int i = 0; i < initialSize; i++)
                {
                    inactivePool.Add(InstantiatePooledObject());
                }
            }
            isInit = true;
        }
        else
        {
            // StartCoroutine runs the coroutine up to its first yield before returning, so isInit
            // is already true when this call ends.
            StartCoroutine(InitPoolAsync());
        }
    }

    private IEnumerator InitPoolAsync()
    {
        if (isInit)
        {
            yield break;
        }

        if (pooledObjectPrefab != null)
        {
            inactivePool.Add(InstantiatePooledObject());
        }
        isInit = true;

        if (pooledObjectPrefab != null)
        {
            for (int i = 1; i < initialSize; i++)
            {
                // Yields one frame per ASYNC_LOAD_COUNT objects: with initialSize 120, objects
                // 0-49 are made in the first frame, 50-99 in the next and 100-119 in the third.
                if (i % ASYNC_LOAD_COUNT == 0)
                {
                    yield return null;
                }

                inactivePool.Add(InstantiatePooledObject());
            }
        }
    }

    public IEnumerator LoadAsyncCoroutine()
    {
        yield return StartCoroutine(InitPoolAsync());
    }

    public GameObject RequestObject()
    {
        GameObject returnObject;

        // With no inactive object left, growMode decides: AutoGrow makes a new object,
        // RecycleFirst takes back the oldest active one, and None returns null and leaves the
        // lists unchanged.
        if (inactivePool.Count == 0)
        {
            switch (growMode)
            {
                case GrowMode.AutoGrow:
                    returnObject = InstantiatePooledObject();
                    break;
                case GrowMode.RecycleFirst:
                    if (activePool.Count > 0)
                    {
                        returnObject = activePool[0];
                        activePool.Remove(returnObject);
                        // Auto-return is switched off while the object is disabled, so its
                        // OnDisable does not push it into the inactive list, and then the saved
                        // setting is restored.
                        bool currentState = returnObject.GetComponent<PooledObject>().autoReturnWhenDisabled;

                        returnObject.GetComponent<PooledObject>().autoReturnWhenDisabled = false;
                        returnObject.SetActive(false);
                        returnObject.GetComponent<PooledObject>().autoReturnWhenDisabled = currentState;
                    }
                    else
                    {
                        return null;
                    }
                    break;
                default:
                    return null;
            }
        }
        else
        {
            returnObject = inactivePool[0];
            inactivePool.Remove(returnObject);
        }

        activePool.Add(returnObject);

        return returnObject;
    }

    public void ReturnObject(GameObject returnedObject)
    {
        if (activePool.Contains(returnedObject))
        {
            // The lists are updated before SetActive(false), so the OnDisable auto-return that
            // fires next finds the object no longer active and does nothing.
            activePool.Remove(returnedObject);
            inactivePool.Add(returnedObject);

            // Just to double make sure it returns properly.
            if (returnedObject.activeSelf)
            {
                returnedObject.SetActive(false);
            }
        }
    }

    public void DeactivateAll()
    {
        // Each pass removes activePool[0], either through OnDisable auto-return or through
        // ReturnObject, so the loop ends; ReturnObject does nothing if auto-return already moved
        // the object.
        while (activePool.Count > 0)
        {
            GameObject go = activePool[0];
            go.SetActive(false);
            ReturnObject(go);
        }
    }

    private GameObject InstantiatePooledObject()
    {
        GameObject go = Instantiate(pooledObjectPrefab);
        go.transform.SetParent(poolContainer);
        go.SetActive(false);

        PooledObject po = go.GetComponent<PooledObject>();
        if (po == null)
        {
            po = go.AddComponent<PooledObject>();
        }
        po.objectPool = this;

        // Only a true value is copied, so a PooledObject already on the prefab with auto-return on
        // keeps it even when the pool's flag is false.
        if (autoReturnWhenDisabled)
        {
            po.autoReturnWhenDisabled = autoReturnWhenDisabled;
        }

        if (instantiatedHandler != null)
        {
            instantiatedHandler(go);
        }

        return go;
    }

    public void DestroyPool()
    {
        StartCoroutine(WaitAndDestroyPool());
    }

    private IEnumerator WaitAndDestroyPool()
    {
        // Checks once a second until every handed-out object is back, then destroys the inactive
        // ones in batches per frame and removes only this component, not the container.
        while (activePool.Count > 0)
        {
            yield return new WaitForSeconds(1);
        }

        for (int i = 0; i < inactivePool.Count; i++)
        {
            Destroy(inactivePool[i]);
            if (i % ASYNC_LOAD_COUNT == 0)
            {
                yield return null;
            }
        }
        inactivePool.Clear();

        Destroy(this);
    }


    public void DestroyPoolImmediate()
    {
        for (int i = 0; i < activePool.Count; i++)
        {
            Destroy(activePool[i]);
        }
        activePool.Clear();

        for (int i = 0; i < inactivePool.Count; i++)
        {
            Destroy(inactivePool[i]);
        }
        inactivePool.Clear();

        Destroy(this);
    }

    public void AddInstantiatedHandler(Action<GameObject> handler)
    {
        if (handler == null)
        {
            return;
        }

        // A handler added after initialization runs on every existing object now, so together with
        // later instantiations it sees each object once.
        if (isInit)
        {
            for (int i = 0; i < activePool.Count; i++)
            {
                handler(activePool[i]);
            }

            for (int i = 0; i < inactivePool.Count; i++)
            {
                handler(inactivePool[i]);
            }
        }

        instantiatedHandler += handler;
    }

    public void RemoveInstantiatedHandler(Action<GameObject> handler)
    {
        if (handler == null)
        {
            return;
        }

        instantiatedHandler -= handler;
    }

    public List<GameObject> GetAllActiveObjects()
    {
        return new List<GameObject>(activePool);
    }
}
