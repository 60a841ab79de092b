/*
 * Each test starts the game, sets gold and crab level directly, and drives the power-up row, the
 * skill buttons and the details pop-up. ProgressionTest's Click only asserts that an on-screen
 * button took the tap and runs no frame. So a tap on a disabled button passes while changing
 * nothing, and the tests run frames themselves. Timing checks run the frame loop for given seconds
 * and read Critical's flags and the stats it raises.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the progression tests (power-ups, prestige, artifacts, skills, achievements, statistics).
/// </summary>
public abstract class ProgressionTest : GameTest
{
    /// <summary>A player's tap on a button, which must be on screen (a disabled one ignores it).</summary>
    protected static void Click(SpriteButton button) => Assert.True(button.GetUIItem().SimulateClick());
}

public class PowerUpTests : ProgressionTest
{
    static PowerUpManager Manager => PowerUpManager.Instance;
    static PowerUp Critical => Manager.GetPowerUp(PowerUpManager.PowerUpType.Critical);

    /// <summary>The player has this gold and their crabs this level.</summary>
    static void Have(double gold, int crabLevel)
    {
        // Sets the exact balance, and syncs the displayed gold to it.
        PlayerSystem.Instance.SetGold(new BigNumber(gold));
        PlayerSystem.Instance.SyncDisplayedGold();
        // Upgrades by the difference from the current crab level: from 149, a call with 150 adds
        // one level.
        PlayerCreatureSystem.Instance.UpgradeAllCreatures(crabLevel - PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
    }

    /// <summary>Opens the power-up tab of the menu and returns the row of the power-up.</summary>
    static PowerUpUpgradeListItem OpenRow(PowerUp powerUp)
    {
        // Menu tab 2 holds the power-up rows; a frame runs before they are searched by name.
        Click(UIManager.Instance.uiMenuTabButtons[2]);
        FrameLoop.RunFrame();
        return Object.FindObjectsOfType<PowerUpUpgradeListItem>().Single(item => item.nameText.text == powerUp.Name);
    }

    [Fact]
    public void PowerUps_BuyActivateCoolDownAndActivateAgain()
    {
        StartGame();
        // 8000 gold is exactly the first Critical upgrade's cost, as the zero balance after it
        // shows. Crab level 150 is needed, since 149 is refused in the test below.
        Have(8000, 150);
        Click(OpenRow(Critical).upgradeButton);
        Assert.Equal(1, Critical.level);
        Assert.Equal(new BigNumber(0), (BigNumber)PlayerSystem.Instance.Gold);
        FrameLoop.RunFrame();

        // Skill buttons are indexed by the power-up type's numeric value.
        SkillButton skill = Manager.skillButtons[(int)PowerUpManager.PowerUpType.Critical];
        Click(skill);
        Assert.True(Critical.IsActive);
        // While active, Critical adds 10 to the crabs' critical chance; the stat falls back to 0
        // when it ends.
        Assert.Equal(10, GlobalStatSystem.Instance.AllCreatureCriticalChanceIncrease);

        // 31 s ends the active phase but not the cooldown, so the tap below on the disabled button
        // passes Click and activates nothing.
        FrameLoop.RunSeconds(31f, 0.5f);
        Assert.False(Critical.IsActive);
        Assert.Equal(0, GlobalStatSystem.Instance.AllCreatureCriticalChanceIncrease);
        Assert.True(Critical.IsCoolingDown);
        Assert.False(skill.IsEnabled);
        Click(skill);
        Assert.False(Critical.IsActive);

        // A further 900 s ends the cooldown and enables the button again.
        FrameLoop.RunSeconds(900f, 0.5f);
        Assert.False(Critical.IsCoolingDown);
        Assert.True(skill.IsEnabled);
        Click(skill);
        Assert.True(Critical.IsActive);
    }

    [Fact]
    public void GoldPowerUp_EachTapWhileActivePaysHalfAMonstersGoldWhenItEnds()
    {
        StartGame();
        // Progress 50 sets the monster level whose gold fixes the per-tap amount, and 500000 gold
        // with crab level 400 pays for the Gold upgrade.
        PlayerSystem.Instance.IncreaseProgress(50);
        Have(500000, 400);
        PowerUp leech = Manager.GetPowerUp(PowerUpManager.PowerUpType.Gold);
        Click(OpenRow(leech).upgradeButton);
        FrameLoop.RunFrame();
        Click(Manager.skillButtons[(int)PowerUpManager.PowerUpType.Gold]);
        Assert.True(leech.IsActive);
        // Requiring more than one gold per tap keeps the rounded comparison below meaningful.
        BigNumber perTap = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * 0.5f;
        Assert.True(perTap > BigNumber.ONE);

        // Ten taps further apart than its tap cooldown; the crabs they send are done long before it ends.
        for (int i = 0; i < 10; i++)
        {
            Tap();
            FrameLoop.RunFrames(12);
        }
        FrameLoop.RunSeconds(25f);
        // The snapshot is taken while the power-up is still active, so the difference below is
        // what its end pays; RunUntil allows 600 frames for that.
        BigNumber gold = PlayerSystem.Instance.Gold;
        Assert.True(FrameLoop.RunUntil(() => !leech.IsActive, 600));
        // Ten taps at perTap each, compared after rounding because perTap came from a float
        // multiplication.
        Assert.Equal(perTap * 10, BigNumber.Round((BigNumber)PlayerSystem.Instance.Gold - gold));
    }

    [Fact]
    public void AnUpgradeIsRefusedShortOfGoldOrBelowTheCrabLevel()
    {
        StartGame();
        // Ample gold but crab level 149 leaves the button disabled; the tap passes Click and the
        // level stays 0.
        Have(1e6, 149);
        PowerUpUpgradeListItem row = OpenRow(Critical);
        Assert.False(row.upgradeButton.IsEnabled);
        Click(row.upgradeButton);
        Assert.Equal(0, Critical.level);

        // One gold short of the 8000 cost at crab level 150: the upgrade is refused and the
        // balance is untouched.
        Have(7999, 150);
        Assert.False(row.upgradeButton.IsEnabled);
        Click(row.upgradeButton);
        Assert.Equal(0, Critical.level);
        Assert.Equal(new BigNumber(7999), (BigNumber)PlayerSystem.Instance.Gold);

        // A locked power-up's skill button does nothing.
        Click(Manager.skillButtons[(int)PowerUpManager.PowerUpType.Critical]);
        Assert.False(Critical.IsActive);
    }

    [Fact]
    public void ATalentIsLearnedOnceAtItsLevelAndAResetCostsFiftyGems()
    {
        StartGame();
        Have(1e9, 150);
        // Nine upgrades leave Critical one short of the level where a talent can be applied; the
        // upgrade at 815 reaches it.
        UpgradeSystem.UpgradePowerUp(Critical, 9);
        Assert.True(OpenRow(Critical).listItem.SimulateClick());
        var details = (PowerUpDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.POWERUP_DETAILS);
        // The tap targets are collected from the container's children; Critical has three talents.
        tk2dUIItem[] talents = details.talentItemContainer.GetComponentsInChildren<PowerUpDetailsPopUpTalentItem>().Select(t => t.GetComponent<tk2dUIItem>()).ToArray();
        Assert.Equal(3, talents.Length);

        // Below the talent level a talent can't be picked.
        Assert.True(talents[1].SimulateClick());
        Assert.False(details.applyTalentButton.IsEnabled);

        UpgradeSystem.UpgradePowerUp(Critical, 1);
        // Showing the pop-up again makes it read the raised level before the talent is picked.
        details.ShowPopUp();
        Assert.True(talents[1].SimulateClick());
        Click(details.applyTalentButton);
        Assert.Equal(1, Critical.SelectedTalentIndex);
        // Once learned, no other talent can be applied until a reset.
        Assert.False(details.applyTalentButton.gameObject.activeSelf);

        // The reset asks for a confirmation, then needs 50 gems.
        PlayerSystem.Instance.AddGems(49);
        PlayerSystem.Instance.AddDisplayedGems(49);
        // The first tap asks for confirmation and the second confirms; with 49 gems the reset is
        // refused and talent 1 stays.
        Click(details.resetTalentButton);
        Click(details.resetTalentButton);
        Assert.Equal(1, Critical.SelectedTalentIndex);
        PlayerSystem.Instance.AddGems(1);
        PlayerSystem.Instance.AddDisplayedGems(1);
        Click(details.resetTalentButton);
        Click(details.resetTalentButton);
        // With 50 gems the reset clears the talent to -1 and leaves 0 gems, so it cost exactly 50.
        Assert.Equal(-1, Critical.SelectedTalentIndex);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
    }
}
