using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Big number made of a float significand and a power of ten exponent, both kept in obscured storage.
/// </summary>
[Serializable]
public struct ObscuredBigNumber
{
	#region definitions
	/// <summary>
	/// Represents the number of digits used in the construction of the big number.
	/// </summary>
	public const int SIGNIFICANT_DIGITS = 8;
	/// <summary>
	/// Default number of decimals to format in ToString method.
	/// </summary>
	private const int DEFAULT_TOSTRING_DECIMALS = 6;
	/// <summary>
	/// Represents the number to be used to displayed scientific notation exponent.
	/// </summary>
	private const int TEN_INTEGER = 10;
	/// <summary>
	/// Represents + prefox to positive exponents used in ToString method.
	/// </summary>
	private const string POSITIVE_EXPONENT_PREFIX = "E+";
	/// <summary>
	/// Represents - prefix to negative exponents used in ToString method.
	/// </summary>
	private const string NEGATIVE_EXPONENT_PREFIX = "E";

	private ObscuredFloat obscuredSignificand;
	private ObscuredInt obscuredExponent;

	static float[] allPositiveFloatExponents = new float[] { 1.0f,1e1f,1e2f,1e3f,1e4f,1e5f, 1e6f, 1e7f, 1e8f, 1e9f, 1e10f, 1e11f, 1e12f, 1e13f, 1e14f, 1e15f, 1e16f, 1e17f, 1e18f, 1e19f, 1e20f,
	1e21f,1e22f,1e23f,1e24f,1e25f,1e26f,1e27f,1e28f,1e29f,1e30f,1e31f,1e32f,1e33f,1e34f,1e35f,1e36f,1e37f,1e38f};

	static float[] allNegativeFloatExponents = new float[] { 1.0f,1e-1f,1e-2f,1e-3f,1e-4f,1e-5f, 1e-6f, 1e-7f, 1e-8f, 1e-9f, 1e-10f, 1e-11f, 1e-12f, 1e-13f, 1e-14f, 1e-15f, 1e-16f, 1e-17f, 1e-18f, 1e-19f, 1e-20f,
	1e-21f,1e-22f,1e-23f,1e-24f,1e-25f,1e-26f,1e-27f,1e-28f,1e-29f,1e-30f,1e-31f,1e-32f,1e-33f,1e-34f,1e-35f,1e-36f,1e-37f,1e-38f};

	static long[] allPositiveLongExponents = new long[] {1L,10L,100L,1000L,10000L,100000L,1000000L,10000000L,100000000L,1000000000L,10000000000L,100000000000L,1000000000000L,10000000000000L,100000000000000L,1000000000000000L,10000000000000000L,100000000000000000L,1000000000000000000L };

	static int[] allPositiveIntExponents = new int[] { 1,10,100,1000,10000,100000,1000000,10000000,100000000,1000000000};
	
	/// <summary>
	/// Represents zero big number.
	/// </summary>
	public static ObscuredBigNumber ZERO = new ObscuredBigNumber(0f, 0);
	/// <summary>
	/// Represents one big number.
	/// </summary>
	public static ObscuredBigNumber ONE = new ObscuredBigNumber(1f, 0);
	/// <summary>
	/// Represents a maximum possible big number.
	/// </summary>
	public static ObscuredBigNumber DOUBLEMAX = new ObscuredBigNumber(double.MaxValue);
	/// <summary>
	/// Represents a minimum possible big number.
	/// </summary>
	public static ObscuredBigNumber DOUBLEMIN = new ObscuredBigNumber(double.MinValue);
	/// <summary>
	/// Represents a maximum possible float value.
	/// </summary>
	public static ObscuredBigNumber FLOATMAX = new ObscuredBigNumber(float.MaxValue);
	/// <summary>
	/// Represents a minimum possible value.
	/// </summary>
	public static ObscuredBigNumber FLOATMIN = new ObscuredBigNumber(float.MinValue);
	/// <summary>
	/// Represents a maximum possible value in intege range.
	/// </summary>
	public static ObscuredBigNumber INTMAX = new ObscuredBigNumber(System.Int32.MaxValue);
	/// <summary>
	/// Represents a minimum possible value in intege range.
	/// </summary>
	public static ObscuredBigNumber INTMIN = new ObscuredBigNumber(System.Int32.MinValue);
	#endregion

