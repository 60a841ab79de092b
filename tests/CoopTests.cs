using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// Coop battles from the coop pop-up, beside other players of the game server. The game never shows
/// the coop side button, so each test shows it first; the scene has no coop battle pop-ups (start,
/// fail, win), so a test that needs the fail pop-up or a helper's thank row builds it.
/// </summary>
public class CoopTests : OnlineTest
{
    /// <summary>Other players on the game server who can help in a battle.</summary>
    public const string Players = """
        {"objects": {"CoopPlayers": [
          {"user": {"__type": "Pointer", "className": "_User", "objectId": "helper1"}, "playerName": "Coral Knight", "playerLevel": 3, "coopTier": 1, "helperData": "{\"playerLevel\":3}"},
          {"user": {"__type": "Pointer", "className": "_User", "objectId": "helper2"}, "playerName": "Tide Runner", "playerLevel": 7, "coopTier": 1, "helperData": "{\"playerLevel\":7}"},
          {"user": {"__type": "Pointer", "className": "_User", "objectId": "helper3"}, "playerName": "Reef Guard", "playerLevel": 12, "coopTier": 2, "helperData": "{\"playerLevel\":12}"},
          {"user": {"__type": "Pointer", "className": "_User", "objectId": "helper4"}, "playerName": "Deep Diver", "playerLevel": 30, "coopTier": 5, "helperData": "{\"playerLevel\":30}"}]}}
        """;

    public CoopTests()
    {
        ParseServerStandIn.LoadData(Players);
        GameAgent.SimulateSignIn("alice");
        StartGame();
    }

    static CoopManager Coop => CoopManager.Instance;
    static CoopGameManager Battle => CoopGameManager.Instance;
    static CoopMainPopUp MainPopUp => (CoopMainPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN);

    /// <summary>The coop side button opens the coop pop-up (the first tap slides the side buttons out).</summary>
    static void OpenCoop()
    {
        UIManager.Instance.ShowCoopButton();
        Click(UIManager.Instance.coopButton);
        FrameLoop.RunSeconds(1);
        Click(UIManager.Instance.coopButton);
        Assert.True(IsShown(PopUpManager.PopUpType.COOP_MAIN));
    }

    static void StartSelectedBattle()
    {
        Click(MainPopUp.startButton);
        FrameLoop.RunFrames(5);
    }

    static void KillTheMonster()
    {
        Monster monster = Battle.ActiveMonster;
        monster.Hit(monster.CurrentHealth, false, monster.GetBodyPosition());
    }

    static List<ParseObject> Rows(string className, string key, object value)
    {
        return new ParseQuery<ParseObject>(className).WhereEqualTo(key, value).FindAsync().Result.ToList();
    }

    [Fact]
    public void CoopBattles_AWinBesideHelpersGivesExpAChestAndTheNextLevel()
    {
        OpenCoop();
        StartSelectedBattle();
        Assert.False(IsShown(PopUpManager.PopUpType.COOP_MAIN));
        Assert.Equal(CoopGameManager.BattleState.Fighting, Battle.State);
        Assert.Equal(GameManager.GameMode.Special_Coop, GameManager.Instance.CurrentGameMode);
        // Helpers come from the nearest tier first, at most three.
        Assert.Equal(new[] { "Coral Knight", "Reef Guard", "Tide Runner" }, Battle.Helpers.Select(h => h.PlayerName).OrderBy(n => n));

        KillTheMonster();
        Assert.Equal(CoopGameManager.BattleState.Won, Battle.State);
        FrameLoop.RunSeconds(3);
        Assert.False(Battle.IsInCoopMode);
        Assert.Equal(GameManager.GameMode.Normal, GameManager.Instance.CurrentGameMode);

        CoopManager.BattleResult result = Coop.LastBattleResult;
        Assert.True(result.isWin);
        Assert.True(result.exp > 0);
        Assert.Equal(result.exp, Coop.Exp);
        Assert.Equal(1, Coop.UnopenedChests);
        Assert.Equal(2, Coop.UnlockedLevel);
        ParseObject battle = Rows(CoopManager.BATTLE_CLASS, "user", ParseUser.CurrentUser).Single();
        Assert.True(battle.Get<bool>("isWin"));
        Assert.Equal(3, battle.Get<List<object>>("helpers").Count);
        Assert.Equal(Coop.PlayerLevel, Rows(CoopManager.PLAYER_CLASS, "user", ParseUser.CurrentUser).Single().Get<int>("playerLevel"));

        OpenCoop();
        Click(MainPopUp.chestButton);
        Click(MainPopUp.chestPopUp.chestButton);
        Assert.Equal(0, Coop.UnopenedChests);
    }

