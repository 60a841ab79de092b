using UnityEngine;

/// <summary>
/// The gold earned while away. CheckOfflineGold, at the start of a session, works out the gold for
/// the time since the last session (FormulaCalculations.CalculateOfflineGold at the player's
/// progress, on the server's clock), adds it to what is waiting (PlayerSystem.UncollectedOfflineGold)
/// and opens this pop-up to show it. Closing it, by the collect button or otherwise, collects the
/// gold: it is added to the player's gold and the collect effect brings the shown gold up.
/// </summary>
public class OfflineGoldPopUp : PopUp
{
    /// <summary>Absences shorter than this earn nothing.</summary>
    public const double MINIMUM_OFFLINE_SECONDS = 60.0;

    public SpriteButton collectButton;
    public tk2dTextMesh amountText;

    /// <summary>
    /// Once a session, when the server's time is known (else when it syncs): from then on the saves
    /// move the last login time on.
    /// </summary>
    public static void CheckOfflineGold()
    {
        TimeManager time = MonoSingleton<TimeManager>.Instance;
        time.OnServerTimeSynced -= CheckOfflineGold;
        PlayerSystem player = PlayerSystem.Instance;
        if (player.IsOfflineGoldChecked)
        {
            return;
        }
        if (!time.IsServerTimeSync)
        {
            time.OnServerTimeSynced += CheckOfflineGold;
            return;
        }

        player.IsOfflineGoldChecked = true;
        double seconds = (time.ServerUtcTime - player.LastLoginDate).TotalSeconds;
        if (seconds >= MINIMUM_OFFLINE_SECONDS)
        {
            BigNumber gold = FormulaCalculations.CalculateOfflineGold(seconds, player.Progress);
            player.UncollectedOfflineGold = (BigNumber)player.UncollectedOfflineGold + gold;
        }
        if ((BigNumber)player.UncollectedOfflineGold > BigNumber.ZERO)
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.OFFLINE_GOLD);
        }
    }

    public override bool Init()
    {
        if (base.Init())
        {
            collectButton.OnClick += CollectButtonClickHandler;
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        amountText.SetText(((BigNumber)PlayerSystem.Instance.UncollectedOfflineGold).ToGameDisplayString(true));
        collectButton.IsEnabled = true;
    }

    private void CollectButtonClickHandler()
    {
        collectButton.IsEnabled = false;
        HidePopUp();
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);
        Collect();
    }

    /// <summary>The gold is taken off what is waiting before it is added, so it is added once.</summary>
    private void Collect()
    {
        PlayerSystem player = PlayerSystem.Instance;
        BigNumber gold = player.UncollectedOfflineGold;
        if (gold <= BigNumber.ZERO)
        {
            return;
        }
        player.UncollectedOfflineGold = ObscuredBigNumber.ZERO;
        player.AddGold(gold);
        MonoSingleton<UIManager>.Instance.ShowOfflineGoldEffect(gold);
        MonoSingleton<GameManager>.Instance.SaveGame(true);
    }
}
