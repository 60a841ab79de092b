/*
 * Splits a total coin amount into 150 coins spawned in batches of three over about 0.4 seconds,
 * with a one-unit gem flying to the player's gem counter for each coin spawned in that window.
 * Start must have run before StartSpawnCoins, since it sets the gem pool and destination.
 * EndAndCleanUp destroys the object two seconds after it is called.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class GoldenStingraySwarmEffect : MonoBehaviour 
{
	public Area coinSpawnArea;
	public BigNumber totalCoinAmount;
	public GameObject[] goldenRays;
	
	private Vector3 gemDestination;
	private ObjectPool gemPool;

    private void Start()
    {
		gemDestination = MonoSingleton<UIManager>.Instance.playerGemText.transform.position;
		gemDestination.x -= 45;
		gemPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("Gem");
    }

	public void StartSpawnCoins()
	{
		StartCoroutine(SpawnCoinsCoroutine());
	}

	private IEnumerator SpawnCoinsCoroutine()
	{
		int loops = 50;
		float duration = 0.4f;
		float interval = duration / (float)loops;
		int coinsPerSpawn = 3;
		int totalNumberOfCoins = coinsPerSpawn * loops;
		// Example: 1000 over 150 coins gives 6 per coin with a remainder of 100, so the first 100
		// coins carry 7 and the last 50 carry 6, which totals 1000.
		BigNumber amountPerCoin = BigNumber.Floor(totalCoinAmount / (BigNumber)totalNumberOfCoins);
		// This amount is spread one unit per coin over the first coins (if remainder isnt 0)
		BigNumber remainderBigNumber = totalCoinAmount - (amountPerCoin * (BigNumber)totalNumberOfCoins);
		int remainder = remainderBigNumber.ToInt32();
		float t = 0;
		float nextInterval = 0;
		int count = 0;
		int extraGold = 0;

		while(t < duration)
		{
			// Catches up on every 0.008 second interval that passed during the last frame, so a 60
			// fps frame spawns about two batches.
			while(t >= nextInterval)
			{
				for(int i = 0; i < coinsPerSpawn; i++)
				{
					if(remainder > count)
						extraGold = 1;
					else
						extraGold = 0;

					MonoSingleton<CoinManager>.Instance.SpawnCoin(amountPerCoin + (BigNumber)extraGold, coinSpawnArea.GetRandomPosition());

                    GameObject g = gemPool.RequestObject();
                    Gem gem = g.GetComponent<Gem>();
                    gem.amount = 1;
					gem.transform.DOComplete();
					gem.SetPosition(coinSpawnArea.GetRandomPosition());
					g.SetActive(true);
					
					// Animate Gem to move to Counter
					DOTween.Sequence()
						.AppendInterval(2)
						.Append(gem.transform.DOMove(gemDestination, 0.8f, false).SetEase(Ease.InCubic));
					
					count += 1;
				}
				
				nextInterval += interval;
			}
		
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime;
		}

		// Coins not spawned before the 0.4 seconds ran out are paid here, without gems, so the
		// full amount is still spawned.
		while(count < totalNumberOfCoins) // Spawn the remaining coins
		{	
			if(remainder > count)
				extraGold = 1;
			else
				extraGold = 0;
			
			MonoSingleton<CoinManager>.Instance.SpawnCoin(amountPerCoin + (BigNumber)extraGold, coinSpawnArea.GetRandomPosition());

			count += 1;
		}
	}

	//Destroy
	public void EndAndCleanUp()
	{
		DOTween.Sequence()
			.AppendInterval(2)
			.AppendCallback(() => {
			gameObject.SetActive(false);
			GameObject.Destroy(this.gameObject);
		});
	}
}
