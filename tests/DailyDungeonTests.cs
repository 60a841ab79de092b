using System;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the tests of the online modes (daily dungeon, tournament, coop, events, idol quest, monthly
/// skills): the game server's clock stands at <see cref="ServerNow"/> until a test moves it on, and
/// the server holds only what each test puts there.
/// </summary>
public abstract class OnlineTest : EconomyTest
{
    /// <summary>
    /// The base constructor runs before a derived constructor's body, so a derived class can still
    /// shift this value before starting the game.
    /// </summary>
    protected DateTime ServerNow = new DateTime(2031, 5, 6, 3, 0, 0, DateTimeKind.Utc);

    protected OnlineTest()
    {
        // The lambda reads the field on each call, so later changes from PassTime or a derived
        // constructor reach the server without setting the clock again.
        ParseServerStandIn.Clock = () => ServerNow;
        // No seed file: each test adds the events and other players it needs.
        ParseServerStandIn.LoadData("{}");
    }

    /// <summary>The server clock moves on and the game syncs to it.</summary>
    protected void PassTime(TimeSpan time)
    {
        // SyncServerTime makes the game read the moved clock, and the two frames let it act on the
        // new time before the test checks anything.
        ServerNow += time;
        TimeManager.Instance.SyncServerTime();
        FrameLoop.RunFrames(2);
    }
}

/// <summary>
/// The daily dungeon: its side button opens its pop-up, whose fight button enters the battle
/// (DailyDungeonGameManager), which the rule tests enter directly.
/// </summary>
public class DailyDungeonTests : OnlineTest
{
    public DailyDungeonTests()
    {
        // The shift happens before StartGame, so the game's first server time is already the
        // shifted one.
        ServerNow = ServerNow.AddHours(9);
        StartGame();
    }

    /// <summary>The player gets past the distance that unlocks the dungeon.</summary>
    static void Unlock()
    {
        // Adds exactly the configured progress requirement, which the locked test shows is not met
        // at the start.
        PlayerSystem.Instance.IncreaseProgress(FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement);
    }

    static DailyDungeonManager Dungeon => DailyDungeonManager.Instance;
    static DailyDungeonGameManager Battle => DailyDungeonGameManager.Instance;

    /// <summary>Enters the dungeon, kills its boss and taps the win pop-up away.</summary>
    static void WinToday()
    {
        Unlock();
        Assert.True(Battle.EnterDailyDungeon());
        // One blow for the boss's whole current health ends the battle at once, and the second
        // that follows lets the win pop-up appear.
        Battle.Boss.Hit(Battle.Boss.CurrentHealth, false, Battle.Boss.GetBodyPosition());
        FrameLoop.RunSeconds(1);
        Assert.True(Battle.battleWinPopUp.uiItem.SimulateClick());
        FrameLoop.RunFrames(2);
    }

    [Fact]
    public void DailyDungeon_TheSideButtonsFightIsWonByTapsTheWinPopUpLeavesAndTheRewardIsCollectedOnce()
    {
        Unlock();
        PlayerCreatureSystem.Instance.UpgradeAllCreatures(3);
        var side = (DailyDungeonSideButton)UIManager.Instance.dailyDungeonButton;
        // The side button's state objects are checked only after a second and a half of frames.
        FrameLoop.RunSeconds(1.5f);
        Assert.True(side.availableEffectObject.activeSelf);
        Assert.False(side.completedObject.activeSelf);
        // The first tap slides the side buttons out.
        SlideOutAndClick(side);
        var popUp = (DailyDungeonPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.DAILY_DUNGEON);
        Assert.True(popUp.gameObject.activeSelf);
        Click(popUp.fightButton);
        Assert.True(Battle.IsInDailyDungeon);
        Assert.Equal(GameManager.GameMode.Special_DailyDungeon, GameManager.Instance.CurrentGameMode);
        Assert.Equal(Monster.Type.DailyBoss, Battle.Boss.type);
        Assert.True(UIManager.Instance.leaveDungeonButton.IsEnabled);

        // The player taps the field and where the fireflies show; the win pop-up counts those tapped.
        LightningBug[] bugs = Battle.lightningBugs;
        // Each fifth frame taps the field, and two frames later a firefly is tapped in turn: on
        // the second call frame is 2 and bug 0 is tapped, and on the seventh call frame is 7 and
        // bug 1 is tapped, bug index being frame / 5 modulo the bug count; the wait gives up after
        // 1800 frames.
        int frame = 0;
        Assert.True(FrameLoop.RunUntil(() =>
        {
            if (frame++ % 5 == 0) Tap();
            if (frame % 5 == 2) FrameLoop.Tap(GameManager.Instance.gameCamera.WorldToScreenPoint(bugs[frame / 5 % bugs.Length].transform.position));
            return Battle.State == DailyDungeonGameManager.BattleState.Won;
        }, 60 * 30));
        DailyDungeonBattleWinPopUp win = Battle.battleWinPopUp;
        Assert.True(win.gameObject.activeSelf);
        Assert.True(Battle.LightningBugTapped > 0);
        // The win text is the localized format filled with the count of fireflies tapped.
        Assert.Equal(string.Format(Evmevan.Language.Get("ui_textformat_firefliestapped", "Game"), Battle.LightningBugTapped), win.infoText1.text);
        // Three seconds later the player is still in the dungeon, so only the tap on the win
        // pop-up leaves it.
        FrameLoop.RunSeconds(3);
        Assert.True(Battle.IsInDailyDungeon);
        Assert.True(win.uiItem.SimulateClick());
        FrameLoop.RunFrames(2);
        Assert.False(win.gameObject.activeSelf);
        Assert.False(Battle.IsInDailyDungeon);
        Assert.False(UIManager.Instance.leaveDungeonButton.IsEnabled);
        Assert.Equal(GameManager.GameMode.Normal, GameManager.Instance.CurrentGameMode);
        Assert.Equal(1, Dungeon.ConsecutiveDays);
        FrameLoop.RunSeconds(1.5f);
        Assert.True(side.completedObject.activeSelf);
        Assert.False(side.incompleteObject.activeSelf);

        var reward = (DailyDungeonRewardPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_REWARD);
        Assert.True(reward.gameObject.activeSelf);
        int gems = PlayerSystem.Instance.Gems;
        Click(reward.collectButton);
        FrameLoop.RunFrames(2);
        // The first day pays 10 gems, and hiding the pop-up after collecting pays nothing more.
        Assert.Equal(gems + 10, (int)PlayerSystem.Instance.Gems);
        Assert.Null(Dungeon.UncollectedReward);
        reward.HidePopUp();
        Assert.Equal(gems + 10, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void OneBattleADay_AWonDayIsClosedUntilTheNextDay()
    {
        WinToday();
        Assert.False(Dungeon.IsAvailable);
        Assert.False(Battle.EnterDailyDungeon());

        // Eleven hours after the win the dungeon is still closed; thirteen more, a full day after
        // the win, it opens again with a boss not yet defeated.
        PassTime(TimeSpan.FromHours(11));
        Assert.False(Battle.EnterDailyDungeon());

        PassTime(TimeSpan.FromHours(13));
        Assert.True(Dungeon.IsAvailable);
        Assert.False(Dungeon.IsBossDefeated);
        WinToday();
        Assert.Equal(2, Dungeon.ConsecutiveDays);
        // A second consecutive win pays 15 gems.
        Assert.Equal(15, Dungeon.UncollectedReward.amount);
    }

    [Fact]
    public void OutOfTime_TheBossKeepsItsHealthAndARetryOpensAfter30Minutes()
    {
        Unlock();
        Assert.True(Battle.EnterDailyDungeon());
        Monster boss = Battle.Boss;
        BigNumber full = boss.MaxHealth;
        // A quarter of the boss's health is removed before time runs out, so the kept health is at
        // most three quarters: a boss of 100 keeps at most 75.
        boss.Hit(full / 4, false, boss.GetBodyPosition());
        FrameLoop.RunSeconds(Battle.battleTimeLimit + 1);
        BigNumber left = Dungeon.BossCurrentHealth;
        Assert.True(left <= full * 3 / 4);

        Assert.False(Battle.IsInDailyDungeon);
        // A lost battle counts no day, pays no reward and allows no immediate retry.
        Assert.Equal(0, Dungeon.ConsecutiveDays);
        Assert.Null(Dungeon.UncollectedReward);
        Assert.False(Battle.EnterDailyDungeon());

        // After 29 minutes the dungeon is still closed, and after 31 minutes it opens with the
        // boss at its kept health and the same maximum.
        PassTime(TimeSpan.FromMinutes(29));
        Assert.False(Battle.EnterDailyDungeon());
        PassTime(TimeSpan.FromMinutes(2));
        Assert.True(Battle.EnterDailyDungeon());
        Assert.Equal(left, Battle.Boss.CurrentHealth);
        Assert.Equal(full, Battle.Boss.MaxHealth);

        // The leave button leaves this try and the next.
        Click(UIManager.Instance.leaveDungeonButton);
        Assert.False(Battle.IsInDailyDungeon);
        // After leaving, the next try again waits out the 30 minutes.
        PassTime(TimeSpan.FromMinutes(31));
        Assert.True(Battle.EnterDailyDungeon());
        Click(UIManager.Instance.leaveDungeonButton);
        Assert.False(Battle.IsInDailyDungeon);
    }

    [Fact]
    public void Locked_BeforeTheDistanceRequirementTheDungeonWontOpen()
    {
        Assert.False(Dungeon.IsUnlocked);
        Assert.False(Battle.EnterDailyDungeon());
        Assert.False(Battle.IsInDailyDungeon);
    }

    [Fact]
    public void ConsecutiveDays_TheRewardsRunASevenDayCycleThatStartsAgain()
    {
        // The expected gems for eight straight days, where -1 marks a day that pays a crystal
        // instead; day eight pays 10 like day one because the cycle restarts after seven days.
        int[] gems = { 10, 15, 20, -1, 30, 50, -1, 10 };
        for (int day = 0; day < gems.Length; day++)
        {
            WinToday();
            DailyDungeonManager.Reward reward = Dungeon.UncollectedReward;
            if (gems[day] < 0)
            {
                Assert.Equal(DailyDungeonManager.RewardType.Crystal, reward.type);
                Assert.NotNull(reward.crystalData[0]);
            }
            else
            {
                Assert.Equal(gems[day], reward.amount);
            }
            // A day passes between wins, so each win extends the streak.
            PassTime(TimeSpan.FromDays(1));
        }
    }

    [Fact]
    public void SaveAndLoad_TheDaysRunAndTheWonDaySurviveAReopen()
    {
        WinToday();
        GameManager.Instance.SaveGame(true);

        // Reopening with the local data kept brings the streak, the closed state and the
        // uncollected 10-gem reward back from the save.
        Reopen(keepLocalData: true);
        StartGame();
        Assert.Equal(1, Dungeon.ConsecutiveDays);
        Assert.False(Dungeon.IsAvailable);
        Assert.Equal(10, Dungeon.UncollectedReward.amount);
    }
}
