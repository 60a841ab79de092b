/*
 * Drives coop battles through the game's own UI: a test opens the coop pop-up, starts a battle,
 * waits frame by frame for the battle's pop-ups, then checks the coop manager's counters and the
 * rows written to the game server. The helpers are meant to be called in order (OpenCoop,
 * StartSelectedBattle, BeginFight, then TapField or WinBattle); BeginFight asserts the Fighting
 * state, so a later step never runs on a battle that did not start. Each wait is RunUntil capped
 * at 600 frames, so a pop-up that never shows fails an assertion rather than hanging the test.
 * Server rows are read back with Rows, which blocks until the query answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// Coop battles from the coop pop-up, beside other players of the game server. The player never
/// signed in to the game service: the first battle signs in to the game server anonymously. The
/// game shows the coop side button once coop unlocks (past progress 250, or after a prestige); each
/// test starts a new player before that, so it shows the button first.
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

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts its own fresh game here
    /// before its first step.
    /// </summary>
    public CoopTests()
    {
        StartGame();
    }

    static CoopManager Coop => CoopManager.Instance;
    static CoopGameManager Battle => CoopGameManager.Instance;
    static CoopMainPopUp MainPopUp => (CoopMainPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN);

    /// <summary>The coop side button opens the coop pop-up (the first tap slides the side buttons out).</summary>
    internal static void OpenCoop()
    {
        UIManager.Instance.ShowCoopButton();
        SlideOutAndClick(UIManager.Instance.coopButton);
        Assert.True(IsShown(PopUpManager.PopUpType.COOP_MAIN));
    }

    static void StartSelectedBattle()
    {
        Click(MainPopUp.startButton);
        // Five frames let the coop pop-up close and the battle begin; callers then wait for the
        // start pop-up rather than assume it is up.
        FrameLoop.RunFrames(5);
    }

    /// <summary>The battle is ready when its start pop-up shows; a tap on that pop-up starts the fight.</summary>
    static void BeginFight()
    {
        // RunUntil returns false if the start pop-up has not shown within 600 frames, and the
        // assertion then fails the test.
        Assert.True(FrameLoop.RunUntil(() => Battle.battleStartPopUp.gameObject.activeSelf, 600));
        Assert.True(Battle.battleStartPopUp.triggerUiItem.SimulateClick());
        FrameLoop.RunFrames(2);
        Assert.Equal(CoopGameManager.BattleState.Fighting, Battle.State);
    }

    /// <summary>A tap on the field below the monster sends the player's king crab from there.</summary>
    static void TapField()
    {
        // Screen coordinates start at the bottom-left, so this is the horizontal middle, a quarter
        // of the height up from the bottom.
        FrameLoop.Tap(new Vector3(Screen.width / 2f, Screen.height / 4f, 0f));
        FrameLoop.RunFrames(2);
    }

    /// <summary>Fights with the king crab until the win pop-up shows, and closes it.</summary>
    internal static void WinBattle()
    {
        BeginFight();
        TapField();
        Assert.True(FrameLoop.RunUntil(() => Battle.battleWinPopUp.gameObject.activeSelf, 600));
        Click(Battle.battleWinPopUp.closeButton);
        FrameLoop.RunFrames(5);
    }

    /// <summary>
    /// A crab counts as the player's when it came from the player's own creature slot; helpers'
    /// crabs come from other slots.
    /// </summary>
    static bool IsPlayers(CustomCreature crab) => crab.OriginCreatureSlot == CustomCreatureManager.Instance.PlayerCustomCreatureSlot;

    static List<ParseObject> Rows(string className, string key, object value)
    {
        // Result blocks until the server answers; tests apply Single to the list to assert there
        // is exactly one matching row.
        return new ParseQuery<ParseObject>(className).WhereEqualTo(key, value).FindAsync().Result.ToList();
    }

    [Fact]
    public void CoopBattles_AWinBesideHelpersGivesExpAChestAndTheNextLevel()
    {
        // The four players give the battle helpers to pick from; the fail test loads none and so
        // fights alone.
        ParseServerStandIn.LoadData(Players);
        OpenCoop();
        CoopLevelSelector selector = MainPopUp.levelSelectors[0];
        // Read before the battle so they can be compared with the monster and exp the battle
        // actually had.
        string hp = selector.monsterHealthText.text, exp = selector.expText.text;
        StartSelectedBattle();
        Assert.False(IsShown(PopUpManager.PopUpType.COOP_MAIN));
        Assert.True(FrameLoop.RunUntil(() => Battle.battleStartPopUp.gameObject.activeSelf, 600));
        Assert.Equal(GameManager.GameMode.Special_Coop, GameManager.Instance.CurrentGameMode);
        // Helpers come from the nearest tier first, at most three; the start pop-up names them.
        Assert.Equal(new[] { "Coral Knight", "Reef Guard", "Tide Runner" }, Battle.battleStartPopUp.helperNameText.Select(t => t.text).OrderBy(n => n));
        BeginFight();
        // The selector showed the monster the battle has.
        Assert.Equal(string.Format(Evmevan.Language.Get("ui_textformat_hp", "Game"), Battle.ActiveMonster.MaxHealth.ToGameDisplayString(true)), hp);

        // The helpers' king crabs come on their own; a tap sends the player's beside them.
        Assert.True(FrameLoop.RunUntil(() => CustomCreatureManager.Instance.ActiveCustomCreatures.Any(c => !IsPlayers(c)), 600));
        TapField();
        Assert.Contains(CustomCreatureManager.Instance.ActiveCustomCreatures, IsPlayers);
        // The win is awaited rather than asserted at once, since the crabs need many frames to
        // beat the monster.
        Assert.True(FrameLoop.RunUntil(() => Battle.State == CoopGameManager.BattleState.Won, 600));
        Assert.True(Battle.battleWinPopUp.gameObject.activeSelf);
        Click(Battle.battleWinPopUp.closeButton);
        FrameLoop.RunFrames(5);
        Assert.False(Battle.IsInCoopMode);
        Assert.Equal(GameManager.GameMode.Normal, GameManager.Instance.CurrentGameMode);

        // The player had no exp before, so total exp must equal this battle's exp, and the
        // selector's text must have shown the same value.
        CoopManager.BattleResult result = Coop.LastBattleResult;
        Assert.True(result.isWin);
        Assert.Equal(string.Format(Evmevan.Language.Get("ui_textformat_exp", "Game"), result.exp), exp);
        Assert.Equal(result.exp, Coop.Exp);
        Assert.Equal(1, Coop.UnopenedChests);
        Assert.Equal(2, Coop.UnlockedLevel);
        // The battle row records the win and the three helpers; the player row carries the
        // player's level to the server.
        ParseObject battle = Rows(CoopManager.BATTLE_CLASS, "user", ParseUser.CurrentUser).Single();
        Assert.True(battle.Get<bool>("isWin"));
        Assert.Equal(3, battle.Get<List<object>>("helpers").Count);
        Assert.Equal(Coop.PlayerLevel, Rows(CoopManager.PLAYER_CLASS, "user", ParseUser.CurrentUser).Single().Get<int>("playerLevel"));

        // The side button alerts while a chest waits.
        AlertIcon sideAlert = ((CoopSideButton)UIManager.Instance.coopButton).alertIcon;
        // A second and a half of frames gives the side button time to update its alert icon before
        // it is checked.
        FrameLoop.RunSeconds(1.5f);
        Assert.True(sideAlert.IsAlerting);
        OpenCoop();
        // The first click opens the chest pop-up, the second opens the one waiting chest.
        Click(MainPopUp.chestButton);
        Click(MainPopUp.chestPopUp.chestButton);
        Assert.Equal(0, Coop.UnopenedChests);
        FrameLoop.RunSeconds(1.5f);
        Assert.False(sideAlert.IsAlerting);
    }

    [Fact]
    public void Chests_APaidChestPackGivesChestsAndAnOpenedChestShowsThePartsItGave()
    {
        OpenCoop();
        Click(MainPopUp.chestButton);
        CoopChestPopUp chests = MainPopUp.chestPopUp;
        ChestIAPItem pack = chests.chestIAPItemList[0];
        // No purchase is marked paid yet, so this click adds no chest.
        Click(pack.buyButton);
        Assert.Equal(0, Coop.UnopenedChests);
        // Marks the first chest item's purchase as paid, so the next click goes through; the pack
        // gives two chests.
        IAPAgent.MarkNextPurchasePaid(ShopManager.Instance.ChestItems[0].identifier);
        Click(pack.buyButton);
        Assert.Equal(2, Coop.UnopenedChests);

        // The bought chests fly in; a tap opens one, and its effect reveals the three parts it gave.
        Assert.True(FrameLoop.RunUntil(() => chests.chestButton.IsEnabled, 600));
        Click(chests.chestButton);
        Assert.Equal(1, Coop.UnopenedChests);
        // Six seconds let the opening effect play to its end before the parts are checked.
        FrameLoop.RunSeconds(6);
        // The descriptions of every owned part's first stat bonus; each shown part's text must be
        // one of them.
        string[] owned = CustomCreatureManager.Instance.GetAllPartsDictionary().Values.Select(p => p.PartSettings.statBonus[0].GetDescription(true)).ToArray();
        for (int i = 0; i < 3; i++)
        {
            ChestCustomCreaturePartUI part = chests.chestCustomCreatureParts[i];
            Assert.True(part.gameObject.activeInHierarchy);
            // At the effect's end each part sits at its slot, at full scale, with its stat text
            // fully opaque.
            Assert.Equal(chests.openChestEffect.partPositions[i].localPosition, part.transform.localPosition);
            Assert.Equal(Vector3.one, part.itemContainerTransform.localScale);
            Assert.Contains(part.statTexts[0].text, owned);
            Assert.Equal(1f, part.statTexts[0].color.a);
        }
    }

    [Fact]
    public void Fail_OutOfTimeTheFailPopUpRevivesForGemsOrLeavesWithNothing()
    {
        CoopBattleFailPopUp failPopUp = Battle.battleFailPopUp;
        // The first revive takes 100 of these 150 gems; the 50 left are too few for a second.
        GiveGems(150);

        // Alone and without a tap, the time runs out.
        OpenCoop();
        StartSelectedBattle();
        BeginFight();
        // One second past the limit so the timer has surely run out.
        FrameLoop.RunSeconds(Battle.battleTimeLimit + 1);
        Assert.Equal(CoopGameManager.BattleState.Failed, Battle.State);
        Assert.True(failPopUp.gameObject.activeSelf);

        Click(failPopUp.reviveButton);
        Click(failPopUp.confirmButton);
        Assert.Equal(50, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(CoopGameManager.BattleState.Fighting, Battle.State);
        // A revive sets the remaining time back to reviveTime, checked to within one second.
        Assert.Equal(Battle.reviveTime, Battle.TimeRemaining, 1f);

        FrameLoop.RunSeconds(Battle.reviveTime + 1);
        Assert.Equal(CoopGameManager.BattleState.Failed, Battle.State);
        Click(failPopUp.reviveButton);
        Click(failPopUp.confirmButton);
        // Gems stay at 50: the second revive is refused and the not-enough-gem pop-up opens
        // instead.
        Assert.Equal(50, (int)PlayerSystem.Instance.Gems);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));

        // Cancelling ends the battle as a loss: no exp, no chest, no new level, and the server row
        // stores isWin false.
        Click(failPopUp.cancelButton);
        Assert.False(Battle.IsInCoopMode);
        Assert.False(Coop.LastBattleResult.isWin);
        Assert.Equal(0, Coop.Exp);
        Assert.Equal(0, Coop.UnopenedChests);
        Assert.Equal(1, Coop.UnlockedLevel);
        Assert.False(Rows(CoopManager.BATTLE_CLASS, "user", ParseUser.CurrentUser).Single().Get<bool>("isWin"));
    }

    [Fact]
    public void Entry_ALockedLevelIsRefusedTheNextIsChosenAfterAWinAndAfterTheFreeEntryABattleCostsGems()
    {
        OpenCoop();
        CoopLevelSelector level1 = MainPopUp.levelSelectors[0], level2 = MainPopUp.levelSelectors[1];
        Assert.True(level2.lockSprite.gameObject.activeSelf);
        // Clicking the locked level changes nothing: level 1 stays chosen.
        Click(level2);
        // The chosen level shows its selection frame.
        Assert.True(level1.selectionFrameObject.activeSelf);
        Assert.False(level2.selectionFrameObject.activeSelf);
        StartSelectedBattle();
        WinBattle();

        OpenCoop();
        // The win on level 1 unlocked level 2.
        Assert.False(level2.lockSprite.gameObject.activeSelf);
        Click(level2);
        Assert.True(level2.selectionFrameObject.activeSelf);
        Assert.False(level1.selectionFrameObject.activeSelf);
        // The free entry was spent on the first battle, so this one needs entryGemCost gems and is
        // refused without them.
        Assert.False(Coop.IsFreeEntryAvailable);
        StartSelectedBattle();
        Assert.False(Battle.IsInCoopMode);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));

        // Exactly the entry cost, so the gems fall to 0 once the battle starts.
        GiveGems(Coop.entryGemCost);
        StartSelectedBattle();
        Assert.True(Battle.IsInCoopMode);
        Assert.Equal(2, Battle.Level);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void Thanks_AHelperIsThankedFromTheWinPopUpOnceAndThanksReceivedShowInTheAlliesPopUpWithTheirExp()
    {
        ParseServerStandIn.LoadData(Players);
        OpenCoop();
        StartSelectedBattle();
        BeginFight();
        TapField();
        Assert.True(FrameLoop.RunUntil(() => Battle.battleWinPopUp.gameObject.activeSelf, 600));
        CoopHelperListItem row = ((CoopBattleWinPopUp)Battle.battleWinPopUp).helperListItems[0];
        Assert.True(row.gameObject.activeSelf);
        string helperName = row.nameText.text;
        FrameLoop.RunFrame();
        Click(row.thankButton);
        // The second click checks that a helper is thanked only once: a single thanks row is found
        // for it below.
        Click(row.thankButton);
        FrameLoop.RunFrames(3);
        Assert.False(row.thankButton.IsEnabled);
        // The helper is found by name among the players' rows, and its user then finds the thanks
        // sent to it.
        ParseObject helperRow = Rows(CoopManager.PLAYER_CLASS, "playerName", helperName).Single();
        ParseObject sent = Rows(CoopManager.THANKS_CLASS, "to", helperRow.Get<ParseObject>("user")).Single();
        Assert.Equal(ParseUser.CurrentUser.ObjectId, sent.Get<ParseObject>("from").ObjectId);
        Click(Battle.battleWinPopUp.closeButton);

        // Two other players thank this one; the game sees it when next opened.
        foreach (string from in new[] { "helper1", "helper2" })
        {
            // Each row is saved unclaimed and addressed to this player, as another player's game
            // would write it.
            var thanks = new ParseObject(CoopManager.THANKS_CLASS);
            thanks["from"] = ParseObject.CreateWithoutData("_User", from);
            thanks["to"] = ParseUser.CurrentUser;
            thanks["claimed"] = false;
            thanks.SaveAsync().Wait();
        }
        // Reopening with local data kept means the thanks are seen only on this fresh start.
        Reopen(keepLocalData: true);
        StartGame();
        FrameLoop.RunFrames(3);
        // Exp before the allies pop-up opens; opening it claims the thanks and adds the exp for
        // two.
        int exp = Coop.Exp;
        OpenCoop();
        Assert.True(MainPopUp.alliesAlertIcon.gameObject.activeSelf);
        Click(MainPopUp.alliesButton);
        FrameLoop.RunFrames(10);
        CoopAlliesPopUp allies = MainPopUp.alliesPopUp;
        Assert.True(allies.gameObject.activeSelf);
        Assert.Equal(exp + FormulaCalculations.CalculateExpForThanks(2), Coop.Exp);
        Assert.Equal(new[] { "Coral Knight", "Tide Runner" }, allies.GetComponentsInChildren<CoopThanksListItem>().Select(r => r.nameText.text).OrderBy(n => n));
        // Once the thanks are claimed, the allies alert clears.
        Assert.False(MainPopUp.alliesAlertIcon.gameObject.activeSelf);
    }
}