	#region constructors
	/// <summary>
	/// Constructs a big number from a float number
	/// </summary>
	public ObscuredBigNumber(float significand, int exponent)
	{
		// A struct constructor must assign every field before it can call an instance method such
		// as InitBigNumber, so both fields are zeroed first.
		obscuredSignificand = 0f;
		obscuredExponent = 0;

		if (float.IsNaN(significand))
		{
			Debug.LogWarning("significand is NaN");

			// NaN has no meaningful magnitude, so it becomes zero instead of being normalized.
			this.InitBigNumber(0f, 0);
			return;
		}
		if (float.IsPositiveInfinity(significand))
		{
			Debug.LogWarning("significand is PositiveInfinity");

			// Infinity is clamped to the largest finite float so CheckSignificand and the exponent
			// lookup get a finite value.
			significand = float.MaxValue;
		}
		else if (float.IsNegativeInfinity(significand))
		{
			Debug.LogWarning("significand is NegativeInfinity");

			significand = float.MinValue;
		}

		// Brings the significand into [1, 10) and moves the difference into the exponent. For
		// example, (250, 2) becomes (2.5, 4).
		CheckSignificand(ref significand, ref exponent);
		InitBigNumber(significand, exponent);
	}
	/// <summary>
	/// Constructs a big number from a double number.
	/// </summary>
	public ObscuredBigNumber(double number)
	{
		// Every field must be assigned before an instance method is called on this struct.
		obscuredSignificand = 0f;
		obscuredExponent = 0;

		if (double.IsNaN(number))
		{
			Debug.LogWarning("number is NaN");

			this.InitBigNumber(0L, 0);
			return;
		}
		if (double.IsPositiveInfinity(number))
		{
			Debug.LogWarning("number is PositiveInfinity");

			number = double.MaxValue;
		}
		else if (double.IsNegativeInfinity(number))
		{
			Debug.LogWarning("number is NegativeInfinity");

			number = double.MinValue;
		}

		// A double can reach about 1e308, well past the 1e38 float table, so this uses Log10 and
		// Math.Pow instead of the lookup tables.
		int exponent = ExponentLookup(number);
		// The division leaves a significand in [1, 10). For example, 12345.0 gives exponent 4 and
		// significand 1.2345.
		float significand = System.Convert.ToSingle(number / System.Math.Pow(10, exponent));
		InitBigNumber(significand, exponent);
	}
	public ObscuredBigNumber(float number)
	{
		obscuredSignificand = 0f;
		obscuredExponent = 0;

		if (float.IsNaN(number))
		{
			Debug.LogWarning("number is NaN");

			this.InitBigNumber(0L, 0);
			return;
		}
		if (float.IsPositiveInfinity(number))
		{
			Debug.LogWarning("number is PositiveInfinity");

			number = float.MaxValue;
		}
		else if (float.IsNegativeInfinity(number))
		{
			Debug.LogWarning("number is NegativeInfinity");

			number = float.MinValue;
		}

		// The float overload keeps the magnitude within the 1e-38..1e38 tables.
		int exponent = ExponentLookup(number);
		float significand = number / Mathf.Pow(10, exponent);
		InitBigNumber(significand, exponent);
	}
	public ObscuredBigNumber(long number)
	{
		obscuredSignificand = 0f;
		obscuredExponent = 0;

		// The long table reaches 1e18, which covers every positive long, so 5,000,000,000 gives
		// exponent 9 and significand 5.
		int exponent = ExponentLookup(number);
		float significand = number / Mathf.Pow(10, exponent);
		InitBigNumber(significand, exponent);
	}
	public ObscuredBigNumber(int number)
	{
		obscuredSignificand = 0f;
		obscuredExponent = 0;

		// For example, -4200 gives exponent 3 and significand -4.2. The sign stays on the
		// significand.
		int exponent = ExponentLookup(number);
		float significand = number / Mathf.Pow(10, exponent);
		InitBigNumber(significand, exponent);
	}
	public ObscuredBigNumber(ObscuredBigNumber number)
	{
		obscuredSignificand = 0f;
		obscuredExponent = 0;

		// Copies the decoded values, so this instance gets its own obscured storage.
		this.CopyValueFrom(number);
	}
	public ObscuredBigNumber(BigNumber number)
	{
		obscuredSignificand = 0f;
		obscuredExponent = 0;

		this.InitBigNumber(number.Significand, number.Exponent);
	}

