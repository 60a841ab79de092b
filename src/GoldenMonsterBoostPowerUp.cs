/// <summary>
/// While active, monsters turn golden more often: MonsterSystem's golden chance (percent) is
/// raised by goldenChanceIncrease and lowered by the same amount when the boost ends. Activating
/// it again while it runs adds another full duration.
/// </summary>
public class GoldenMonsterBoostPowerUp : PowerUp
{
    /// <summary>Percentage points added to the golden monster chance while active.</summary>
    public float goldenChanceIncrease = 20f;

    private float appliedIncrease;

    public override void Activate()
    {
        if (IsActive)
        {
            StackableActivate();
            return;
        }
        base.Activate();
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        if (appliedIncrease == 0f)
        {
            appliedIncrease = goldenChanceIncrease;
            MonsterSystem.Instance.goldenMonsterChance += appliedIncrease;
        }
        ShowDurationDisplayText();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonsterSystem.Instance.goldenMonsterChance -= appliedIncrease;
        appliedIncrease = 0f;
    }

    public override string GetDescriptionDynamicValueString()
    {
        return UnityEngine.Mathf.RoundToInt(goldenChanceIncrease).ToString();
    }
}
