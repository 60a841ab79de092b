using System;
using UnityEngine;
using Newtonsoft.Json;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;

[System.Serializable, JsonConverter(typeof(BigNumberJsonSerializer))]
public struct BigNumber {
	public class BigNumberJsonSerializer : JsonConverter {
		public BigNumberJsonSerializer() : base() {

		}

		public override bool CanConvert(Type objectType) {
			return typeof(BigNumber).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			var serialized = serializer.Deserialize<BigNumberSerialized>(reader);
			// The stored pair goes back through the checking constructor, so a saved NaN or
			// unnormalized significand is repaired on load.
			return new BigNumber(serialized.s, serialized.e);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			// Values that are not BigNumber write nothing at all.
			if(value is BigNumber) {
				var casted = (BigNumber)value;
				var serialized = new BigNumberSerialized();
				serialized.s = casted.significand;
				serialized.e = casted.exponent;
				serializer.Serialize(writer, serialized);
			}
		}

		[Serializable]
		struct BigNumberSerialized {
			/// <summary>
			/// The short names s and e are the JSON keys; renaming them breaks saved data.
			/// </summary>
			public float s;
			public int e;
		}
	}
    /// <summary>
    /// Number of significant digits that are kept. Important when multiplying or dividing.
    /// </summary>
    public const int SIGNIFICANT_DIGITS = 8;
    private const int DEFAULT_TOSTRING_DECIMALS = 6;
    private const int TEN_INTEGER = 10;
    private const string POSITIVE_EXPONENT_PREFIX = "E+";
    private const string NEGATIVE_EXPONENT_PREFIX = "E";



    [SerializeField]
    private float significand;
	[SerializeField]
	private int exponent;

    /// <summary>
    /// Creates a BigNumber from significand and base 10 exponent.
    /// 
    /// For example: 
    /// 
    /// BigNumber(2.5f, 3) => 2.5f * 10^3 = 2.5 * 1000 = 2500.
    /// BigNumber(6.9684f, 27) => 6.9684f * 10^27
    /// 
    /// This is the reccommended way to create a BigNumber.
    /// </summary>
    /// <param name="significand">Significand.</param>
    /// <param name="exponent">Exponent.</param>
    public BigNumber(float significand, int exponent) {
        // A struct constructor must assign every field before calling an instance method such as
        // InitBigNumber.
        this.significand = 0f;
        this.exponent = 0;

        if (float.IsNaN(significand)) {
            Debug.LogWarning("significand is NaN");
            InitBigNumber(0f, 0);
            return;
        } else {
            if (float.IsPositiveInfinity(significand)) {
                Debug.LogWarning("significand is PositiveInfinity");
                significand = float.MaxValue;
            } else if (float.IsNegativeInfinity(significand)) {
                Debug.LogWarning("significand is NegativeInfinity");
                significand = float.MinValue;
            }
        }

        // The caller's significand may be outside 1 to 10, so it is normalized here and the
        // exponent shifted to match.
        CheckSignificand(ref significand, ref exponent);
        InitBigNumber(significand, exponent);
	}

    /// <summary>
    /// Creates a BigNumber from a double. This is a conversion from
    /// base 2 to base 10.
    /// </summary>
    /// <param name="number">Number.</param>
    public BigNumber(double number) {
        significand = 0f;
        exponent = 0;

        if (double.IsNaN(number)) {
            Debug.LogWarning("number is NaN");
            InitBigNumber(0f, 0);
            return;
        } else {
            if (double.IsPositiveInfinity(number)) {
                Debug.LogWarning("number is PositiveInfinity");
                number = double.MaxValue;
            } else if (double.IsNegativeInfinity(number)) {
                Debug.LogWarning("number is NegativeInfinity");
                number = double.MinValue;
            }
        }

        int expo = ExponentLookup(number);
        // Dividing in double before narrowing keeps the significand within float range even when
        // the number itself is beyond float range; only the significand loses precision.
        float sig = Convert.ToSingle(number / Math.Pow(10, expo));

        InitBigNumber(sig, expo);
    }

    /// <summary>
    /// Alternative method for creating floats. This is a conversion from
    /// base 2 to base 10.
    /// </summary>
    /// <param name="number">Number.</param>
    public BigNumber(float number) {
        significand = 0f;
        exponent = 0;

        if (float.IsNaN(number)) {
            Debug.LogWarning("number is NaN");
            InitBigNumber(0f, 0);
            return;
        } else {
            if (float.IsPositiveInfinity(number)) {
                Debug.LogWarning("number is PositiveInfinity");
                number = float.MaxValue;
            } else if (float.IsNegativeInfinity(number)) {
                Debug.LogWarning("number is NegativeInfinity");
                number = float.MinValue;
            }
        }

        int expo = ExponentLookup(number);
        float sig = number / Mathf.Pow(10, expo);

        InitBigNumber(sig, expo);
    }
	
	/// <summary>
	/// Constructor from other native value types.
	/// </summary>
	/// <param name="number">Number.</param>
	public BigNumber(long number) {
		significand = 0f;
		exponent = 0;

		int expo = ExponentLookup(number);
		// The division runs in float, so longs beyond about seven digits lose their low digits in
		// the significand.
		float sig = number / Mathf.Pow(10, expo);

		InitBigNumber(sig, expo);
	}
	