	private void InitBigNumber(float significand, int exponent)
	{
		this.SetValue(significand, exponent);
	}
	#endregion

	#region utils methods
	/// <summary>
	/// Efficiently computes a power of 10 exponent for a given value.
	/// </summary>
	/// <param name="value">Value to be evaluated.</param>
	static int ExponentLookup(double value)
	{
		// Log10 of 0 is negative infinity, so zero is mapped to exponent 0 before the logarithm.
		if (value == 0) return 0;

		return (int)System.Math.Floor(System.Math.Log10(System.Math.Abs(value)));
	}
	/// <summary>
	/// Efficiently computes a power of 10 exponent for a given value.
	/// </summary>
	/// <param name="value">Value to be evaluated.</param>
	static int ExponentLookup(float value)
	{
		if (value == 0) return 0;

		// Only the magnitude matters, and the sign stays with the significand.
		value = Mathf.Abs(value);
		if (value >= 1f)
		{
			// Scanning from the largest power down returns floor(log10). For example, 250 stops at
			// 1e2 and returns 2.
			for (int i = allPositiveFloatExponents.Length - 1; i >= 0; --i)
			{
				if (value >= allPositiveFloatExponents[i])
					return i;
			}
		}
		else
		{
			// This returns -(i + 1) for the largest i with value < 10^-i. For example, 0.05 stops
			// at i = 1 and returns -2, and 0.5 stops at i = 0 and returns -1.
			for (int i = allNegativeFloatExponents.Length - 1; i >= 0; --i)
			{
				if (value < allNegativeFloatExponents[i])
					return -i - 1;
			}
		}
		return 0;
	}
	/// <summary>
	/// Efficiently computes a power of 10 exponent for a given value.
	/// </summary>
	/// <param name="value">Value to be evaluated.</param>
	static int ExponentLookup(long value)
	{
		if (value == 0) return 0;

		value = System.Math.Abs(value);
		if (value >= 1f)
		{
			for (int i = allPositiveLongExponents.Length - 1; i >= 0; --i)
			{
				if (value >= allPositiveLongExponents[i])
					return i;
			}
		}
		else
		{
			return -1;
		}
		return 0;
	}
	/// <summary>
	/// Efficiently computes a power of 10 exponent for a given value.
	/// </summary>
	/// <param name="value">Value to be evaluated.</param>
	static int ExponentLookup(int value)
	{
		if (value == 0) return 0;

		// Abs of int.MinValue overflows. int.MaxValue has the same power of ten (9), so it stands
		// in.
		if (value == int.MinValue)
			value = int.MaxValue;
		else
			value = Mathf.Abs(value);

		if (value >= 1f)
		{
			for (int i = allPositiveIntExponents.Length - 1; i >= 0; --i)
			{
				if (value >= allPositiveIntExponents[i])
					return i;
			}
		}
		else
		{
			return -1;
		}
		return 0;
	}
	#endregion

	#region public properties
	/// <summary>
	/// A normalized significand carries the whole sign, and the exponent never does.
	/// </summary>
	public bool IsNegative { get { return Significand < 0; } }
	public int Exponent
	{
		get { return this.obscuredExponent; }
		private set { this.obscuredExponent = value; }
	}

