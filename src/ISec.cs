using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Symmetric cipher for the encrypted parameters and results of the game's cloud functions.
/// Format: Base64 of a random 16-byte IV followed by the AES-256-CBC (PKCS7) cipher text of the
/// UTF-8 text; the key is the SHA-256 of the UTF-8 password.
/// </summary>
public class ISec
{
    private const int IV_SIZE = 16;

    private readonly byte[] key;

    public ISec(string password)
    {
        using (SHA256 sha = SHA256.Create())
        {
            key = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
        }
    }

    public string EncryptS(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.GenerateIV();
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
            byte[] cipherBytes = aes.EncryptCbc(plainBytes, aes.IV, PaddingMode.PKCS7);

            byte[] result = new byte[IV_SIZE + cipherBytes.Length];
            Buffer.BlockCopy(aes.IV, 0, result, 0, IV_SIZE);
            Buffer.BlockCopy(cipherBytes, 0, result, IV_SIZE, cipherBytes.Length);
            return Convert.ToBase64String(result);
        }
    }

    /// <summary>
    /// False, with a null result, for text that is not in the format above or was made with
    /// another password.
    /// </summary>
    public bool TryDecryptS(string cipherText, out string plainText)
    {
        plainText = null;
        if (string.IsNullOrEmpty(cipherText))
        {
            return false;
        }

        try
        {
            byte[] data = Convert.FromBase64String(cipherText);
            if (data.Length <= IV_SIZE || (data.Length - IV_SIZE) % IV_SIZE != 0)
            {
                return false;
            }

            byte[] iv = new byte[IV_SIZE];
            Buffer.BlockCopy(data, 0, iv, 0, IV_SIZE);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] plainBytes = aes.DecryptCbc(new ReadOnlySpan<byte>(data, IV_SIZE, data.Length - IV_SIZE), iv, PaddingMode.PKCS7);
                plainText = Encoding.UTF8.GetString(plainBytes);
                return true;
            }
        }
        catch (FormatException)
        {
            return false;
        }
        catch (CryptographicException)
        {
            return false;
        }
    }
}
