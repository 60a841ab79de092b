/*
 * Splits totalAmount into 150 coins and spawns them through the CoinManager singleton at random
 * points in coinSpawnArea over roughly 0.4 seconds. StartSpawnCoins starts that coroutine, and
 * EndAndCleanUp separately removes this object two seconds after it is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GoldenStingrayEffect : MonoBehaviour
{
	public Area coinSpawnArea;
    public BigNumber totalAmount;
    public Animator animator;
    
	void Start()
	{
	}

    public void StartSpawnCoins()
    {
        StartCoroutine(SpawnCoinsCoroutine());
    }
	
	private IEnumerator SpawnCoinsCoroutine()
    {
        int loops = 50;
        float duration = 0.4f;
        float interval = duration / loops;
        int coinsPerSpawn = 3;
        int totalNumberOfCoins = coinsPerSpawn * loops;

        // Floor division leaves a remainder below 150, so the first remainder coins get one extra
        // to keep the sum equal to totalAmount: 1000 gives 6 per coin and a remainder of 100, so
        // coins 0–99 carry 7.
        BigNumber amountPerCoin = BigNumber.Floor(totalAmount / totalNumberOfCoins);
        BigNumber remainderBigNumber = totalAmount - amountPerCoin * totalNumberOfCoins;
        int remainder = remainderBigNumber.ToInt32();
        float t = 0.0f;
        float nextInterval = 0.0f;
        int count = 0;
        int extraGold = 0;
        
        while (t < duration)
        {
            // A frame longer than one interval (about 8 ms) runs several batches here to catch up.
            while (t >= nextInterval)
            {
                for (int a = 0; a < coinsPerSpawn; a++)
                {
                    if (remainder > count)
                    {
                        extraGold = 1;
                    }
                    else
                    {
                        extraGold = 0;
                    }
                    MonoSingleton<CoinManager>.Instance.SpawnCoin(amountPerCoin + extraGold, coinSpawnArea.GetRandomPosition());
                    count++;
                }
                
                nextInterval += interval;
            }

            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }
        // Spawns any coins the timed loop did not reach, bringing count up to totalNumberOfCoins.
        while (count < totalNumberOfCoins)
        {
            if (remainder > count)
            {
                extraGold = 1;
            }
            else
            {
                extraGold = 0;
            }
            MonoSingleton<CoinManager>.Instance.SpawnCoin(amountPerCoin + extraGold, coinSpawnArea.GetRandomPosition());
            count++;
        }
    }

    public void EndAndCleanUp()
    {
        // Runs the deactivate and destroy callback after a 2-second interval.
        Tween tween = DOTween.Sequence().AppendInterval(2.0f).AppendCallback(() =>
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
            
        });
    }
}
