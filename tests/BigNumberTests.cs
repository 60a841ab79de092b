using System;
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
}
