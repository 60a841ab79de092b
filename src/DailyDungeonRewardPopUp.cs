using System.Collections.Generic;

/// <summary>
/// Shows the reward of the daily dungeon day just won (DailyDungeonManager.UncollectedReward):
/// gems or a crystal. Closing it, by the collect button or otherwise, collects the reward: it is
/// given, its gems or crystal fly in, and the game saves.
/// </summary>
public class DailyDungeonRewardPopUp : PopUp
{
    public SpriteButton collectButton;
    public tk2dTextMesh dayText;
    public tk2dTextMesh rewardAmountText;
    public tk2dBaseSprite rewardSprite;
    public tk2dSpriteData gemRewardSpriteData;
    public tk2dSpriteData crystalRewardSpriteData;
    public int gemParticleCount = 20;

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

        DailyDungeonManager dungeon = MonoSingleton<DailyDungeonManager>.Instance;
        DailyDungeonManager.Reward reward = dungeon.UncollectedReward;
        // The reward is that of the last day won, 1 to 7 in the cycle.
        dayText.SetLanguageFormatText("ui_textformat_day", "Game", (dungeon.ConsecutiveDays + 6) % 7 + 1);
        if (reward != null)
        {
            rewardSprite.SetSprite(reward.type == DailyDungeonManager.RewardType.Gem ? gemRewardSpriteData : crystalRewardSpriteData);
            rewardAmountText.SetText(string.Format("x{0}", reward.amount));
        }
        else
        {
            rewardAmountText.SetText(string.Empty);
        }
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

    /// <summary>The reward is taken off the manager before it is given, so it is given once.</summary>
    private void Collect()
    {
        DailyDungeonManager dungeon = MonoSingleton<DailyDungeonManager>.Instance;
        DailyDungeonManager.Reward reward = dungeon.UncollectedReward;
        if (reward == null)
        {
            return;
        }
        dungeon.UncollectedReward = null;

        CrystalManager crystals = MonoSingleton<CrystalManager>.Instance;
        crystals.ResetNewAcquiredCrystals();
        dungeon.GiveReward(reward);
        List<CrystalData> newCrystals = crystals.GetNewAcquiredCrystals();
        crystals.ResetNewAcquiredCrystals();

        int gems = reward.type == DailyDungeonManager.RewardType.Gem ? reward.amount : 0;
        MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect(gems, gemParticleCount, newCrystals);
        MonoSingleton<GameManager>.Instance.SaveGame(true);
    }
}