    [Fact]
    public void Fail_OutOfTimeTheFailPopUpRevivesForGemsOrLeavesWithNothing()
    {
        var failObject = new GameObject("CoopBattleFailPopUp");
        failObject.SetActive(false);
        CoopBattleFailPopUp failPopUp = failObject.AddComponent<CoopBattleFailPopUp>();
        SceneWiring.FillReferences(failPopUp);
        Battle.battleFailPopUp = failPopUp;
        GiveGems(150);

        OpenCoop();
        StartSelectedBattle();
        FrameLoop.RunSeconds(Battle.battleTimeLimit + 1);
        Assert.Equal(CoopGameManager.BattleState.Failed, Battle.State);
        Assert.True(failObject.activeSelf);

        Click(failPopUp.reviveButton);
        Click(failPopUp.confirmButton);
        Assert.Equal(50, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(CoopGameManager.BattleState.Fighting, Battle.State);
        Assert.Equal(Battle.reviveTime, Battle.TimeRemaining, 1f);

        FrameLoop.RunSeconds(Battle.reviveTime + 1);
        Assert.Equal(CoopGameManager.BattleState.Failed, Battle.State);
        Click(failPopUp.reviveButton);
        Click(failPopUp.confirmButton);
        Assert.Equal(50, (int)PlayerSystem.Instance.Gems);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));

        Click(failPopUp.cancelButton);
        Assert.False(Battle.IsInCoopMode);
        Assert.False(Coop.LastBattleResult.isWin);
        Assert.Equal(0, Coop.Exp);
        Assert.Equal(0, Coop.UnopenedChests);
        Assert.Equal(1, Coop.UnlockedLevel);
        Assert.False(Rows(CoopManager.BATTLE_CLASS, "user", ParseUser.CurrentUser).Single().Get<bool>("isWin"));
    }

    [Fact]
    public void Entry_LockedLevelsAreRefusedAndAfterTheFreeEntryABattleCostsGems()
    {
        OpenCoop();
        Assert.False(MainPopUp.SelectLevel(2));
        StartSelectedBattle();
        KillTheMonster();
        FrameLoop.RunSeconds(3);

        OpenCoop();
        Assert.True(MainPopUp.SelectLevel(2));
        Assert.False(Coop.IsFreeEntryAvailable);
        StartSelectedBattle();
        Assert.False(Battle.IsInCoopMode);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));

        GiveGems(Coop.entryGemCost);
        StartSelectedBattle();
        Assert.True(Battle.IsInCoopMode);
        Assert.Equal(2, Battle.Level);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void Thanks_AHelperIsThankedOncePerBattleAndThanksReceivedGiveExp()
    {
        OpenCoop();
        StartSelectedBattle();
        KillTheMonster();
        FrameLoop.RunSeconds(3);
        CoopManager.BattleResult result = Coop.LastBattleResult;
        CoopManager.CoopHelper helper = result.helpers[0];

        var rowObject = new GameObject("CoopHelperListItem");
        CoopHelperListItem row = rowObject.AddComponent<CoopHelperListItem>();
        SceneWiring.FillReferences(row);
        FrameLoop.RunFrame();
        row.Init(helper, result.thankToken);
        Click(row.thankButton);
        Coop.SendThanks(helper, result.thankToken);
        FrameLoop.RunFrames(3);
        List<ParseObject> sent = Rows(CoopManager.THANKS_CLASS, "to", ParseObject.CreateWithoutData("_User", helper.UserId));
        Assert.Single(sent);
        Assert.Equal(ParseUser.CurrentUser.ObjectId, sent[0].Get<ParseObject>("from").ObjectId);

        // Two other players thank this one.
        foreach (string from in new[] { "helper1", "helper2" })
        {
            var thanks = new ParseObject(CoopManager.THANKS_CLASS);
            thanks["from"] = ParseObject.CreateWithoutData("_User", from);
            thanks["to"] = ParseUser.CurrentUser;
            thanks["claimed"] = false;
            thanks.SaveAsync().Wait();
        }
        Coop.CheckThanks();
        FrameLoop.RunFrames(3);
        Assert.True(Coop.HasNotification);

        int exp = Coop.Exp;
        OpenCoop();
        Click(MainPopUp.alliesButton);
        FrameLoop.RunFrames(10);
        Assert.True(MainPopUp.alliesPopUp.gameObject.activeSelf);
        Assert.Equal(2, Coop.NewThanksAmount);
        Assert.Equal(exp + FormulaCalculations.CalculateExpForThanks(2), Coop.Exp);
        Assert.Equal(new[] { "Coral Knight", "Tide Runner" }, Coop.RecentThanksList.Select(h => h.PlayerName).OrderBy(n => n));
        Assert.False(Coop.HasNotification);

        Coop.ClaimThanks();
        FrameLoop.RunFrames(10);
        Assert.Equal(0, Coop.NewThanksAmount);
    }
}
