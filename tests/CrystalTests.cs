using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>Crystals won from rewards and chests, their sets and the damage they give.</summary>
public class CrystalTests : OnlineTest
{
    static RewardItemData Reward(RewardItemData.RewardType type, int amount)
    {
        RewardItemData reward = ScriptableObject.CreateInstance<RewardItemData>();
        reward.type = type;
        reward.amount = amount;
        return reward;
    }

    [Fact]
    public void CrystalsAndChests_TheCrystalSetChosenAtAButterflyMilestoneIsGrantedAndCollected()
    {
        // The butterfly event runs; the first milestone (one fairy caught) offers a crystal set of choice, the fifth (twelve) an event chest.
        ParseServerStandIn.AddEvent("TRADEWAR2019_BFLY", ServerNow.AddHours(-1), ServerNow.AddDays(1));
        FairyTests.TapOn(FairyTests.PlayUntilTheFairyComes(151));
        MissionManager.Instance.UpdateObjective(MissionManager.Objective.FairiesActivated, 11);
        Click(UIManager.Instance.butterflyEventButton);
        FrameLoop.RunSeconds(1);
        var milestones = (ButterflyMilestoneEventPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.MILESTONEEVENT);
        Assert.True(milestones.gameObject.activeSelf);
        Click(milestones.scrollableContentParent.GetComponentInChildren<EventMissionItem>().claimButton);
        var popUp = (DynamicRewardPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.DYNAMIC_REWARD);
        Assert.True(popUp.gameObject.activeSelf);
        Assert.False(popUp.claimButton.IsEnabled);

        popUp.rewardPopUpItems[1].uiItem.SimulateClick();
        Click(popUp.claimButton);

        CrystalManager crystals = CrystalManager.Instance;
        Assert.True(MissionManager.Instance.FairyEventMission.RewardsClaimed[0]);
        Assert.False(popUp.gameObject.activeSelf);
        Assert.Equal(1, crystals.GetCrystalSetCount(CrystalManager.CrystalType.Emerald));
        Assert.Equal(0, crystals.GetCrystalSetCount(CrystalManager.CrystalType.Amethyst));
        // Each crystal of the set adds its percent, doubled by the complete set.
        Assert.Equal(crystals.crystalsPerType * crystals.damagePerCrystal * 2, GlobalStatSystem.Instance.AllCrabDamageIncrease);
        Assert.Equal(0, GlobalStatSystem.Instance.AllKrillDamageIncrease);

        // The event chest opens at once; a tap gives its three parts.
        Click(milestones.scrollableContentParent.GetComponentsInChildren<EventMissionItem>()[4].claimButton);
        var chest = (EventInstantChestPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.EVENTINSTANTCHEST);
        Assert.True(chest.gameObject.activeSelf);
        Assert.True(FrameLoop.RunUntil(() => chest.uiItem.enabled, 600));
        chest.uiItem.SimulateClick();
        Assert.Equal(3, CustomCreatureManager.Instance.GetAllPartsDictionary().Values.Sum(part => part.Level));
        Assert.True(MissionManager.Instance.FairyEventMission.RewardsClaimed[4]);

        // The menu's crystal collection counts them, its button alerting until it is seen.
        CrystalsPopUp collection = AchievementTests.OpenFromMenu<CrystalsPopUp>();
        Assert.All(collection.set2Items, item => Assert.Equal("1", item.amountText.text));
        Assert.All(collection.set1Items, item => Assert.Equal("0", item.amountText.text));
        MenuPopUp menu = (MenuPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
        Assert.True(menu.crystalButtonAlertIcon.IsAlerting);
        Click(collection.closeButton);
        Assert.False(menu.crystalButtonAlertIcon.IsAlerting);
        Assert.Empty(FrameLoop.Exceptions);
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