	/// <summary>
	/// Constructor from other native value types.
	/// </summary>
	/// <param name="number">Number.</param>
	public BigNumber(int number) {
		significand = 0f;
		exponent = 0;

		int expo = ExponentLookup(number);
		float sig = number / Mathf.Pow(10, expo);

		InitBigNumber(sig, expo);
	}

    /// <summary>
    /// Copy constructor for BigNumber.
    /// </summary>
    /// <param name="number">Number.</param>
    public BigNumber(BigNumber number) {
        significand = number.significand;
        exponent = number.exponent;
    }

    void InitBigNumber(float significand, int exponent) {
        this.significand = significand;
        this.exponent = exponent;
    }

    #region exponent lookups

    /// <summary>
    /// Finds the exponent in a real number.
    /// </summary>
    /// <returns>The lookup.</returns>
    /// <param name="significand">Significand.</param>
    static int ExponentLookup(double value) {
        if (value == 0d) {
            return 0;
        } else {
            // Floor rather than truncation keeps values below 1 right; log10 of 0.05 is about -1.3
            // and floors to -2.
            return (int)Math.Floor(Math.Log10(Math.Abs(value)));
        }
    }

    /// <summary>
    /// Finds the base 10 exponent in a floating point number using the cached powers of ten.
    /// </summary>
    /// <returns>The lookup.</returns>
    /// <param name="number">Number.</param>
    static int ExponentLookup(float value) {
        if (value == 0f) {
            return 0;
        }

        value = Mathf.Abs(value);

        if (value >= 1f) {//positive exponent
            // Scanning from the largest power down returns the first power not above the value, so
            // 2500f stops at 1000f and gives 3.
            for (int i = allPositiveFloatExponents.Length - 1; i >= 0; i--) {
                if (value >= allPositiveFloatExponents[i]) {
                    return i;
                }
            }
        } else {//value is <1
            // Scanning from the smallest power down finds the first power still larger than the
            // value; 0.05f is below 0.1f but not below 0.01f, giving -2.
            for (int i = allNegativeFloatExponents.Length - 1; i >= 0; i--) {
                if (value < allNegativeFloatExponents[i]) {
                    return -i - 1;
                }
            }
        }

        return 0;//0 case theoretically unreachable.
    }

	/// <summary>
	/// Finds the base 10 exponent in a long number using the cached powers of ten.
	/// </summary>
	/// <returns>The lookup.</returns>
	/// <param name="number">Number.</param>
	static int ExponentLookup(long value) {
		if (value == 0) {
			return 0;
		}

		value = (long)Math.Abs(value);

		if (value >= 1) {//positive exponent
			for (int i = allPositiveLongExponents.Length - 1; i >= 0; i--) {
				if (value >= allPositiveLongExponents[i]) {
					return i;
				}
			}
		} else {//value is <1
            //Is never < 1
			return -1;
		}

		return 0;//0 case theoretically unreachable.
	}

	/// <summary>
	/// Finds the base 10 exponent in an integer using the cached powers of ten.
	/// </summary>
	/// <returns>The lookup.</returns>
	/// <param name="number">Number.</param>
	static int ExponentLookup(int value) {
		if (value == 0) {
			return 0;
		}

		// Negating int.MinValue overflows, so the largest int stands in for it; both have exponent
		// 9.
		if (value == int.MinValue) {
			value = int.MaxValue;
		} else {
			value = (int)Mathf.Abs(value);
		}

		if (value >= 1) {//positive exponent
			for (int i = allPositiveIntExponents.Length - 1; i >= 0; i--) {
				if (value >= allPositiveIntExponents[i]) {
					return i;
				}
			}
		} else {//value is <1
			 //Is never < 1
			return -1;
		}

		return 0;//0 case theoretically unreachable.
	}
    #endregion

    /// <summary>
    /// Is true, if the number is negative.
    /// </summary>
    /// <value><c>true</c> if this instance is negative; otherwise, <c>false</c>.</value>
    public bool IsNegative {//Unity has no property serialization - it simply outputs a public field. however, this is a struct, so there should never be any funny business.
        get {
            return significand < 0;
        }
    }

    public int Exponent {
        get {
            return exponent;
        }
    }

    public float Significand {
        get {
            return significand;
        }
    }

    #region Implicit Operators to create BigNumbers.
    public static implicit operator BigNumber(double value) {
        return new BigNumber(value);
    }
    public static implicit operator BigNumber(float value) {
        return new BigNumber(value);
    }
    public static implicit operator BigNumber(long value) {
        return new BigNumber(value);
    }
    public static implicit operator BigNumber(int value) {
        return new BigNumber(value);
    }
    #endregion

    public int CompareTo(BigNumber anotherNumber) {
        return Compare(this, anotherNumber);
    }

