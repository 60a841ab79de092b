// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): a float kept XOR-scrambled in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>A float stored as its bit pattern XORed with a per-instance random key.</summary>
	[Serializable, JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>
	{
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredFloat(float value)
		{
			currentCryptoKey = ObscuredKeys.NextInt();
			hiddenValue = BitConverter.SingleToInt32Bits(value) ^ currentCryptoKey;
		}

		/// <summary>The plain value.</summary>
		public float GetDecrypted() { return BitConverter.Int32BitsToSingle(hiddenValue ^ currentCryptoKey); }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.GetDecrypted(); }

		public bool Equals(ObscuredFloat other) { return GetDecrypted().Equals(other.GetDecrypted()); }
		public override bool Equals(object obj)
		{
			if (obj is ObscuredFloat o) return Equals(o);
			if (obj is float f) return GetDecrypted().Equals(f);
			return false;
		}
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
