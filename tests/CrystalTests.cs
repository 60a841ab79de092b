using UnityEngine;
using Xunit;

/// <summary>Job 20: crystals won from rewards and chests, their sets and the damage they give.</summary>
public class CrystalTests : EconomyTest
{
    static RewardItemData Reward(RewardItemData.RewardType type, int amount)
    {
        RewardItemData reward = ScriptableObject.CreateInstance<RewardItemData>();
        reward.type = type;
        reward.amount = amount;
        return reward;
    }

    [Fact]
    public void CrystalsAndChests_AChosenCrystalSetIsGrantedAndRaisesItsFamilysDamage()
    {
        StartGame();
        var choice = ScriptableObject.CreateInstance<SelectableRewardItemData>();
        choice.rewardChoices = new[] { Reward(RewardItemData.RewardType.Gem, 10), Reward(RewardItemData.RewardType.EmeraldCrystalSet, 1) };
        int completed = -1;
        UIManager.Instance.ShowDynamicRewardPopup(choice, i => completed = i, 3);
        FrameLoop.RunFrames(2);
        var popUp = (DynamicRewardPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.DYNAMIC_REWARD);
        Assert.False(popUp.claimButton.IsEnabled);

        popUp.rewardPopUpItems[1].uiItem.SimulateClick();
        Click(popUp.claimButton);

        CrystalManager crystals = CrystalManager.Instance;
        Assert.Equal(3, completed);
        Assert.False(popUp.gameObject.activeSelf);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(1, crystals.GetCrystalSetCount(CrystalManager.CrystalType.Emerald));
        Assert.Equal(0, crystals.GetCrystalSetCount(CrystalManager.CrystalType.Amethyst));
        // Each crystal of the set adds its percent, doubled by the complete set.
        Assert.Equal(crystals.crystalsPerType * crystals.damagePerCrystal * 2, GlobalStatSystem.Instance.AllCrabDamageIncrease);
        Assert.Equal(0, GlobalStatSystem.Instance.AllKrillDamageIncrease);
    }

    [Fact]
    public void FortuneGemsAlwaysGoToTheCrystalsHeldFewest()
    {
        StartGame();
        CrystalManager crystals = CrystalManager.Instance;
        crystals.AcquireCrystal(new CrystalData { crystalIndex = 0, crystalCount = 1 });

        RewardManager.Instance.GiveReward(Reward(RewardItemData.RewardType.FortuneGem, 17));

        Assert.Equal(18, crystals.TotalCrystalCount);
        Assert.Equal(1, crystals.GetCrystalFullSetCount());
        // The full set doubles every family's crystal bonus.
        Assert.Equal(crystals.crystalsPerType * crystals.damagePerCrystal * 2 * 2, GlobalStatSystem.Instance.AllLobsterDamageIncrease);
    }
}
