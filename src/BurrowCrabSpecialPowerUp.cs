using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Burrow crab: each launch sends a crab under the ground to burst out beneath the active monster
/// and strike it for damageMultiplier times the crabs' average damage. Launches made while one is
/// under way queue up; the power-up stays active until the last crab has struck.
/// </summary>
public class BurrowCrabSpecialPowerUp : PowerUp
{
    public float damageMultiplier = 100f;
    public Transform crabTransform;
    /// <summary>How far below the monster the crab travels, and how long it takes to rise or sink.</summary>
    public float burrowDepth = 300f;
    public float riseDuration = 0.4f;

    private int pendingLaunches;
    private bool isLaunching;

    public override void Activate()
    {
        Init();
        pendingLaunches++;
        if (!IsActive)
        {
            StartInstance(State.ActiveSpecial);
        }
    }

    public override void ActivateSpecial()
    {
        Activate();
    }

    public override void StackableActivate()
    {
        Activate();
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        if (!isLaunching)
        {
            isLaunching = true;
            StartCoroutine(LaunchCoroutine());
        }
    }

    protected override void Update()
    {
        // While crabs are under way the launch coroutine ends the instance.
        if (!isLaunching)
        {
            base.Update();
        }
    }

    /// <summary>Deals the strike to the active monster; returns the damage dealt.</summary>
    public BigNumber Strike()
    {
        Monster monster = MonsterSystem.Instance.ActiveMonster;
        if (monster == null)
        {
            return BigNumber.ZERO;
        }
        BigNumber damage = BigNumber.Max(BigNumber.Round(PlayerCreatureSystem.Instance.AverageDamage * damageMultiplier), BigNumber.ONE);
        return monster.ReceiveDamage(damage);
    }

    private IEnumerator LaunchCoroutine()
    {
        while (pendingLaunches > 0)
        {
            yield return null;
            while (isPaused)
            {
                yield return null;
            }
            pendingLaunches--;

            Monster monster = MonsterSystem.Instance.ActiveMonster;
            Vector3 hitPosition = monster != null ? monster.GetBodyPosition() : Vector3.zero;
            Vector3 underground = hitPosition + Vector3.down * burrowDepth;

            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Burrow, hitPosition + new Vector3(0, -20, 0));

            if (crabTransform != null)
            {
                crabTransform.position = underground;
                crabTransform.gameObject.SetActive(true);
                yield return crabTransform.DOMove(hitPosition, riseDuration).SetEase(Ease.OutBack).WaitForCompletion();
            }
            else
            {
                yield return new WaitForSeconds(riseDuration);
            }

            Strike();

            if (crabTransform != null)
            {
                yield return crabTransform.DOMove(underground, riseDuration).SetEase(Ease.InCubic).WaitForCompletion();
                crabTransform.gameObject.SetActive(false);
            }
        }

        isLaunching = false;
        if (IsActive)
        {
            Deactivate();
        }
    }
}
