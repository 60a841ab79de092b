/*
 * Spawns creatures at random points in an area on a repeating interval read from a slot, using its
 * own clock that advances every frame even while spawning is off.
 */
using System;
using UnityEngine;
using DG.Tweening;
using DOTweenExtension;

public class AutoSpawnCreature : MonoBehaviour
{
    public ObjectPool objectPool;
    public IAutoSpawnCreatureSlot slot;
    public Area autoSpawnArea;
    public Action<Vector3, ObjectPool> spawnCreatureFunction;

    private float time;
    private float nextSpawnTime;

    private void Start()
    {
        RandomizeStartTime();
    }
    
    void Update()
    {
        if (slot != null && spawnCreatureFunction != null && slot.IsAutoSpawnEnabled)
        {
            if (time >= nextSpawnTime)
            {
                spawnCreatureFunction(autoSpawnArea.GetRandomPosition(), objectPool);
                // Skips all missed intervals so at most one spawn happens per frame: with interval
                // 2, next 4 and time 9.1, it spawns once and moves next to 10.
                while (time >= nextSpawnTime)
                {
                    nextSpawnTime += slot.AutoSpawnInterval;
                }
            }
        }
        
        time += Time.deltaTime;
    }

    public void RandomizeStartTime()
    {
        if (slot != null)
        {
            // A random offset within one interval staggers the first spawn.
            nextSpawnTime = time + UnityEngine.Random.Range(0f, slot.AutoSpawnInterval);
        }
    }

    public void ResetPreviousSpawnTime()
    {
        if (slot != null)
        {
            nextSpawnTime = time + slot.AutoSpawnInterval;
        }
    }

    private void OnDestroy()
    {
        if (objectPool != null)
        {
            objectPool.DestroyPoolImmediate();
        }
    }
}
