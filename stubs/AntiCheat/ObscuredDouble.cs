// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): a double kept XOR-scrambled in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>A double stored as its bit pattern XORed with a per-instance random key.</summary>
	[Serializable, JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredDouble : IEquatable<ObscuredDouble>
	{
		private long currentCryptoKey;
		private long hiddenValue;

		private ObscuredDouble(double value)
		{
			currentCryptoKey = ObscuredKeys.NextLong();
			hiddenValue = BitConverter.DoubleToInt64Bits(value) ^ currentCryptoKey;
		}

		/// <summary>The plain value.</summary>
		public double GetDecrypted() { return BitConverter.Int64BitsToDouble(hiddenValue ^ currentCryptoKey); }

		public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
		public static implicit operator double(ObscuredDouble value) { return value.GetDecrypted(); }

		public bool Equals(ObscuredDouble other) { return GetDecrypted().Equals(other.GetDecrypted()); }
		public override bool Equals(object obj)
		{
			if (obj is ObscuredDouble o) return Equals(o);
			if (obj is double d) return GetDecrypted().Equals(d);
			return false;
		}
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
