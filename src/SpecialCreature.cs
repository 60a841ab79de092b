using UnityEngine;

/// <summary>
/// The colossal crab and its crablings (NukePowerUp): while active they strike the active monster
/// once, for <see cref="damage"/>, when they touch its body (its bodyCollider trigger, or passing
/// over the body). Init readies the crab for a new dive; a pooled crabling is ready again each
/// time it is taken out of the pool (enabled).
/// </summary>
public class SpecialCreature : MonoBehaviour
{
    /// <summary>Damage of one strike, set by the power-up before each dive or launch.</summary>
    public BigNumber damage;

    private bool hasHit;

    /// <summary>Readies a new dive: the next touch of the monster strikes again.</summary>
    public void Init()
    {
        hasHit = false;
    }

    private void OnEnable()
    {
        hasHit = false;
    }

    private void Update()
    {
        if (hasHit)
        {
            return;
        }
        Monster monster = GetTargetMonster();
        if (monster != null && monster.IsPointOnBody(transform.position))
        {
            HitMonster(monster);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (hasHit)
        {
            return;
        }
        Monster monster = GetTargetMonster();
        if (monster != null && other != null && other == monster.bodyCollider)
        {
            HitMonster(monster);
        }
    }

    private static Monster GetTargetMonster()
    {
        if (!MonoSingleton<MonsterSystem>.isInstanceReady)
        {
            return null;
        }
        Monster monster = MonoSingleton<MonsterSystem>.Instance.ActiveMonster;
        if (monster == null || !monster.IsAlive || !monster.gameObject.activeInHierarchy)
        {
            return null;
        }
        return monster;
    }

    private void HitMonster(Monster monster)
    {
        hasHit = true;
        monster.Hit(BigNumber.Round(damage), false, transform.position);
    }
}
