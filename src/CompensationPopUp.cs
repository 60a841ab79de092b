/// <summary>
/// On close, grants one event chest to a player flagged as having lost coop fragments, at most
/// once: the received flag is set and the game saved straight away, then a compensation effect
/// plays.
/// </summary>
public class CompensationPopUp : PopUp
{
    protected override void CloseButtonClickHandler()
    {
        base.CloseButtonClickHandler();

        if (PlayerSystem.Instance.IsPlayerLostCoopFragments && !PlayerSystem.Instance.HasPlayerReceivedCompensation)
        {
            MonoSingleton<CoopManager>.Instance.AddEventChest(1);

            PlayerSystem.Instance.HasPlayerReceivedCompensation = true;
            MonoSingleton<GameManager>.Instance.SaveGame(true);
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Compensation);
        }
    }
}
