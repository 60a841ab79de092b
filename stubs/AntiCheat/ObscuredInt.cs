// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): an int kept XOR-scrambled in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>An int whose plain value never sits in memory: it is stored XORed with a per-instance random key.</summary>
	[Serializable, JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredInt(int value)
		{
			currentCryptoKey = ObscuredKeys.NextInt();
			hiddenValue = value ^ currentCryptoKey;
		}

		/// <summary>The plain value.</summary>
		public int GetDecrypted() { return hiddenValue ^ currentCryptoKey; }

		/// <summary>Re-encrypts the value in place under a fresh random key.</summary>
		public void RandomizeCryptoKey()
		{
			int value = GetDecrypted();
			currentCryptoKey = ObscuredKeys.NextInt();
			hiddenValue = value ^ currentCryptoKey;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.GetDecrypted(); }
		public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.GetDecrypted() + 1); }
		public static ObscuredInt operator --(ObscuredInt value) { return new ObscuredInt(value.GetDecrypted() - 1); }

		public bool Equals(ObscuredInt other) { return GetDecrypted() == other.GetDecrypted(); }
		public override bool Equals(object obj)
		{
			if (obj is ObscuredInt o) return Equals(o);
			if (obj is int i) return GetDecrypted() == i;
			return false;
		}
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
