using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Xunit;

public class BigNumberTests
{
    [Fact]
    public void BigNumbers_DoArithmeticComparisonAndDisplayOfHugeValues()
    {
        BigNumber gold = new BigNumber(2.5f, 3) + 40;
        Assert.Equal(2540, gold.ToInt32());

        BigNumber huge = BigNumber.Pow(10, 100) * 3;
        Assert.True(huge > gold);
        Assert.True(gold < huge);
        Assert.Equal("3.000000E+100", huge.ToString());
        Assert.Equal("2.500000E-3", new BigNumber(0.0025).ToString());
        Assert.Equal(new BigNumber(3f, 98), huge / 100);
        Assert.Equal(huge, huge + gold);
    }

    [Fact]
    public void Remainder_DivisionByZeroAndJsonRoundTrip()
    {
        Assert.Equal(new BigNumber(2), new BigNumber(1234) % 7);
        Assert.Throws<DivideByZeroException>(() => new BigNumber(5) / BigNumber.ZERO);

        BigNumber value = new BigNumber(6.9684f, 27);
        string json = JsonConvert.SerializeObject(value);
        Assert.Equal(value, JsonConvert.DeserializeObject<BigNumber>(json));
        Assert.Contains("\"e\":27", json);
    }

    [Fact]
    public void Obscured_KeepsTheValueButNotItsPlainPartsInMemory()
    {
        BigNumber value = new BigNumber(6.9684f, 27);
        ObscuredBigNumber obscured = value;
        Assert.Equal(value, (BigNumber)obscured);
        Assert.Equal(value, JsonConvert.DeserializeObject<BigNumber>(JsonConvert.SerializeObject((BigNumber)obscured)));

        string memory = Convert.ToHexString(MemoryMarshal.AsBytes(MemoryMarshal.CreateSpan(ref obscured, 1)));
        Assert.DoesNotContain(Convert.ToHexString(BitConverter.GetBytes(6.9684f)), memory);
        Assert.DoesNotContain(Convert.ToHexString(BitConverter.GetBytes(27)), memory);

        // Ints, longs and doubles past the float range come in with their sign and size.
        Assert.Equal(new BigNumber(-4.2f, 3), (BigNumber)new ObscuredBigNumber(-4200));
        Assert.Equal(new BigNumber(5f, 9), (BigNumber)new ObscuredBigNumber(5000000000L));
        Assert.Equal(new BigNumber(1.5f, 300), (BigNumber)new ObscuredBigNumber(1.5e300));
    }

    [Fact]
    public void Display_PlainBelowAThousandThenOneSuffixPerThousand()
    {
        Assert.Equal("999.9", new BigNumber(999.9).ToGameDisplayString());
        Assert.Equal("999", new BigNumber(999.9).ToGameDisplayString(true));
        Assert.Equal("1.24K", new BigNumber(1239).ToGameDisplayString());
        Assert.Equal("1.23K", new BigNumber(1239).ToGameDisplayString(true));
        Assert.Equal("1M", new BigNumber(999999).ToGameDisplayString());
        Assert.Equal("-2.5T", new BigNumber(-2.5f, 12).ToGameDisplayString());
        Assert.Equal("10aa", new BigNumber(1f, 16).ToGameDisplayString());
        Assert.Equal("100zz", new BigNumber(1f, 2042).ToGameDisplayString());
        Assert.Equal("1E+2043", new BigNumber(1f, 2043).ToGameDisplayString());
    }
}
