/*
 * Reaches the first boss step, every BOSS_PROGRESS_INTERVAL-th step, and plays out the three
 * outcomes: the boss is killed in time, the timer runs out, or the player leaves and fights again.
 * Each test starts from ReachTheBoss, which asserts the fight is active. The tests then check
 * progress, gold, the area index and the leave and fight buttons. Frame counts turn seconds into
 * frames at 60 a second.
 */
using UnityEngine;
using Xunit;

/// <summary>Every tenth step is a boss fought against its timer; beat it to move on, or leave it.</summary>
public class BossFightTests : CombatTest
{
    /// <summary>Starts the game one step before the first boss and kills that step's monster.</summary>
    static Monster ReachTheBoss()
    {
        StartGame();
        UIManager ui = UIManager.Instance;
        // Before any boss fight, all three buttons rest at y 478.
        Assert.All(new[] { ui.leaveBossButton, ui.fightBossButton, ui.reconnectTournamentButton }, b => Assert.Equal(478f, b.transform.localPosition.y));
        // The progress jump leaves one ordinary monster before the boss. Killing it moves progress
        // to the boss step.
        PlayerSystem.Instance.IncreaseProgress(MonsterSystem.BOSS_PROGRESS_INTERVAL - 2);
        Assert.True(TapUntil(() => MonsterSystem.Instance.ActiveMonster.IsBoss));
        Assert.Equal(MonsterSystem.BOSS_PROGRESS_INTERVAL, (int)PlayerSystem.Instance.Progress);
        Assert.True(MonsterSystem.Instance.IsBossFightActive);
        return MonsterSystem.Instance.ActiveMonster;
    }

    [Fact]
    public void BossFight_KillingTheBossInTimeMovesToTheNextStepAndArea()
    {
        Monster boss = ReachTheBoss();
        BigNumber goldBefore = PlayerSystem.Instance.Gold;

        Assert.True(TapUntil(() => !boss.IsAlive, 1));
        Assert.Equal(1, MonsterSystem.Instance.BossesKilled);
        Assert.Equal(MonsterSystem.BOSS_PROGRESS_INTERVAL + 1, (int)PlayerSystem.Instance.Progress);
        // The boss's full gold is paid on its death.
        Assert.Equal(goldBefore + boss.Gold, (BigNumber)PlayerSystem.Instance.Gold);
        // Beating the first boss moves the saved area index to 1.
        Assert.Equal(1, PlayerSystem.Instance.SavedAreaSettingIndex);
        Assert.False(MonsterSystem.Instance.IsBossFightActive);
        Assert.False(UIManager.Instance.leaveBossButton.IsEnabled);
    }

    [Fact]
    public void WhenTheTimerRunsOutTheBossIsLeftAndItsStepsMonstersDoNotMoveProgress()
    {
        Monster boss = ReachTheBoss();
        // The time limit is turned into frames, with two frames to spare so that it has surely
        // passed.
        FrameLoop.RunFrames((int)(MonsterSystem.Instance.bossTimeLimit * 60) + 2);

        Assert.True(MonsterSystem.Instance.IsBossLeft);
        Assert.False(MonsterSystem.Instance.IsBossFightActive);
        // Unity's overloaded equality makes a destroyed boss compare equal to null.
        Assert.True(boss == null);
        Assert.False(MonsterSystem.Instance.ActiveMonster.IsBoss);
        Assert.True(UIManager.Instance.fightBossButton.IsEnabled);

        int kills = MonsterSystem.Instance.MonstersKilled;
        BigNumber gold = PlayerSystem.Instance.Gold;
        Assert.True(TapUntil(() => MonsterSystem.Instance.MonstersKilled > kills));
        Assert.True((BigNumber)PlayerSystem.Instance.Gold > gold);
        // Kills made after leaving pay gold but keep progress at the boss step.
        Assert.Equal(MonsterSystem.BOSS_PROGRESS_INTERVAL, (int)PlayerSystem.Instance.Progress);
    }

    [Fact]
    public void TheLeaveButtonLeavesTheBossAndTheFightButtonBringsItBackWithAFreshTimer()
    {
        ReachTheBoss();
        int left = 0;
        // Counts the leave events so the test can check the button raised exactly one.
        GameManager.Instance.OnLeaveBoss += () => left++;
        FrameLoop.RunFrames(60 * 5);
        // Five seconds into the fight, the leave button has moved to y -10.
        Assert.Equal(-10f, UIManager.Instance.leaveBossButton.transform.localPosition.y);

        Assert.True(UIManager.Instance.leaveBossButton.uiItem.SimulateClick());
        FrameLoop.RunFrames(60);
        Assert.Equal(-10f, UIManager.Instance.fightBossButton.transform.localPosition.y);
        Assert.Equal(1, left);
        Assert.True(MonsterSystem.Instance.IsBossLeft);
        Assert.False(MonsterSystem.Instance.ActiveMonster.IsBoss);

        Assert.True(UIManager.Instance.fightBossButton.uiItem.SimulateClick());
        Assert.True(MonsterSystem.Instance.ActiveMonster.IsBoss);
        Assert.True(MonsterSystem.Instance.IsBossFightActive);
        // Fighting again restarts the timer at its full limit.
        Assert.Equal(MonsterSystem.Instance.bossTimeLimit, MonsterSystem.Instance.BossTimeRemaining);
        Assert.False(UIManager.Instance.fightBossButton.IsEnabled);
    }
}
