/*
 * Checks BigNumber end to end. Gold values are set and their text on the gold label is read. An
 * upgrade is bought with a huge balance. The raw bytes of the obscured gold are shown not to hold
 * its plain significand or exponent. A second test runs plain comparison and arithmetic with no
 * game started.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

/// <summary>Huge amounts are kept, compared, spent and shown, and stay obscured in memory.</summary>
public class BigNumberTests : CombatTest
{
    static string GoldShown => UIManager.Instance.playerGoldText.text.text;

    /// <summary>Gold the player has and sees, as a reward pays it.</summary>
    static void GiveGold(BigNumber gold)
    {
        PlayerSystem.Instance.AddGold(gold);
        PlayerSystem.Instance.SyncDisplayedGold();
        FrameLoop.RunFrame();
    }

    [Fact]
    public void BigNumbers_GoldIsShownWithOneSuffixPerThousandPaysForUpgradesAndStaysObscured()
    {
        StartGame();
        // Plain below a thousand, then floored with a suffix per thousand (K to T, aa to zz), past zz an exponent.
        (BigNumber gold, string text)[] cases =
        {
            (new BigNumber(999), "999"), (new BigNumber(1239), "1.23K"), (new BigNumber(1f, 16), "10aa"),
            (new BigNumber(6.9684f, 27), "6.96ae"), (new BigNumber(1f, 2042), "100zz"), (new BigNumber(1f, 2043), "1E+2043"),
        };
        foreach ((BigNumber gold, string text) in cases)
        {
            // Adding the difference makes the gold equal the case's value.
            GiveGold(gold - (BigNumber)PlayerSystem.Instance.Gold);
            Assert.Equal(text, GoldShown);
        }

        OpenMenuTab(0);
        AllPlayerCreatureUpgradeListItem row = UIManager.Instance.uiPlayerCreatureList.GetComponentInChildren<AllPlayerCreatureUpgradeListItem>();
        Assert.True(row.upgradeButton.uiItem.SimulateClick());
        FrameLoop.RunFrame();
        Assert.Equal(2, (int)PlayerCreatureSystem.Instance.CreatureSlots[0].Level);
        // The level's price is negligible beside 1e2043, so the text does not change.
        Assert.Equal("1E+2043", GoldShown);

        ObscuredBigNumber kept = PlayerSystem.Instance.Gold;
        BigNumber plain = kept;
        // The span views the local copy's raw bytes as hex. Neither plain field's byte pattern may
        // appear in it.
        string memory = Convert.ToHexString(MemoryMarshal.AsBytes(MemoryMarshal.CreateSpan(ref kept, 1)));
        Assert.DoesNotContain(Convert.ToHexString(BitConverter.GetBytes(plain.Significand)), memory);
        Assert.DoesNotContain(Convert.ToHexString(BitConverter.GetBytes(plain.Exponent)), memory);
    }

    [Fact]
    public void Arithmetic_NegativesAndZeroCompareInOrderAndSmallValuesSurviveSumsStepsAndPowers()
    {
        Assert.True(new BigNumber(-2) > new BigNumber(-3));
        Assert.False(new BigNumber(-2) < new BigNumber(-2));
        Assert.Equal(1, BigNumber.Compare(new BigNumber(-2), new BigNumber(-3)));
        Assert.True(BigNumber.ZERO < new BigNumber(0.5f));
        Assert.Equal(-1, BigNumber.Compare(BigNumber.ZERO, new BigNumber(0.5f)));
        Assert.Equal(new BigNumber(1f, -9), BigNumber.ZERO + new BigNumber(1f, -9));
        Assert.Equal(new BigNumber(1f, -9), new BigNumber(1f, -9) - BigNumber.ZERO);
        // Ceil of 1e-9 gives 1, so tiny positive amounts round up to a whole unit.
        Assert.Equal(BigNumber.ONE, BigNumber.Ceil(new BigNumber(1f, -9)));
        Assert.Equal(new BigNumber(2), BigNumber.Increment(BigNumber.ONE));
        Assert.Equal(400, BigNumber.Pow(10, 400).Exponent);
    }
}
