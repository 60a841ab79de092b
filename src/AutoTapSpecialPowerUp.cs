/// <summary>
/// Special power-up: while active, a held finger taps by itself, InputManager firing a tap every
/// autoTapCooldown seconds (each tap spawns crabs like a real one). Activating it again while it
/// runs adds another full duration.
/// </summary>
public class AutoTapSpecialPowerUp : PowerUp
{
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

        MonoSingleton<InputManager>.Instance.IsAutoTapEnabled = true;
        ShowDurationDisplayText();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<InputManager>.Instance.IsAutoTapEnabled = false;
    }
}
