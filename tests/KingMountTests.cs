using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>Job 22: the king mount, its laser skill and the gems that skip its cooldown.</summary>
public class KingMountTests : EconomyTest
{
    static readonly DateTime Now = new DateTime(2031, 5, 1, 12, 0, 0, DateTimeKind.Utc);

    /// <summary>Plays on a save whose player owns the king mount, its skill last used minutesAgo.</summary>
    static BuyKingMountSkillPopup PlayWithTheMount(double minutesAgo)
    {
        ParseServerStandIn.Clock = () => Now;
        ParseServerStandIn.LoadData("""
            {"events": [{"objectId": "monthly", "eventCode": "MONTHLY", "recurrence": "monthly",
              "eventData": {"Id": "1", "BingoSkillIdList": [1, 2, 3, 4, 5], "FinalId": 100}}]}
            """);
        string month = "monthly_20310501"; // this month's monthly event on the game server
        string mount = JsonConvert.SerializeObject(new KingMountManagerSaveData { EventId = month, LastActivateSkill = Now.AddMinutes(-minutesAgo), KingMount = true });
        string runes = JsonConvert.SerializeObject(new { EventId = month, Points = 1, Memory = new int[0], PreviousMemory = new int[0] });
        SaveGameSystem.Instance.SetSaveData(JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "KingMount", mount }, { "MonthlySkill", runes }, { SaveGameSystem.SAVEKEY_VERSION, "59" },
        }));
        StartGame();
        FrameLoop.RunFrames(60);
        BuyKingMountSkillPopup popUp = ScenePopUp<BuyKingMountSkillPopup>();
        popUp.ShowPopUp();
        FrameLoop.RunFrames(2);
        return popUp;
    }

    [Fact]
    public void KingMount_GemsSkipTheCooldownAndItsLasersHitTheMonster()
    {
        BuyKingMountSkillPopup popUp = PlayWithTheMount(minutesAgo: 30);
        KingMountManager mount = KingMountManager.Instance;
        Assert.True(mount.IsKingMountActive);
        Assert.InRange(mount.TimeWhenSkillReady, 1790f, 1800f);
        Assert.Equal("50", popUp.costText.text);

        GiveGems(60);
        Click(popUp.yesButton);
        Click(popUp.confirmButton);
        Assert.Equal(10, (int)PlayerSystem.Instance.Gems);
        Assert.True(mount.IsAttacking);

        FrameLoop.RunSeconds(mount.SkillDuration + 0.5f);
        Assert.False(mount.IsAttacking);
        Assert.True(mount.kingMount.TotalDamageDealt > BigNumber.ZERO);
        Assert.InRange(mount.TimeWhenSkillReady, mount.SkillCooldown - mount.SkillDuration - 1f, mount.SkillCooldown);
    }

    [Fact]
    public void AReadySkillIsFreeAndAWaitingOneNeedsTheGems()
    {
        BuyKingMountSkillPopup popUp = PlayWithTheMount(minutesAgo: 59);
        GiveGems(1);
        Click(popUp.yesButton);
        Click(popUp.confirmButton);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));
        Assert.False(KingMountManager.Instance.IsAttacking);

        FrameLoop.RunSeconds(61);
        Assert.True(popUp.activateButton.gameObject.activeSelf);
        Click(popUp.activateButton);
        Assert.True(KingMountManager.Instance.IsAttacking);
        Assert.Equal(1, (int)PlayerSystem.Instance.Gems);
    }
}