	public static int Compare(BigNumber leftSide, BigNumber rightSide) {
		// Sign is decided first because a larger exponent means a smaller value when both numbers
		// are negative.
		if(leftSide.IsNegative != rightSide.IsNegative) {
			if(leftSide.IsNegative) {
				return -1;
			} else {
				return 1;
			}
		}
		if(leftSide.significand == 0f || rightSide.significand == 0f) {
			return leftSide.significand.CompareTo(rightSide.significand);
		}
		// This ordering relies on every value being normalized; an unnormalized significand would
		// make exponent comparison wrong.
		if(leftSide.exponent > rightSide.exponent) {
			if(leftSide.IsNegative) {
				return -1;
			} else {
				return 1;
			}
		}
		if(leftSide.exponent < rightSide.exponent) {
			if(leftSide.IsNegative) {
				return 1;
			} else {
				return -1;
			}
		}
		//exponents were equal if we reach here.
		if(leftSide.significand > rightSide.significand) {
			if(leftSide.IsNegative) {
				return 1;
			} else {
				return 1;
			}
		}
		if(leftSide.significand < rightSide.significand) {
			if(leftSide.IsNegative) {
				return -1;
			} else {
				return -1;
			}
		}
		return 0;
	}

	public static BigNumber Round(BigNumber leftSide) {
		// At an exponent of 8 or more there are no fractional digits left to round, and at -8 or
		// less the value is scaled as if its exponent were -8, which keeps its sign for rounding.
		if(leftSide.exponent >= SIGNIFICANT_DIGITS) {//Rounding nullified by precision.
			return new BigNumber(leftSide);
		} else {//Changing exponent by SIGNIFICANT_DIGITS would mean that significand was lost completely.
			float significand;
			int exponent = 0;
			// The value is expanded to a plain float with exponent 0 so Mathf can round it, then
			// normalized again.
			significand = leftSide.significand * FastExponent(Math.Max(leftSide.exponent, -SIGNIFICANT_DIGITS));
			significand = Mathf.Round(significand);
			CheckSignificand(ref significand, ref exponent);
			return new BigNumber(significand, exponent);
		}
	}

	public static BigNumber Floor(BigNumber leftSide) {
		if(leftSide.exponent >= SIGNIFICANT_DIGITS) {//Rounding nullified by precision.
			return new BigNumber(leftSide);
		} else {//Changing exponent by SIGNIFICANT_DIGITS would mean that significand was lost completely.
			float significand;
			int exponent = 0;
			significand = leftSide.significand * FastExponent(Math.Max(leftSide.exponent, -SIGNIFICANT_DIGITS));
			significand = Mathf.Floor(significand);
			CheckSignificand(ref significand, ref exponent);
			return new BigNumber(significand, exponent);
		}
	}

	public static BigNumber Ceil(BigNumber leftSide) {
		if(leftSide.exponent >= SIGNIFICANT_DIGITS) {//Rounding nullified by precision.
			return new BigNumber(leftSide);
		} else {//Changing exponent by SIGNIFICANT_DIGITS would mean that significand was lost completely.
			float significand;
			int exponent = 0;
			significand = leftSide.significand * FastExponent(Math.Max(leftSide.exponent, -SIGNIFICANT_DIGITS));
			significand = Mathf.Ceil(significand);
			CheckSignificand(ref significand, ref exponent);
			return new BigNumber(significand, exponent);
		}
	}

	public static BigNumber Max(BigNumber leftSide, BigNumber rightSide) {
		if(leftSide > rightSide) {
			return new BigNumber(leftSide);
		} else {
			return new BigNumber(rightSide);
		}
	}

	public static BigNumber Max(params BigNumber[] values) {
		BigNumber result;
		if(values.Length > 0) {
			result = values[0];
		} else {
			// With no values the result is the default struct, which equals ZERO.
			result = new BigNumber();
		}
		for(int i = 1; i < values.Length; i++) {
			if(result < values[i]) {
				result = values[i];
			}
		}
		return new BigNumber(result);
	}

	public static BigNumber Min(BigNumber leftSide, BigNumber rightSide) {
		if(leftSide < rightSide) {
			return new BigNumber(leftSide);
		} else {
			return new BigNumber(rightSide);
		}
	}

	public static BigNumber Min(params BigNumber[] values) {
		BigNumber result;
		if(values.Length > 0) {
			result = values[0];
		} else {
			result = new BigNumber();
		}
		for(int i = 1; i < values.Length; i++) {
			if(result > values[i]) {
				result = values[i];
			}
		}
		return new BigNumber(result);
	}

