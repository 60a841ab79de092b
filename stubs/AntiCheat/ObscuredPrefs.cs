// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): ObscuredPrefs, encrypted values in UnityEngine.PlayerPrefs.
using CodeStage.AntiCheat.Storage;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>PlayerPrefs with encrypted keys and values; a value altered outside reads as missing.</summary>
	public static class ObscuredPrefs
	{
		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(PrefsCipher.EncryptKey(key), PrefsCipher.EncryptValue(key, value ?? string.Empty));
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string encryptedKey = PrefsCipher.EncryptKey(key);
			if (!PlayerPrefs.HasKey(encryptedKey)) return defaultValue;
			string value = PrefsCipher.DecryptValue(key, PlayerPrefs.GetString(encryptedKey));
			if (value == null)
			{
				Debug.LogWarning("ObscuredPrefs: stored value of '" + key + "' was altered");
				return defaultValue;
			}
			return value;
		}

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(PrefsCipher.EncryptKey(key));
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(PrefsCipher.EncryptKey(key));
		}
	}
}
