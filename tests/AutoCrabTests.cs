/*
 * Buys, levels and skills up the first auto creature, a queen, through its row in menu tab 1,
 * paying with gold. It also checks that the creature then fights alone. Prices come from
 * FormulaCalculations, so each test gives exactly the gold a step needs. A local Click runs one
 * frame after the simulated click so that the list and stats are refreshed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Queens are bought and levelled with gold, learn skills at their levels and send crabs by themselves.</summary>
public class AutoCrabTests : CombatTest
{
    static AutoCreatureSlot FirstQueen
    {
        get { return (AutoCreatureSlot)AutoCreatureSystem.Instance.CreatureSlots[0]; }
    }

    static AutoCreatureUpgradeListItem RowOf(AutoCreatureSlot queen)
    {
        // Single throws unless exactly one row shows the queen's name.
        return UIManager.Instance.uiAutoCreatureList.GetComponentsInChildren<AutoCreatureUpgradeListItem>().Single(r => r.nameText.text == queen.CreatureName);
    }

    static void GiveGold(BigNumber gold)
    {
        PlayerSystem.Instance.AddGold(gold);
        // The shown gold is synced too, because an upgrade is refused while the gold shown is
        // short.
        PlayerSystem.Instance.SyncDisplayedGold();
        FrameLoop.RunFrame();
    }

    static void Click(SpriteButton button)
    {
        button.GetUIItem().SimulateClick();
        FrameLoop.RunFrame();
    }

    [Fact]
    public void AutoCrab_ABoughtQueenSendsCrabsThatHitTheMonsterWithoutATap()
    {
        StartOnAnEmptyField();
        OpenMenuTab(1);
        AutoCreatureSlot queen = FirstQueen;
        Assert.True(queen.IsLocked);
        // The level-0 price unlocks the queen, so paying exactly that leaves zero gold.
        BigNumber price = FormulaCalculations.CalculateAutoCreatureUpgradeCost(queen, 0, false);
        GiveGold(price);

        Click(RowOf(queen).upgradeButton);
        Assert.False(queen.IsLocked);
        Assert.Equal(1, (int)queen.Level);
        Assert.Equal(BigNumber.ZERO, (BigNumber)PlayerSystem.Instance.Gold);
        Assert.True(AutoCreatureSystem.Instance.TotalAutoCreatureDPS > BigNumber.ZERO);

        Monster monster = MonsterSystem.Instance.ActiveMonster;
        BigNumber before = monster.TotalDamageTaken;
        // The damage must rise within 300 frames, five seconds at 60 a second, without any tap.
        Assert.True(FrameLoop.RunUntil(() => monster.TotalDamageTaken > before, 60 * 5));
        Assert.Contains(CreatureSpawnManager.Instance.allActiveCreatures, c => c.OriginCreatureSlot == queen);
    }

    [Fact]
    public void TheNextQueenIsListedOnceTheGoldCoversThePreviousOnesPrice()
    {
        StartGame();
        OpenMenuTab(1);
        AutoCreatureSlot second = (AutoCreatureSlot)AutoCreatureSystem.Instance.CreatureSlots[1];
        BigNumber price = FormulaCalculations.CalculateAutoCreatureUpgradeCost(FirstQueen, 0, false);
        // One gold short of the first queen's price keeps the second queen off the list. The
        // single gold added next makes it listed but still locked.
        GiveGold(price - 1);
        Assert.DoesNotContain(UIManager.Instance.uiAutoCreatureList.GetComponentsInChildren<AutoCreatureUpgradeListItem>(), r => r.nameText.text == second.CreatureName);
        GiveGold(BigNumber.ONE);
        Assert.NotNull(RowOf(second));
        Assert.True(second.IsLocked);
    }

    [Fact]
    public void ASkillIsLearnedOnlyOnceTheQueenHasItsLevelAndForItsPrice()
    {
        StartGame();
        OpenMenuTab(1);
        AutoCreatureSlot queen = FirstQueen;
        CreatureSkill skill = queen.NextSkill;
        BigNumber skillPrice = FormulaCalculations.CalculateAutoCreatureSkillCost(queen, skill.levelRequirement, false);
        BigNumber levelsPrice = BigNumber.ZERO;
        // The loop adds the costs at levels 0 to levelRequirement-2, rounded at each step. For a
        // requirement of 10, nine costs take the queen from locked to level 9.
        for (int level = 0; level < skill.levelRequirement - 1; level++)
            levelsPrice = BigNumber.Round(levelsPrice + FormulaCalculations.CalculateAutoCreatureUpgradeCost(queen, level, false));
        GiveGold(levelsPrice + skillPrice * 2);
        AutoCreatureUpgradeListItem row = RowOf(queen);
        // With upgradeLevels set, one click buys all of those levels at once.
        row.upgradeButton.upgradeLevels = skill.levelRequirement - 1;
        Click(row.upgradeButton);
        Assert.Equal(skill.levelRequirement - 1, (int)queen.Level);

        // One level short: the skill button is off and a tap on it learns nothing.
        BigNumber gold = PlayerSystem.Instance.Gold;
        Click(row.skillButton);
        Assert.Equal(0, queen.CurrentSkillUnlock);
        Assert.False(row.skillButton.IsEnabled);
        Assert.Equal(gold, (BigNumber)PlayerSystem.Instance.Gold);

        // Exactly one more level reaches the skill's requirement.
        row.upgradeButton.upgradeLevels = 1;
        Click(row.upgradeButton);
        gold = PlayerSystem.Instance.Gold;
        BigNumber dps = queen.FinalDPS;
        Assert.True(row.skillButton.IsEnabled);
        Click(row.skillButton);
        Assert.Equal(1, queen.CurrentSkillUnlock);
        Assert.Equal(skill.statBonus.amount, queen.SkillDamageIncrease);
        // Both sides are rounded so the check holds at whole-number precision.
        Assert.Equal(BigNumber.Round(gold - skillPrice), BigNumber.Round(PlayerSystem.Instance.Gold));
        Assert.True(queen.FinalDPS > dps);
    }
}