	public float Significand
	{
		get { return this.obscuredSignificand; }
		private set { this.obscuredSignificand = value; }
	}
	#endregion

	#region overrides
	public static implicit operator ObscuredBigNumber(BigNumber value)
	{
		return new ObscuredBigNumber(value.Significand, value.Exponent);
	}

	public static implicit operator BigNumber(ObscuredBigNumber value)
	{
		return new BigNumber(value.Significand, value.Exponent);
	}

	/// <summary>
	/// Determines whether the specified System.Object is equal to the current BigNumber.
	/// </summary>
	public override bool Equals(object obj)
	{
		// Comparing, hashing and formatting go through BigNumber, so an obscured value and a plain
		// value with the same parts behave alike.
		var bigNumber = new BigNumber(Significand, Exponent);
		return bigNumber.Equals(obj);
	}

	/// <summary>
	/// Converts the numeric value to its equivalent string representation, using this.DEFAULT_TOSTRING_DECIMALS as they are decimals.
	/// </summary>
	public override string ToString()
	{
		var bigNumber = new BigNumber(Significand, Exponent);
		return bigNumber.ToString(DEFAULT_TOSTRING_DECIMALS);
	}

	/// <summary>
	/// Generates a hash number from the current instance.
	/// </summary>
	public override int GetHashCode()
	{
		var bigNumber = new BigNumber(Significand, Exponent);
		return bigNumber.GetHashCode();
	}
	#endregion

	#region public methods
	/// <summary>
	/// Converts the numeric value to its equivalent string representation.
	/// </summary>
	public string ToString(int decimals)
	{
		var bigNumber = new BigNumber(Significand, Exponent);
		return bigNumber.ToString(decimals);
	}
	/// <summary>
	/// Converts the number of a big number to a double representation.
	/// </summary>
	public double ToDouble()
	{
		var bigNumber = new BigNumber(Significand, Exponent);
		return bigNumber.ToDouble();
	}

	/// <summary>
	/// Converts the number of a big number to a float representation.
	/// </summary>
	public float ToFloat()
	{
		var bigNumber = new BigNumber(Significand, Exponent);
		return bigNumber.ToFloat();
	}

	/// <summary>
	/// Converts the number of a big number to an int32 representation.
	/// </summary>
	public int ToInt32()
	{
		var bigNumber = new BigNumber(Significand, Exponent);
		return bigNumber.ToInt32();
	}

	/// <summary>
	/// Converts a numeric value to BigNumber representation.
	/// </summary>
	public BigNumber ToBigNumber()
	{
		return new BigNumber(Significand, Exponent);
	}
	#endregion

	#region private methods
	private void SetValue(float significand, int exponent)
	{
		// Assigning through the properties writes into obscured storage, so the plain values never
		// sit in the fields.
		this.Significand = significand;
		this.Exponent = exponent;
	}

	private void CopyValueFrom(ObscuredBigNumber anotherNumber)
	{
		this.SetValue(anotherNumber.Significand, anotherNumber.Exponent);
	}

	/// <summary>
	/// The exponent must lie in -38..38, the bounds of the two float tables. Anything outside
	/// throws IndexOutOfRangeException.
	/// </summary>
	private static float FastExponent(int exponent)
	{
		if(exponent == 0)
		{
			return 1f;
		}
		else if(exponent > 0)
		{
			return allPositiveFloatExponents[exponent];
		}
		else
		{
			return allNegativeFloatExponents[-exponent];
		}
	}

	private static void CheckSignificand(ref float significand, ref int exponent)
	{
		// Zero always uses exponent 0, so every zero has one representation.
		if(significand == 0)
		{
			exponent = 0;
		}
		else if(significand >= 10 || significand < 1)
		{
			// The value is scaled by its own power of ten. For example, 0.05 with exponent 3 gives
			// -2, which yields 5 with exponent 1.
			int oneMoreExponent = ExponentLookup(significand);
			exponent = exponent + oneMoreExponent;
			significand = significand / FastExponent(oneMoreExponent);
		}
	}
	#endregion
}