    /// <summary>
    /// Performs fast exponentiation on values with an exponent.
    /// </summary>
    /// <param name="baseNumber">Base number.</param>
    /// <param name="exponentNumber">Exponent number. Arbitary size.</param>
    /// <param name="exponentLimitBreak">Exponent base limit. Internal cache cannot be negative because BigNumber basically just deflates
    /// its input into more significands if possible. E.g. the number 10 becomes 1 * 10^1. As a result, extra sections
    /// need to be added to account for negative exponents.</param>
    public static BigNumber Pow(double baseNumber, int exponentNumber, int exponentLimitBreak = 1500) {
        if (exponentNumber < 0) {
            Debug.LogWarning("BigNumber.Pow has not implemented negative exponent yet!");
            return new BigNumber();
        } else if (exponentNumber == 0) {//x^0 = 1.
            return new BigNumber(1f, 0);
        } else {
            // Powers are taken in chunks so Math.Pow never overflows double; base 10 with exponent
            // 3100 gives two chunks of 10^1500 and a remainder of 10^100.
            int limitBreaks = exponentNumber / exponentLimitBreak;
            int remainder = exponentNumber % exponentLimitBreak;

            // A chunk power beyond double range is built by repeated squaring in BigNumber
            // instead of going through double.
            BigNumber result = PowChunk(baseNumber, remainder);

            if (limitBreaks > 0) {
                var limitBreakCache = PowChunk(baseNumber, exponentLimitBreak);
                for (int i = 0; i < limitBreaks; i++) {
                    result *= limitBreakCache;
                }
            }

            return result;
        }
    }

    private static BigNumber PowChunk(double baseNumber, int exponentNumber) {
        double direct = Math.Pow(baseNumber, exponentNumber);
        if (!double.IsInfinity(direct)) {
            return new BigNumber(direct);
        }
        BigNumber result = new BigNumber(1f, 0);
        BigNumber factor = new BigNumber(baseNumber);
        while (exponentNumber > 0) {
            if ((exponentNumber & 1) == 1) {
                result *= factor;
            }
            exponentNumber >>= 1;
            if (exponentNumber > 0) {
                factor *= factor;
            }
        }
        return result;
    }

    #region arithmetic operators
    /// <summary>
    /// Overloads the + operator for BigNumber.
    /// </summary>
    /// <returns>The sum.</returns>
    /// <param name="leftSide">Left side.</param>
    /// <param name="rightSide">Right side.</param>
    public static BigNumber operator +(BigNumber leftSide, BigNumber rightSide) {
        if (leftSide.significand == 0f) {
            return new BigNumber(rightSide);
        } else if (rightSide.significand == 0f) {
            return new BigNumber(leftSide);
        }
        int deltaExponent = leftSide.exponent - rightSide.exponent;

        // An operand more than eight decimal places smaller cannot change the kept digits, so the
        // larger side is returned as is.
        if (deltaExponent > SIGNIFICANT_DIGITS) {//maximum precision reached. The additions will have no effect!
            return new BigNumber(leftSide);
        } else if (deltaExponent < -SIGNIFICANT_DIGITS) {//right side big number is too small to have precision in the result number.
            return new BigNumber(rightSide);
        } else {
            float resultSignificand;
            int resultExponent;

            if (deltaExponent >= 0) {//leftSide.exponent is larger and also the biggest number.
                // The smaller operand is scaled down to the larger exponent before adding; 2.5e3 +
                // 4e1 becomes (2.5 + 0.04) e3.
                resultSignificand = leftSide.significand + rightSide.significand * FastExponent(-deltaExponent);
                resultExponent = leftSide.exponent;
            } else {//rightSide.exponent is larger and also the biggest number.
                resultSignificand = (leftSide.significand) * FastExponent(deltaExponent) + rightSide.significand;
                resultExponent = rightSide.exponent;
            }

            // The sum can reach 10 or above, or fall below 1 when signs differ, so it is
            // normalized again.
            CheckSignificand(ref resultSignificand, ref resultExponent);//normalize the number if it is of form (number < 1) or (number >= 10)
            return new BigNumber(resultSignificand, resultExponent);
        }
    }

    public static BigNumber Add(BigNumber leftSide, BigNumber rightSide) {
        return leftSide + rightSide;
    }

    public static BigNumber operator ++(BigNumber leftSide) {
        return leftSide + ONE;
    }

    public static BigNumber Increment(BigNumber leftSide) {
        // Increment returns a new value; the argument is a copy, so the caller's variable is not
        // changed.
        return ++leftSide;
    }

    public static BigNumber operator -(BigNumber leftSide, BigNumber rightSide) {
        if (rightSide.significand == 0f) {
            return new BigNumber(leftSide);
        } else if (leftSide.significand == 0f) {
            return -rightSide;
        }
        int deltaExponent = leftSide.exponent - rightSide.exponent;

        if (deltaExponent > SIGNIFICANT_DIGITS) {//maximum precision reached. The additions will have no effect!
            return new BigNumber(leftSide);
        } else if (deltaExponent < -SIGNIFICANT_DIGITS) {//right side big number is too small to have precision in the result number.
            // Only the right side survives, so it is negated to keep the sign of the difference.
            return new BigNumber(-rightSide.significand, rightSide.exponent);
        } else {
            float resultSignificand;
            int resultExponent;

            if (deltaExponent >= 0) {//leftSide.exponent is larger and also the biggest number.
                resultSignificand = leftSide.significand - rightSide.significand * FastExponent(-deltaExponent);
                resultExponent = leftSide.exponent;
            } else {//rightSide.exponent is larger and also the biggest number.
                resultSignificand = (leftSide.significand) * FastExponent(deltaExponent) - rightSide.significand;
                resultExponent = rightSide.exponent;
            }

            CheckSignificand(ref resultSignificand, ref resultExponent);//normalize the number if it is of form (number < 1) or (number >= 10)
            return new BigNumber(resultSignificand, resultExponent);
        }
    }

