using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// Coop battles from the coop pop-up, beside other players of the game server. The game never shows
/// the coop side button, so each test shows it first; the scene has no helper thank rows, so the
/// test that thanks a helper builds one.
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

    /// <summary>The battle is ready when its start pop-up shows; a tap on that pop-up starts the fight.</summary>
    static void BeginFight()
    {
        Assert.True(FrameLoop.RunUntil(() => Battle.battleStartPopUp.gameObject.activeSelf, 600));
        Assert.True(Battle.battleStartPopUp.triggerUiItem.SimulateClick());
        FrameLoop.RunFrames(2);
        Assert.Equal(CoopGameManager.BattleState.Fighting, Battle.State);
    }

    /// <summary>A tap on the field below the monster sends the player's king crab from there.</summary>
    static void TapField()
    {
        FrameLoop.Tap(new Vector3(Screen.width / 2f, Screen.height / 4f, 0f));
        FrameLoop.RunFrames(2);
    }

    /// <summary>Fights with the king crab until the win pop-up shows, and closes it.</summary>
    static void WinBattle()
    {
        BeginFight();
        TapField();
        Assert.True(FrameLoop.RunUntil(() => Battle.battleWinPopUp.gameObject.activeSelf, 600));
        Click(Battle.battleWinPopUp.closeButton);
        FrameLoop.RunFrames(5);
    }

    static bool IsPlayers(CustomCreature crab) => crab.OriginCreatureSlot == CustomCreatureManager.Instance.PlayerCustomCreatureSlot;

    static List<ParseObject> Rows(string className, string key, object value)
    {
        return new ParseQuery<ParseObject>(className).WhereEqualTo(key, value).FindAsync().Result.ToList();
    }

    [Fact]
    public void CoopBattles_AWinBesideHelpersGivesExpAChestAndTheNextLevel()
    {
        ParseServerStandIn.LoadData(Players);
        OpenCoop();
        StartSelectedBattle();
        Assert.False(IsShown(PopUpManager.PopUpType.COOP_MAIN));
        Assert.True(FrameLoop.RunUntil(() => Battle.battleStartPopUp.gameObject.activeSelf, 600));
        Assert.Equal(GameManager.GameMode.Special_Coop, GameManager.Instance.CurrentGameMode);
        // Helpers come from the nearest tier first, at most three; the start pop-up names them.
        Assert.Equal(new[] { "Coral Knight", "Reef Guard", "Tide Runner" }, Battle.battleStartPopUp.helperNameText.Select(t => t.text).OrderBy(n => n));
        BeginFight();

        // The helpers' king crabs come on their own; a tap sends the player's beside them.
        Assert.True(FrameLoop.RunUntil(() => CustomCreatureManager.Instance.ActiveCustomCreatures.Any(c => !IsPlayers(c)), 600));
        TapField();
        Assert.Contains(CustomCreatureManager.Instance.ActiveCustomCreatures, IsPlayers);
        Assert.True(FrameLoop.RunUntil(() => Battle.State == CoopGameManager.BattleState.Won, 600));
        Assert.True(Battle.battleWinPopUp.gameObject.activeSelf);
        Click(Battle.battleWinPopUp.closeButton);
        FrameLoop.RunFrames(5);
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
        CoopBattleFailPopUp failPopUp = Battle.battleFailPopUp;
        GiveGems(150);

        // Alone and without a tap, the time runs out.
        OpenCoop();
        StartSelectedBattle();
        BeginFight();
        FrameLoop.RunSeconds(Battle.battleTimeLimit + 1);
        Assert.Equal(CoopGameManager.BattleState.Failed, Battle.State);
        Assert.True(failPopUp.gameObject.activeSelf);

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
        WinBattle();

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
        ParseServerStandIn.LoadData(Players);
        OpenCoop();
        StartSelectedBattle();
        WinBattle();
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
        // The game counts them at its next check, a few minutes on.
        FrameLoop.RunFrame(Coop.thanksCheckInterval);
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
