// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): a long kept XOR-scrambled in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>A long stored XORed with a per-instance random key.</summary>
	[Serializable, JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredLong : IEquatable<ObscuredLong>
	{
		private long currentCryptoKey;
		private long hiddenValue;

		private ObscuredLong(long value)
		{
			currentCryptoKey = ObscuredKeys.NextLong();
			hiddenValue = value ^ currentCryptoKey;
		}

		/// <summary>The plain value.</summary>
		public long GetDecrypted() { return hiddenValue ^ currentCryptoKey; }

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.GetDecrypted(); }

		public bool Equals(ObscuredLong other) { return GetDecrypted() == other.GetDecrypted(); }
		public override bool Equals(object obj)
		{
			if (obj is ObscuredLong o) return Equals(o);
			if (obj is long l) return GetDecrypted() == l;
			return false;
		}
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