    public static BigNumber Subtract(BigNumber leftSide, BigNumber rightSide) {
        return leftSide - rightSide;
    }

    public static BigNumber operator --(BigNumber leftSide) {
        return leftSide - ONE;
    }

    public static BigNumber Decrement(BigNumber leftSide) {
        return --leftSide;
    }

    /// <summary>
    /// Unary negation operator.
    /// </summary>
    /// <returns>The negated value.</returns>
    /// <param name="right">Right.</param>
    public static BigNumber operator -(BigNumber leftSide) {
        return new BigNumber(-leftSide.significand, leftSide.exponent);
    }

    /// <summary>
    /// Gives a non-static alternative for the unary negation operator.
    /// </summary>
    /// <returns>The negated result.</returns>
    /// <param name="right">Right.</param>
    public static BigNumber Negate(BigNumber leftSide) {
        return -leftSide;
    }

    /// <summary>
    /// Returns the absolute value of this BigNumber.
    /// </summary>
    /// <returns>The absolute value.</returns>
    /// <param name="leftSide">Left side.</param>
    public static BigNumber Abs(BigNumber leftSide) {
        if (leftSide.significand < 0) {
            return -leftSide;
        } else {
            return leftSide;
        }
    }

    /// <summary>
    /// Overloads the * operator for BigNumber.
    /// </summary>
    /// <returns>The product.</returns>
    /// <param name="leftSide">Left side.</param>
    /// <param name="rightSide">Right side.</param>
    public static BigNumber operator *(BigNumber leftSide, BigNumber rightSide) {
        // Two significands in 1 to 10 multiply to 1 to 100, so at most one shift of the exponent
        // follows.
        float resultSignificand = leftSide.significand * rightSide.significand;
        int resultExponent = leftSide.exponent + rightSide.exponent;
        CheckSignificand(ref resultSignificand, ref resultExponent);
        return new BigNumber(resultSignificand, resultExponent);
    }

    public static BigNumber Multiply(BigNumber leftSide, BigNumber rightSide) {
        return leftSide * rightSide;
    }

    /// <summary>
    /// Overloads the / operator for BigNumber.
    /// </summary>
    /// <returns>The quotient.</returns>
    /// <param name="leftSide">Left side.</param>
    /// <param name="rightSide">Right side.</param>
    public static BigNumber operator /(BigNumber leftSide, BigNumber rightSide) {
        // Equality against ZERO works because zero is always stored with exponent 0.
        if (rightSide == BigNumber.ZERO) {
            throw new DivideByZeroException("rightSide");
        }
        // Two significands in 1 to 10 divide to between 0.1 and 10, so normalization shifts by at
        // most one.
        float resultSignificand = leftSide.significand / rightSide.significand;
        int resultExponent = leftSide.exponent - rightSide.exponent;
        CheckSignificand(ref resultSignificand, ref resultExponent);
        return new BigNumber(resultSignificand, resultExponent);
    }

    public static BigNumber Divide(BigNumber leftSide, BigNumber rightSide) {
        return leftSide / rightSide;
    }
    
    /// <summary>
    /// Overloads the % operator for BigNumber. The operator returns the remainder of the division,
    /// in the decimal case.
    /// </summary>
    /// <returns>The remainder.</returns>
    /// <param name="leftSide">Left side.</param>
    /// <param name="rightSide">Right side.</param>
    /// <exception cref="System.DivideByZeroException"></exception>
    public static BigNumber operator %(BigNumber leftSide, int rightSide) {
        //f(x) = x % y for x is the value, y is an integer [-INF,INF] and x € [0, INF) => x is [0,INF],
        // INT32_MAX(x) = INT32_MAX(y) = INF, INT32_MIN(x) = INT32_MIN(y) = -INF.
        //This is also what this function will implement!
		var inv = Floor(leftSide / (BigNumber)rightSide);
		// Rounding removes float error left by the subtraction, so the remainder comes back as a
		// whole number when the inputs are whole.
		return Round(leftSide - inv * (BigNumber)rightSide);
    }

    public static BigNumber Mod(BigNumber leftSide, int rightSide) {
        return leftSide % rightSide;
    }
    
    public static bool operator ==(BigNumber leftSide, BigNumber rightSide) {
        // Both parts must match; this relies on normalization giving each value only one form.
        if (leftSide.exponent == rightSide.exponent && leftSide.significand == rightSide.significand) {
            return true;
        } else {//does not work for values of INFINITY and NaN.
                //Double checking the significand prevents comparing two numbers who share an exponent but have different
                //significants, and should thus be not equal.
            return false;
        }
    }

    public static bool operator !=(BigNumber leftSide, BigNumber rightSide) {
        return !(leftSide == rightSide);
    }

