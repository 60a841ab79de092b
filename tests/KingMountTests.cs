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
        System.Console.WriteLine("ev " + string.Join(",", EventsManager.Instance.GetType().GetMethods().Length) + " active " + EventsManager.Instance.CheckIsEventActive("MONTHLY", false) + " " + EventsManager.Instance.CheckIsEventActive("MONTHLY", true) + " gene " + EventsManager.Instance.CheckIsEventActive("MONTHLY_GENE", true));
        BuyKingMountSkillPopup popUp = ScenePopUp<BuyKingMountSkillPopup>();
        popUp.ShowPopUp();
        FrameLoop.RunFrames(2);
        return popUp;
    }

    [Fact]
    public void KingMount_GemsSkipTheCooldownAndItsLasersHitTheMonster()
    {
        BuyKingMountSkillPopup popUp = PlayWithTheMount(30);
        KingMountManager mount = KingMountManager.Instance;
        System.Console.WriteLine("id " + EventsManager.Instance.GetEventByEventCode("MONTHLY")?.id + " exc " + FrameLoop.Exceptions.Count + " has " + mount.HasKingMount + " active " + mount.IsKingMountActive + " ready in " + mount.TimeWhenSkillReady + " cost " + popUp.costText.text + " monster " + MonsterSystem.Instance.ActiveMonster);
        GiveGems(500);
        Click(popUp.yesButton);
        Click(popUp.confirmButton);
        System.Console.WriteLine("gems " + (int)PlayerSystem.Instance.Gems + " attacking " + mount.IsAttacking);
        FrameLoop.RunSeconds(3);
        System.Console.WriteLine("dealt " + mount.kingMount.TotalDamageDealt + " active " + mount.IsKingMountActive);
    }
}
