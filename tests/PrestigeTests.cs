/*
 * Tests the prestige restart. PlayARun builds a run at distance 600 with upgraded crabs, gold,
 * gems, relics, one bought artifact and an active critical power-up. Restart then goes through the
 * menu and the prestige pop-up. The first test checks what the restart clears and what it keeps,
 * and that a reopen with local data still shows the prestige. The second adds a start-progress
 * stat before restarting, and the third shows the button does nothing below the level. PlayARun
 * must run before Restart because it fills critWithoutPowerUp, which is read after the restart.
 */
using UnityEngine;
using Xunit;

public class PrestigeTests : ProgressionTest
{
    static PowerUp Critical => PowerUpManager.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical);

    /// <summary>A run at distance 600 (level 60, where prestige opens) with strong crabs, a running
    /// power-up, gold, gems and relics.</summary>
    static void PlayARun()
    {
        StartGame();
        // Progress starts at 1, so adding 599 lands exactly on 600.
        PlayerSystem.Instance.IncreaseProgress(599);
        PlayerCreatureSystem.Instance.UpgradeAllCreatures(199);
        PlayerSystem.Instance.SetGold(new BigNumber(1e9));
        // The displayed gold and relic counters are synced by their own calls, so they match the
        // held amounts set here.
        PlayerSystem.Instance.SyncDisplayedGold();
        PlayerSystem.Instance.AddGems(30);
        PlayerSystem.Instance.AddRelics(4);
        PlayerSystem.Instance.AddDisplayedRelics(4);
        // The artifact is bought through the UI button with the relics just given; the assert
        // confirms exactly one was bought.
        Click(UIManager.Instance.buyArtifactButton);
        Assert.Equal(1, ArtifactManager.Instance.ArtifactsCount);
        // Read after the artifact and before the power-up is upgraded and switched on, so the
        // value holds only the artifact's share; the first test expects the stat to return to it
        // after the restart.
        critWithoutPowerUp = GlobalStatSystem.Instance.AllCreatureCriticalChanceIncrease;
        UpgradeSystem.UpgradePowerUp(Critical, 5);
        PowerUpManager.Instance.ActivatePowerUp(PowerUpManager.PowerUpType.Critical);
    }

    /// <summary>The critical chance that the artifact (picked at random) gives.</summary>
    static int critWithoutPowerUp;

    /// <summary>The menu's prestige button opens the restart pop-up, which restarts on closing.</summary>
    internal static void Restart()
    {
        MenuPopUp menu = (MenuPopUp)PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.MENU);
        Click(menu.prestigeButton);
        PopUp restart = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.PRESTIGE);
        Assert.True(restart.gameObject.activeSelf);
        Click(restart.closeButton);
        // One frame lets the restart that closing the pop-up starts take effect before callers
        // assert on it.
        FrameLoop.RunFrame();
    }

    [Fact]
    public void Prestige_RestartsFromTheStartKeepingRelicsArtifactsAndGems()
    {
        PlayARun();
        Restart();

        Assert.Equal(1, PlayerSystem.Instance.PrestigeCount);
        Assert.Equal(1, (int)PlayerSystem.Instance.Progress);
        Assert.Equal(new BigNumber(0), (BigNumber)PlayerSystem.Instance.Gold);
        Assert.Equal(1, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
        // The power-up was raised to level 5 in PlayARun, so level 0 shows the restart reset it
        // rather than leaving it alone.
        Assert.Equal(0, Critical.level);
        Assert.False(Critical.IsActive);
        Assert.False(Critical.IsCoolingDown);
        Assert.Equal(critWithoutPowerUp, GlobalStatSystem.Instance.AllCreatureCriticalChanceIncrease);

        Assert.Equal(30, (int)PlayerSystem.Instance.Gems);
        // 4 relics less 1 for the artifact, and 40 for a prestige at level 60.
        Assert.Equal(new BigNumber(43), (BigNumber)PlayerSystem.Instance.Relics);
        Assert.Equal(1, ArtifactManager.Instance.ArtifactsCount);
        Assert.Equal(1d, StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges));

        // The prestige is saved at once.
        Reopen(keepLocalData: true);
        StartGame();
        Assert.Equal(1, PlayerSystem.Instance.PrestigeCount);
        Assert.Equal(1, (int)PlayerSystem.Instance.Progress);
        Assert.Equal(1, ArtifactManager.Instance.ArtifactsCount);
    }

    [Fact]
    public void AStartDistanceBonusRestartsFurtherOnWithTheGoldOfThatDistance()
    {
        PlayARun();
        // 50 per mille of the distance reached, in whole tens: 600 gives 30.
        GlobalStatSystem.Instance.AddStat(new Stat(Stat.Type.PrestigeStartProgress, 50));
        Restart();

        // Start progress 1 plus the 30 from the bonus gives 31.
        Assert.Equal(31, (int)PlayerSystem.Instance.Progress);
        Assert.True((BigNumber)PlayerSystem.Instance.Gold > new BigNumber(0));
        // The gold for the new start distance already shows on the counter, with no coin animation
        // to wait for.
        Assert.Equal((BigNumber)PlayerSystem.Instance.Gold, PlayerSystem.Instance.DisplayedGold);
    }

    [Fact]
    public void BelowTheLevelRequirementThePrestigeButtonIsOff()
    {
        StartGame();
        // 1 + 589 is distance 590, which is level 59, one short of the prestige level.
        PlayerSystem.Instance.IncreaseProgress(589);
        MenuPopUp menu = (MenuPopUp)PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.MENU);

        Click(menu.prestigeButton);
        Assert.False(PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.PRESTIGE).gameObject.activeSelf);
    }
}
