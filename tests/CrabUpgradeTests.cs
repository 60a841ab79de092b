using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The player's crabs are levelled together with gold, a level or several at once.</summary>
public class CrabUpgradeTests : CombatTest
{
    static AllPlayerCreatureUpgradeListItem AllCrabsRow
    {
        get { return UIManager.Instance.uiPlayerCreatureList.GetComponentInChildren<AllPlayerCreatureUpgradeListItem>(true); }
    }

    static CreatureSlot FirstCrab
    {
        get { return PlayerCreatureSystem.Instance.CreatureSlots[0]; }
    }

    /// <summary>The price of the crabs' levels from their current one, as many as asked.</summary>
    static BigNumber CostOfLevels(int levels)
    {
        BigNumber total = BigNumber.ZERO;
        for (int i = 0; i < levels; i++)
            total = BigNumber.Round(total + FormulaCalculations.CalculatePlayerCreatureUpgradeCost(FirstCrab, (int)FirstCrab.Level + i));
        return total;
    }

    /// <summary>Gold the player has and sees, as a reward pays it.</summary>
    static void GiveGold(BigNumber gold)
    {
        PlayerSystem.Instance.AddGold(gold);
        PlayerSystem.Instance.SyncDisplayedGold();
        OpenMenuTab(0);
    }

    static void ClickUpgrade()
    {
        AllCrabsRow.upgradeButton.uiItem.SimulateClick();
        FrameLoop.RunFrame();
    }

    [Fact]
    public void CrabUpgrade_TheUpgradeButtonLevelsEveryCrabForTheLevelsPriceWhichRisesWithTheLevel()
    {
        StartGame();
        BigNumber price = CostOfLevels(1);
        GiveGold(CostOfLevels(10) + 3);
        BigNumber gold = PlayerSystem.Instance.Gold;
        BigNumber damage = FirstCrab.FinalDamage;

        ClickUpgrade();

        Assert.All(PlayerCreatureSystem.Instance.CreatureSlots, crab => Assert.Equal(2, (int)crab.Level));
        Assert.Equal(price, BigNumber.Round(gold - PlayerSystem.Instance.Gold));
        Assert.True(FirstCrab.FinalDamage > damage);
        Assert.Contains(UIManager.Instance.uiPlayerCreatureList.GetComponentsInChildren<Transform>(), t => t.name == "creatureLevelUpEffect");

        // Nine more levels: each costs at least the one before, and the ten cost their sum.
        BigNumber last = price;
        for (int i = 0; i < 9; i++)
        {
            gold = PlayerSystem.Instance.Gold;
            ClickUpgrade();
            BigNumber spent = BigNumber.Round(gold - PlayerSystem.Instance.Gold);
            Assert.True(spent >= last);
            last = spent;
        }
        Assert.Equal(11, (int)FirstCrab.Level);
        Assert.True(last > price);
        Assert.Equal(new BigNumber(3), (BigNumber)PlayerSystem.Instance.Gold);
        Assert.Equal(new BigNumber(3), PlayerSystem.Instance.DisplayedGold);
    }

    [Fact]
    public void TheCrabRowsReadEnglishWithTheirNumbers()
    {
        StartGame();
        GiveGold(CostOfLevels(1));
        ClickUpgrade();

        string white = Regex.Escape(Color.white.ToTk2dTextColorCode());
        Assert.Matches(@"^Level \^C\w{8}2" + white + "$", AllCrabsRow.levelText.text);
        PlayerCreatureUpgradeListItem krill = UIManager.Instance.uiPlayerCreatureList.GetComponentInChildren<PlayerCreatureUpgradeListItem>();
        Assert.Matches(@"^\^C\w{8}Krill" + white + @".* : Krill" + white + "$", krill.nameText.text);
        Assert.Matches(@"^Damage \^C\w{8}" + Regex.Escape(FirstCrab.FinalDamage.ToGameDisplayString(true)) + white + "$", krill.damageText.text);
    }

    [Fact]
    public void AnUpgradeIsRefusedWhileTheGoldOrTheGoldShownIsShort()
    {
        StartGame();
        BigNumber price = CostOfLevels(1);
        GiveGold(price - 1);
        ClickUpgrade();
        Assert.Equal(1, (int)FirstCrab.Level);
        Assert.Equal(price - 1, (BigNumber)PlayerSystem.Instance.Gold);

        // Gold paid by a kill whose coins are still on their way is not shown yet, so not spent.
        PlayerSystem.Instance.AddGold(BigNumber.ONE);
        FrameLoop.RunFrame();
        ClickUpgrade();
        Assert.Equal(1, (int)FirstCrab.Level);
        Assert.False(AllCrabsRow.upgradeButton.IsEnabled);
    }

    [Fact]
    public void AQuickButtonBuysManyLevelsForTheirSumAndTheMaxButtonWhatTheGoldAllows()
    {
        StartGame();
        GiveGold(CostOfLevels(60) + 1);
        AllPlayerCreatureUpgradeListItem row = AllCrabsRow;

        // A long press on the upgrade button opens the quick buttons instead of upgrading.
        Assert.True(row.upgradeButton.uiItem.SimulateDown());
        FrameLoop.RunFrames(40);
        row.upgradeButton.uiItem.SimulateUp();
        Assert.Equal(1, (int)FirstCrab.Level);
        Assert.True(row.extraUpgradeButtonsContainer.activeSelf);
        Assert.Equal(new[] { 10, 60 }, ShownQuickLevels(row));

        BigNumber tenLevels = CostOfLevels(10);
        BigNumber gold = PlayerSystem.Instance.Gold;
        row.extraUpgradeButtons[0].uiItem.SimulateClick();
        FrameLoop.RunFrame();
        Assert.Equal(11, (int)FirstCrab.Level);
        Assert.Equal(gold - tenLevels, (BigNumber)PlayerSystem.Instance.Gold);

        // The max button now offers the fifty levels the gold left pays for.
        Assert.Equal(new[] { 10, 50 }, ShownQuickLevels(row));
        row.extraUpgradeButtons[1].uiItem.SimulateClick();
        Assert.Equal(61, (int)FirstCrab.Level);
        Assert.Equal(BigNumber.ONE, (BigNumber)PlayerSystem.Instance.Gold);
    }

    static int[] ShownQuickLevels(AllPlayerCreatureUpgradeListItem row)
    {
        return row.extraUpgradeButtons.Where(b => b.gameObject.activeSelf).Select(b => b.upgradeLevels).ToArray();
    }
}