	public static bool operator >(BigNumber leftSide, BigNumber rightSide) {
		if(leftSide.IsNegative != rightSide.IsNegative) {
			if(leftSide.IsNegative) {
				return false;
			} else {
				return true;
			}
		}
		if(leftSide.significand == 0f || rightSide.significand == 0f) {
			return leftSide.significand > rightSide.significand;
		}
		if(leftSide.exponent > rightSide.exponent) {
			if(leftSide.IsNegative) {
				return false;
			} else {
				return true;
			}
		}
		if(leftSide.exponent == rightSide.exponent && leftSide.significand > rightSide.significand) {
			if(leftSide.IsNegative) {
				return true;
			} else {
				return true;
			}
		}
		// Reached when the values are equal or left is smaller in magnitude; for negatives
		// this returns true only when the exponents differ.
		if(leftSide.IsNegative && leftSide.exponent != rightSide.exponent) {
			return true;
		} else {
			return false;
		}
	}

	public static bool operator <(BigNumber leftSide, BigNumber rightSide) {
		if(leftSide.IsNegative != rightSide.IsNegative) {
			if(leftSide.IsNegative) {
				return true;
			} else {
				return false;
			}
		}
		if(leftSide.significand == 0f || rightSide.significand == 0f) {
			return leftSide.significand < rightSide.significand;
		}
		if(leftSide.exponent < rightSide.exponent) {
			if(leftSide.IsNegative) {
				return false;
			} else {
				return true;
			}
		}
		if(leftSide.exponent == rightSide.exponent && leftSide.significand < rightSide.significand) {
			if(leftSide.IsNegative) {
				return true;
			} else {
				return true;
			}
		}
		// Reached when the values are equal or left is larger in magnitude; for negatives
		// this returns true only when the exponents differ.
		if(leftSide.IsNegative && leftSide.exponent != rightSide.exponent) {
			return true;
		} else {
			return false;
		}
	}

	public static bool operator >=(BigNumber leftSide, BigNumber rightSide) {
		// Greater-or-equal is defined as not less, so it inherits the equal-value behaviour of the
		// less operator.
		return !(leftSide < rightSide);
	}

	public static bool operator <=(BigNumber leftSide, BigNumber rightSide) {
		return !(leftSide > rightSide);
	}
    #endregion

    #region Equals, GetHashCode and ToString

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>
    /// true if is equal to the current object; otherwise, false.
    /// </returns>
    public override bool Equals(System.Object obj) {
        if (!(obj is BigNumber)) {
            return false;
        }

        return (this == (BigNumber)obj);
    }

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="BigNumber"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="BigNumber"/>.</returns>
	public override string ToString() {
		return ToString(DEFAULT_TOSTRING_DECIMALS);
	}

    /// <summary>
    /// Serves as a hash function for a <see cref="BigNumber"/> object.
    /// </summary>
    /// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
    public override int GetHashCode() {
        // This hash comes from the struct fields, so numbers equal under == with equal fields hash
        // alike.
        return base.GetHashCode();
    }
 
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="BigNumber"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="BigNumber"/>.</returns>
	public string ToString(int decimals) {
        if (decimals < 0) {
            throw new ArgumentOutOfRangeException("Decimals cannot be negative!");
        } else if (decimals > decimalStrings.Length - 1) {
            throw new ArgumentOutOfRangeException("Decimals cannot be more than " + (decimalStrings.Length - 1));
        } else {
			// The exponent prefix for negatives has no minus sign because the exponent's own
			// ToString supplies it, giving "2.500000E-3".
			return significand.ToString(decimalStrings[decimals]) + (exponent < 0 ? NEGATIVE_EXPONENT_PREFIX : POSITIVE_EXPONENT_PREFIX) + exponent.ToString();
        }
    }
    #endregion

    #region methods to convert BigNumber into other value types
    public double ToDouble() {
        if (this > DOUBLEMAX) {
            return Double.PositiveInfinity;
        } else if (this < DOUBLEMIN) {
            return Double.NegativeInfinity;
        } else {
            // The multiply runs in double, so a float significand keeps about seven digits of
            // precision.
            return significand * Math.Pow(10, exponent);
        }
    }

    public float ToFloat() {
        if (this > FLOATMAX) {
            return Single.PositiveInfinity;
        } else if (this < FLOATMIN) {
            return Single.NegativeInfinity;
        } else if (exponent <= -allNegativeFloatExponents.Length) {
            return 0f;
        } else {
            // FastExponent covers exponents up to 38 only, which this branch keeps within after
            // the FLOATMAX check.
            return significand * FastExponent(exponent);
        }
    }

	public int ToInt32() {
		// Values at or beyond the int limits clamp instead of wrapping.
		if(this >= INTMAX) {
			return Int32.MaxValue;
		} else if(this <= INTMIN) {
			return Int32.MinValue;
		} else if(exponent <= -allNegativeFloatExponents.Length) {
			return 0;
		} else {
			float value = significand * FastExponent(exponent);
			return Mathf.RoundToInt(value);
		}
	}
    #endregion

