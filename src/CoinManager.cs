using UnityEngine;

/// <summary>
/// Makes the coins (Drop) that show gold being won: single coins, a coin thrown along a path,
/// a burst of coins from a kill or a finished skill. The gold itself is paid by the caller; the
/// coins only carry the displayed amount to the counter. Coins come from the "Coin" pool when the
/// scene has one, else from coinPrefab, else are built plainly.
/// </summary>
public class CoinManager : MonoSingleton<CoinManager>
{
    public const string COIN_POOL_NAME = "Coin";

    /// <summary>Where relic particles fly to.</summary>
    public Transform relicIcon;
    /// <summary>Where coins fly to when collected; the UI's gold icon when unset.</summary>
    public Transform goldTarget;
    public Vector3 defaultGoldTargetPosition = new Vector3(-400f, 900f, 0f);

    public Drop coinPrefab;
    public int coinLayer;
    public float coinRadius = 40f;
    /// <summary>Coins a burst is split into, at most.</summary>
    public int maxCoinsPerBurst = 10;
    /// <summary>A burst's coins land about this fraction of the explosion force away.</summary>
    public float burstSpreadFactor = 0.3f;
    /// <summary>How far a single coin falls below where it appears.</summary>
    public float singleCoinFall = 150f;

    public Vector3 GetGoldTargetPosition()
    {
        if (goldTarget != null)
        {
            return goldTarget.position;
        }
        if (MonoSingleton<UIManager>.isInstanceReady && MonoSingleton<UIManager>.Instance.goldIcon != null)
        {
            return MonoSingleton<UIManager>.Instance.goldIcon.transform.position;
        }
        return defaultGoldTargetPosition;
    }

    /// <summary>One coin at position, falling a little to a random spot below it.</summary>
    public Drop SpawnCoin(BigNumber amount, Vector3 position)
    {
        Vector3 land = position + new Vector3(Random.Range(-coinRadius, coinRadius), -singleCoinFall, 0f);
        return CreateCoinDrop(amount, position, land);
    }

    /// <summary>One coin from startPos that lands at midPos.</summary>
    public Drop CreateCoinDrop(BigNumber amount, Vector3 startPos, Vector3 midPos)
    {
        Drop coin = CreateCoin();
        coin.Launch(amount, startPos, midPos);
        return coin;
    }

    /// <summary>A burst of coins carrying totalAmount, from the active monster (or the centre).</summary>
    public void CreateCoinExplosion(BigNumber totalAmount)
    {
        Vector3 center = Vector3.zero;
        if (MonoSingleton<MonsterSystem>.isInstanceReady && MonsterSystem.Instance.ActiveMonster != null)
        {
            center = MonsterSystem.Instance.ActiveMonster.GetBodyPosition();
        }
        CreateCoinBurst(totalAmount, center, maxCoinsPerBurst);
    }

    /// <summary>
    /// Splits totalAmount over up to coinCount coins (never more coins than whole gold), the first
    /// coins carrying the remainder, thrown out around position.
    /// </summary>
    public void CreateCoinBurst(BigNumber totalAmount, Vector3 position, int coinCount)
    {
        if (totalAmount <= BigNumber.ZERO)
        {
            return;
        }
        int count = Mathf.Max(1, coinCount);
        if (totalAmount < new BigNumber(count))
        {
            count = Mathf.Max(1, BigNumber.Floor(totalAmount).ToInt32());
        }

        BigNumber perCoin = BigNumber.Floor(totalAmount / count);
        BigNumber remainder = totalAmount - perCoin * count;
        for (int i = 0; i < count; i++)
        {
            BigNumber coinAmount = i == 0 ? perCoin + remainder : perCoin;
            float force = MonoSingleton<DropsManager>.Instance.GetExplosionForce() * burstSpreadFactor;
            Vector2 direction = Random.insideUnitCircle.normalized;
            if (direction == Vector2.zero)
            {
                direction = Vector2.down;
            }
            Vector3 land = position + new Vector3(direction.x * force, direction.y * force * 0.5f - singleCoinFall, 0f);
            CreateCoinDrop(coinAmount, position, land);
        }
    }

    Drop CreateCoin()
    {
        GameObject coinObject = null;
        if (MonoSingleton<ObjectPoolManager>.Instance.HasPool(COIN_POOL_NAME))
        {
            coinObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool(COIN_POOL_NAME).RequestObject();
        }
        if (coinObject == null && coinPrefab != null)
        {
            coinObject = Instantiate(coinPrefab.gameObject);
        }
        if (coinObject == null)
        {
            coinObject = new GameObject("Coin");
            CircleCollider2D circle = coinObject.AddComponent<CircleCollider2D>();
            circle.radius = coinRadius;
            circle.isTrigger = true;
            coinObject.AddComponent<Drop>();
        }
        coinObject.layer = coinLayer;
        Drop coin = coinObject.GetComponent<Drop>();
        if (coin == null)
        {
            coin = coinObject.AddComponent<Drop>();
        }
        return coin;
    }
}
