using System;
using System.Configuration;
using Ghost.Core.Helpers;

namespace Ghost.Core.Security
{
    /// <summary>
    /// AES-GCM over CryptographyHelper with the key in the appSetting CryptographyKey. The
    /// ciphertext is Base64 of the 12-byte nonce followed by the encrypted bytes and the tag, so
    /// one text encrypts differently every time. Decrypt throws when the text was not made
    /// with the same key.
    /// </summary>
    public class Cryptography : ICryptography
    {
        private const string Algorithm = "AESGCM";
        private const int NonceLength = 12;

        private static string Key
        {
            get { return ConfigurationManager.AppSettings["CryptographyKey"]; }
        }

        public string Encrypt(string text)
        {
            var encrypted = CryptographyHelper.EncryptText(text, Key, Algorithm);

            var result = new byte[NonceLength + encrypted.EncryptedBytes.Length];
            Buffer.BlockCopy(encrypted.Iv, 0, result, 0, NonceLength);
            Buffer.BlockCopy(encrypted.EncryptedBytes, 0, result, NonceLength, encrypted.EncryptedBytes.Length);
            return Convert.ToBase64String(result);
        }

        public string Decrypt(string text)
        {
            var bytes = Convert.FromBase64String(text);

            var nonce = new byte[NonceLength];
            var cipherText = new byte[bytes.Length - NonceLength];
            Buffer.BlockCopy(bytes, 0, nonce, 0, NonceLength);
            Buffer.BlockCopy(bytes, NonceLength, cipherText, 0, cipherText.Length);
            return CryptographyHelper.DecryptText(cipherText, nonce, Key, Algorithm);
        }
    }
}
