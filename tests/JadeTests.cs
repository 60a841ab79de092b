using System.Collections.Generic;
using Newtonsoft.Json;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>Job 32: the ancient scarab's burst offer and the jade bar of the monthly level.</summary>
public class JadeTests : EconomyTest
{
    /// <summary>A prestiged player opens the scarab's offer while the monthly event runs (the scarab's button shows only then).</summary>
    static PremiumBurstSpawnPopup OpenTheScarabOffer()
    {
        ParseServerStandIn.LoadData("""
            {"events": [{"objectId": "monthly", "eventCode": "MONTHLY", "recurrence": "monthly",
              "eventData": {"Id": "1", "BingoSkillIdList": [1, 2, 3, 4, 5], "FinalId": 100}}]}
            """);
        SaveGameSystem.Instance.SetSaveData(JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "Player", JsonConvert.SerializeObject(new PlayerSystemSaveData { Name = "Jade", Progress = 10, Prestige = 1 }) }, { SaveGameSystem.SAVEKEY_VERSION, "59" },
        }));
        StartGame();
        FrameLoop.RunFrames(60);
        Click(UIManager.Instance.ancientScarabButton);
        Assert.True(IsShown(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP));
        return (PremiumBurstSpawnPopup)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP);
    }

    [Fact]
    public void AncientJadeAndScarab_TheScarabButtonsOfferSpendsAHundredGemsOnABurstOfBugs()
    {
        PremiumBurstSpawnPopup offer = OpenTheScarabOffer();
        GiveGems(150);
        Click(offer.yesButton);
        Assert.Equal(150, (int)PlayerSystem.Instance.Gems);
        Click(offer.confirmButton);

        Assert.Equal(50, (int)PlayerSystem.Instance.Gems);
        Assert.True(EventBugManager.Instance.IsPremiumSpawning);
        Assert.False(offer.gameObject.activeSelf);
    }

    [Fact]
    public void AScarabBurstIsRefusedWhenShortOfGems()
    {
        PremiumBurstSpawnPopup offer = OpenTheScarabOffer();
        GiveGems(99);
        Click(offer.yesButton);
        Click(offer.confirmButton);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));
        Assert.Equal(99, (int)PlayerSystem.Instance.Gems);
        Assert.False(EventBugManager.Instance.IsPremiumSpawning);
    }

    [Fact]
    public void TheJadeBarFillsWithTheMonthlyExpBetweenItsMargins()
    {
        StartGame();
        AncientJadeProgressBar bar = new GameObject("JadeBar").AddComponent<AncientJadeProgressBar>();
        SceneWiring.FillReferences(bar);
        bar.InitProgressBar();
        Assert.Equal(bar.leftMarginClip, bar.clippedSpriteBar.clipTopRight.x, 3);

        MonthlyLevelManager.Instance.AddExp(MonthlyLevelManager.Instance.RequiredExpForNextLevel / 2);
        Assert.Equal(bar.leftMarginClip + (1 - bar.leftMarginClip - bar.rightMarginClip) * 0.5f, bar.clippedSpriteBar.clipTopRight.x, 2);

        MonthlyLevelManager.Instance.AddExp(MonthlyLevelManager.Instance.RequiredExpForNextLevel);
        Assert.Equal(1, MonthlyLevelManager.Instance.NewLevelCount);
        Assert.True(bar.clippedSpriteBar.clipTopRight.x < 0.6f);
    }
}
