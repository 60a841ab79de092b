// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): a string kept XOR-scrambled in memory.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>A string whose characters are stored XORed with a per-instance random key; null stays null.</summary>
	[Serializable, JsonConverter(typeof(ObscuredJsonConverter))]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private readonly char[] currentCryptoKey;
		private readonly char[] hiddenValue;

		private ObscuredString(string value)
		{
			currentCryptoKey = new char[Math.Max(1, Math.Min(value.Length, 16))];
			for (int i = 0; i < currentCryptoKey.Length; i++) currentCryptoKey[i] = (char)ObscuredKeys.NextInt();
			hiddenValue = Xor(value.ToCharArray(), currentCryptoKey);
		}

		private static char[] Xor(char[] chars, char[] key)
		{
			var result = new char[chars.Length];
			for (int i = 0; i < chars.Length; i++) result[i] = (char)(chars[i] ^ key[i % key.Length]);
			return result;
		}

		/// <summary>The plain value.</summary>
		public string GetDecrypted() { return new string(Xor(hiddenValue, currentCryptoKey)); }

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return value is null ? null : value.GetDecrypted(); }

		public bool Equals(ObscuredString other) { return (object)other != null && GetDecrypted() == other.GetDecrypted(); }
		public override bool Equals(object obj)
		{
			if (obj is ObscuredString o) return Equals(o);
			if (obj is string s) return GetDecrypted() == s;
			return false;
		}
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted(); }
	}
}