    /// <summary>
    /// Fast lookup method for 10^value.
    /// </summary>
    /// <returns>The exponent.</returns>
    /// <param name="power">Power.</param>
    static float FastExponent(int exponent) {
        if (exponent == 0) {
            return 1f;
        } else if (exponent > 0) {
            // Only exponents 0 to 38 are covered, so callers must keep the exponent inside the
            // float range of powers of ten.
            return allPositiveFloatExponents[exponent];
        } else {
            return allNegativeFloatExponents[-exponent];
        }
    }

    /// <summary>
    /// Checks the floating point's internal form. This forces the floating point to
    /// adhere to the form (1 <= significand < 10).
    /// 
    /// Single-precision floating point has a significand, an
    /// exponent and a sign. The actual number is equal to sign * significand * 2^exponent.
    /// 
    /// For BigNumber the sign is handled as a part of the significand, for example 
    /// the number {-2.5f, 3} represents -2500. This is not ideal for representing real numbers,
    /// so a form like this is used:
    /// 
    /// f * 10^x for 1 <= f < 10. The exponent is mostly used to also normalize numbers like 0.1
    /// and 0.01 to 1 * 10^-1 and 1 * 10^-2.
    /// </summary>
    /// <param name="significand">Significand.</param>
    /// <param name="exponent">Exponent.</param>
    static void CheckSignificand(ref float significand, ref int exponent) {
        // Zero has no decimal exponent, so it is stored with exponent 0 to keep one form of zero
        // for equality.
        if (significand == 0f) {//these are also invalid
            exponent = 0;
            return;
        } else if (significand >= 10f || significand < 1f) {
            // The lookup returns the decimal exponent of the significand itself, so the shift is
            // added to the stored exponent; 25f with exponent 2 becomes 2.5f with exponent 3.
            int plus = ExponentLookup(significand);
            exponent += plus;
            significand /= FastExponent(plus);//significand is scaled to 10^-plus, so division is used
        }
    }

    #region caches
    /// <summary>
    /// Index i holds 10^i; ExponentLookup and FastExponent both depend on that index meaning.
    /// </summary>
    static float[] allPositiveFloatExponents = new float[] {
            1f, // (byte)0
		10f, // (byte)1
		100f, // (byte)2
		1000f, // (byte)3
		10000f, // (byte)4
		100000f, // (byte)5
		1000000f, // (byte)6
		10000000f, // (byte)7
		100000000f, // (byte)8
		1000000000f, // (byte)9
		10000000000f, // (byte)10
		100000000000f, // (byte)11
		1000000000000f, // (byte)12
		10000000000000f, // (byte)13
		100000000000000f, // (byte)14
		1000000000000000f, // (byte)15
		10000000000000000f, // (byte)16
		100000000000000000f, // (byte)17
		1000000000000000000f, // (byte)18
		10000000000000000000f, // (byte)19
		100000000000000000000f, // (byte)20
		1000000000000000000000f, // (byte)21
		10000000000000000000000f, // (byte)22
		100000000000000000000000f, // (byte)23
		1000000000000000000000000f, // (byte)24
		10000000000000000000000000f, // (byte)25
		100000000000000000000000000f, // (byte)26
		1000000000000000000000000000f, // (byte)27
		10000000000000000000000000000f, // (byte)28
		100000000000000000000000000000f, // (byte)29
		1000000000000000000000000000000f, // (byte)30
		10000000000000000000000000000000f, // (byte)31
		100000000000000000000000000000000f, // (byte)32
		1000000000000000000000000000000000f, // (byte)33
		10000000000000000000000000000000000f, // (byte)34
		100000000000000000000000000000000000f, // (byte)35
		1000000000000000000000000000000000000f, // (byte)36
		10000000000000000000000000000000000000f, // (byte)37
		100000000000000000000000000000000000000f, // (byte)38
	};

    static float[] allNegativeFloatExponents = new float[] {
            1f, // (byte)0
		0.1f, // (byte)1
		0.01f, // (byte)2
		0.001f, // (byte)3
		0.0001f, // (byte)4
		0.00001f, // (byte)5
		0.000001f, // (byte)6
		0.0000001f, // (byte)7
		0.00000001f, // (byte)8
		0.000000001f, // (byte)9
		0.0000000001f, // (byte)10
		0.00000000001f, // (byte)11
		0.000000000001f, // (byte)12
		0.0000000000001f, // (byte)13
		0.00000000000001f, // (byte)14
		0.000000000000001f, // (byte)15
		0.0000000000000001f, // (byte)16
		0.00000000000000001f, // (byte)17
		0.000000000000000001f, // (byte)18
		0.0000000000000000001f, // (byte)19
		0.00000000000000000001f, // (byte)20
		0.000000000000000000001f, // (byte)21
		0.0000000000000000000001f, // (byte)22
		0.00000000000000000000001f, // (byte)23
		0.000000000000000000000001f, // (byte)24
		0.0000000000000000000000001f, // (byte)25
		0.00000000000000000000000001f, // (byte)26
		0.000000000000000000000000001f, // (byte)27
		0.0000000000000000000000000001f, // (byte)28
		0.00000000000000000000000000001f, // (byte)29
		0.000000000000000000000000000001f, // (byte)30
		0.0000000000000000000000000000001f, // (byte)31
		0.00000000000000000000000000000001f, // (byte)32
		0.000000000000000000000000000000001f, // (byte)33
		0.0000000000000000000000000000000001f, // (byte)34
		0.00000000000000000000000000000000001f, // (byte)35
		0.000000000000000000000000000000000001f, // (byte)36
		0.0000000000000000000000000000000000001f, // (byte)37
		0.00000000000000000000000000000000000001f, // (byte)38
	};

