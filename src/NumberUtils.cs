using System;
using System.Globalization;

/// <summary>
/// The game's number display: below 1000 the plain value, from 1000 on a value of 1 to 999.99
/// with a suffix for each power of a thousand (K, M, B, T, then aa, ab ... zz).
/// </summary>
public static class NumberUtils
{
    private static readonly string[] NAMED_SUFFIXES = { "", "K", "M", "B", "T" };
    private const int LETTERS = 26;

    /// <summary>
    /// With truncate the value is cut, never rounded up, and shows no decimals below 1000:
    /// 999.9 reads "999" and 1,239 reads "1.23K". Without it the value is rounded to two
    /// decimals: 12.5 reads "12.5" and 1,239 reads "1.24K".
    /// </summary>
    public static string ToGameDisplayString(this BigNumber number, bool truncate = false)
    {
        if (number.IsNegative)
        {
            return "-" + ToGameDisplayString(BigNumber.Abs(number), truncate);
        }

        int exponent = number.Exponent;
        if (exponent < 3)
        {
            // Going through decimal keeps the float significand's own digits, so 2.3 stays 2.3
            // instead of 2.2999999.
            decimal value = exponent < -20 ? 0m : (decimal)number.Significand * Pow10(exponent);
            if (truncate)
            {
                return Math.Floor(value).ToString("0", CultureInfo.InvariantCulture);
            }
            value = Math.Round(value, 2, MidpointRounding.AwayFromZero);
            if (value >= 1000m)
            {
                return FormatGroup(value / 1000m, 1);
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        int group = exponent / 3;
        decimal scaled = (decimal)number.Significand * Pow10(exponent % 3);
        scaled = truncate ? Math.Floor(scaled * 100m) / 100m : Math.Round(scaled, 2, MidpointRounding.AwayFromZero);
        if (scaled >= 1000m)
        {
            // Rounding 999.996K up gives 1000K, which reads 1M instead.
            scaled /= 1000m;
            group++;
        }
        return FormatGroup(scaled, group);
    }

    private static decimal Pow10(int exponent)
    {
        decimal result = 1m;
        for (int i = 0; i < exponent; i++)
        {
            result *= 10m;
        }
        for (int i = 0; i > exponent; i--)
        {
            result /= 10m;
        }
        return result;
    }

    private static string FormatGroup(decimal scaled, int group)
    {
        string suffix = GetSuffix(group);
        if (suffix == null)
        {
            // Past "zz" the value is written in scientific form.
            return scaled.ToString("0.##", CultureInfo.InvariantCulture) + "E+" + (group * 3).ToString(CultureInfo.InvariantCulture);
        }
        return scaled.ToString("0.##", CultureInfo.InvariantCulture) + suffix;
    }

    private static string GetSuffix(int group)
    {
        if (group < NAMED_SUFFIXES.Length)
        {
            return NAMED_SUFFIXES[group];
        }
        int index = group - NAMED_SUFFIXES.Length;
        if (index >= LETTERS * LETTERS)
        {
            return null;
        }
        return new string(new[] { (char)('a' + index / LETTERS), (char)('a' + index % LETTERS) });
    }
}
