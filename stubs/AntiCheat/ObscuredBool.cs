// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): a bool kept XOR-scrambled in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>A bool stored as a random-keyed int: the low bit of hiddenValue ^ key is the value.</summary>
	[Serializable, JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredBool(bool value)
		{
			currentCryptoKey = ObscuredKeys.NextInt();
			hiddenValue = (value ? 1 : 0) ^ currentCryptoKey;
		}

		/// <summary>The plain value.</summary>
		public bool GetDecrypted() { return ((hiddenValue ^ currentCryptoKey) & 1) != 0; }

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool value) { return value.GetDecrypted(); }

		public bool Equals(ObscuredBool other) { return GetDecrypted() == other.GetDecrypted(); }
		public override bool Equals(object obj)
		{
			if (obj is ObscuredBool o) return Equals(o);
			if (obj is bool b) return GetDecrypted() == b;
			return false;
		}
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