	/// <summary>
	/// Index i holds 10^i up to 10^18, the largest power of ten a long can hold.
	/// </summary>
	static long[] allPositiveLongExponents = new long[] {
		1, // (byte)0
		10, // (byte)1
		100, // (byte)2
		1000, // (byte)3
		10000, // (byte)4
		100000, // (byte)5
		1000000, // (byte)6
		10000000, // (byte)7
		100000000, // (byte)8
		1000000000, // (byte)9
		10000000000, // (byte)10
		100000000000, // (byte)11
		1000000000000, // (byte)12
		10000000000000, // (byte)13
		100000000000000, // (byte)14
		1000000000000000, // (byte)15
		10000000000000000, // (byte)16
		100000000000000000, // (byte)17
		1000000000000000000, // (byte)18
        // all the values are: 10^x. The negative versions aren't needed because the number won't work with them anyway.
    };
    
	/// <summary>
	/// Index i holds 10^i up to 10^9, the largest power of ten an int can hold.
	/// </summary>
	static int[] allPositiveIntExponents = new int[] {
		1, // (byte)0
		10, // (byte)1
		100, // (byte)2
		1000, // (byte)3
		10000, // (byte)4
		100000, // (byte)5
		1000000, // (byte)6
		10000000, // (byte)7
		100000000, // (byte)8
		1000000000, // (byte)9
        // all the values are: 10^x. The negative versions aren't needed because the number won't work with them anyway.
    };

    /// <summary>
    /// Index is the number of decimals in the formatted significand.
    /// </summary>
    static string[] decimalStrings = new string[] {
        "0", "0.0", "0.00", "0.000", "0.0000", "0.00000", "0.000000", "0.0000000", "0.00000000"
    };
    #endregion

    #region Constants
    public static BigNumber ZERO = new BigNumber(0f, 0);
    public static BigNumber ONE = new BigNumber(1f, 0);
    /// <summary>
    /// These bounds clamp conversions back to native types and are built through the normal
    /// constructors.
    /// </summary>
    public static BigNumber DOUBLEMAX = new BigNumber(1.7976931348623157e+308);
    public static BigNumber DOUBLEMIN = new BigNumber(-1.7976931348623157e+308);
    public static BigNumber FLOATMAX = new BigNumber(3.4028235e+38f);
    public static BigNumber FLOATMIN = new BigNumber(-3.4028235e+38f);
    public static BigNumber INTMAX = new BigNumber(2147483647);
    public static BigNumber INTMIN = new BigNumber(-2147483648);
    #endregion
	public class TweenPlugin : ABSTweenPlugin<BigNumber, BigNumber, NoOptions>{
		public override void Reset(TweenerCore<BigNumber, BigNumber, NoOptions> t){}

		public override void SetFrom(TweenerCore<BigNumber, BigNumber, NoOptions> t, bool isRelative) {
			BigNumber to = t.endValue;
			// For a From tween the current value becomes the target and the given value the start.
			t.endValue = t.getter();
			// A relative From starts at the current value plus the given offset.
			t.startValue = isRelative ? t.endValue + to : to;
			t.setter(t.startValue);
		}

		public override BigNumber ConvertToStartValue(TweenerCore<BigNumber, BigNumber, NoOptions> t, BigNumber value) {
			return value;
		}

		public override void SetRelativeEndValue(TweenerCore<BigNumber, BigNumber, NoOptions> t) {
			t.endValue = t.startValue + t.changeValue;
		}

		public override void SetChangeValue(TweenerCore<BigNumber, BigNumber, NoOptions> t) {
			t.changeValue = t.endValue - t.startValue;
		}

		public override float GetSpeedBasedDuration(NoOptions options, float unitsXSecond, BigNumber changeValue) {
			// The speed is returned as the duration, so speed-based tweens of this type treat
			// units per second as seconds.
			return unitsXSecond;
		}

		public override void EvaluateAndApply(NoOptions options, Tween t, bool isRelative, DOGetter<BigNumber> getter, DOSetter<BigNumber> setter,
			float elapsed, BigNumber startValue, BigNumber changeValue, float duration, bool usingInversePosition, DG.Tweening.Core.Enums.UpdateNotice updateNotice) {
            // The ease value can fall below 0 or above 1 for overshoot eases, so the interpolated
            // number can pass its endpoints.
            float easeAmount = EaseManager.Evaluate(t, elapsed, duration, t.easeOvershootOrAmplitude, t.easePeriod);
			// Interpolation is start plus change times the eased fraction, done in BigNumber
			// arithmetic so huge ranges do not overflow.
			var bigNumberEase = startValue + changeValue * easeAmount;
			setter(bigNumberEase);
		}
	}
}
