// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat.Storage): the reversible encryption behind ObscuredPrefs.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CodeStage.AntiCheat.Storage
{
	/// <summary>
	/// AES encryption of pref keys and values. Keys are encrypted deterministically (so a key can be
	/// looked up again); values get a random IV and an HMAC, so a changed stored value is detected
	/// and read as missing.
	/// </summary>
	public static class PrefsCipher
	{
		private static readonly byte[] Secret = SHA256.HashData(Encoding.UTF8.GetBytes("the game:obscured-prefs"));

		private static byte[] SubKey(string purpose)
		{
			return HMACSHA256.HashData(Secret, Encoding.UTF8.GetBytes(purpose));
		}

		/// <summary>The stored name of a pref key: the key encrypted with a fixed IV, in Base64.</summary>
		public static string EncryptKey(string key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = SubKey("key");
				byte[] plain = Encoding.UTF8.GetBytes(key);
				return Convert.ToBase64String(aes.EncryptCbc(plain, new byte[16]));
			}
		}

		/// <summary>Encrypts a value for a key: Base64 of IV + ciphertext + HMAC (the key takes part in the HMAC).</summary>
		public static string EncryptValue(string key, string value)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = SubKey("value");
				byte[] iv = RandomNumberGenerator.GetBytes(16);
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv);
				byte[] body = new byte[iv.Length + cipher.Length];
				iv.CopyTo(body, 0);
				cipher.CopyTo(body, iv.Length);
				byte[] mac = Mac(key, body);
				byte[] all = new byte[body.Length + mac.Length];
				body.CopyTo(all, 0);
				mac.CopyTo(all, body.Length);
				return Convert.ToBase64String(all);
			}
		}

		/// <summary>Decrypts a value stored for a key; null when it was altered or is not ours.</summary>
		public static string DecryptValue(string key, string stored)
		{
			try
			{
				byte[] all = Convert.FromBase64String(stored);
				if (all.Length < 16 + 16 + 32) return null;
				byte[] body = all.AsSpan(0, all.Length - 32).ToArray();
				if (!CryptographicOperations.FixedTimeEquals(Mac(key, body), all.AsSpan(all.Length - 32))) return null;
				using (Aes aes = Aes.Create())
				{
					aes.Key = SubKey("value");
					return Encoding.UTF8.GetString(aes.DecryptCbc(body.AsSpan(16), body.AsSpan(0, 16)));
				}
			}
			catch (FormatException) { return null; }
			catch (CryptographicException) { return null; }
		}

		private static byte[] Mac(string key, byte[] body)
		{
			using (var hmac = new HMACSHA256(SubKey("mac:" + key)))
			{
				return hmac.ComputeHash(body);
			}
		}
	}
}
