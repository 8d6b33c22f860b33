using System;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Ghost.Core.Helpers
{
    /// <summary>
    /// Provides utility methods for encrypting and decrypting text using specified cryptographic algorithms.
    /// </summary>
    /// <remarks>The CryptographyHelper class supports both AES-GCM and Triple DES encryption algorithms. It
    /// includes methods for encrypting and decrypting strings with string-based keys, and automatically adjusts key sizes
    /// to match algorithm requirements. For Triple DES, only the first 24 bytes of the key are used, and a key of 8 bytes
    /// or fewer is first hashed with SHA-256. This class is
    /// suitable for scenarios where symmetric encryption of text data is required, such as securing sensitive information
    /// or data transfer. Thread safety is not guaranteed for concurrent encryption or decryption operations.</remarks>
    public static class CryptographyHelper
    {
        /// <summary>
        /// A TripleDES key of 8 bytes or fewer is hashed with SHA-256 first: zero-padded, its second and third key
        /// parts would be equal, a weak key.
        /// </summary>
        private static byte[] HashShortTripleDesKey(byte[] sourceKeyBytes)
        {
            return sourceKeyBytes.Length <= 8 ? new SHA256CryptoServiceProvider().ComputeHash(sourceKeyBytes) : sourceKeyBytes;
        }

        public static (byte[] EncryptedBytes, byte[] Iv) EncryptText(string plainText, string key, string algorithm)
        {
            if (algorithm.ToUpper() == "AESGCM")
            {
                // Adjust key size to 32 bytes for AES-256
                byte[] keyBytes = new byte[32];
                byte[] sourceKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                Array.Copy(sourceKeyBytes, keyBytes, Math.Min(sourceKeyBytes.Length, keyBytes.Length));

                var inputBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                var iv = new byte[12]; // Create a new IV for each encryption
                new SecureRandom().NextBytes(iv);

                var cipher = new GcmBlockCipher(new AesEngine());
                var parameters = new AeadParameters(new KeyParameter(keyBytes), 128, iv);

                cipher.Init(true, parameters);
                var encryptedBytes = new byte[cipher.GetOutputSize(inputBytes.Length)];
                var length = cipher.ProcessBytes(inputBytes, 0, inputBytes.Length, encryptedBytes, 0);
                cipher.DoFinal(encryptedBytes, length); // because stream returns 16 byte which is GMAC code at the end

                return (encryptedBytes, iv);
            }
            else if (algorithm.ToUpper() == "TRIPLEDES")
            {
                // TripleDES uses a 3-key (24-byte) key.
                byte[] keyBytes = new byte[24];
                byte[] sourceKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                sourceKeyBytes = HashShortTripleDesKey(sourceKeyBytes);
                Array.Copy(sourceKeyBytes, keyBytes, Math.Min(sourceKeyBytes.Length, keyBytes.Length));

                var plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                var tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
                tripleDESCryptoServiceProvider.Key = keyBytes;
                tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
                tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;

                ICryptoTransform cryptoTransform = tripleDESCryptoServiceProvider.CreateEncryptor();

                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                cryptoStream.Close();

                var iv = tripleDESCryptoServiceProvider.IV;

                return (memoryStream.ToArray(), iv);
            }
            else
            {
                throw new Exception("Invalid algorithm type. Must be 'AESGCM' or 'TRIPLEDES'. ");
            }
        }

        public static string DecryptText(byte[] cipherText, byte[] nonce, string key, string algorithm)
        {
            if (algorithm.ToUpper() == "AESGCM")
            {
                // Adjust key size to 32 bytes for AES-256
                byte[] keyBytes = new byte[32];
                byte[] sourceKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                Array.Copy(sourceKeyBytes, keyBytes, Math.Min(sourceKeyBytes.Length, keyBytes.Length));

                var cipher = new GcmBlockCipher(new AesEngine());
                var parameters = new AeadParameters(new KeyParameter(keyBytes), 128, nonce);

                cipher.Init(false, parameters);
                var decryptedBytes = new byte[cipher.GetOutputSize(cipherText.Length)];
                var length = cipher.ProcessBytes(cipherText, 0, cipherText.Length, decryptedBytes, 0);
                cipher.DoFinal(decryptedBytes, length); // verifies the GMAC code at the end

                return System.Text.Encoding.UTF8.GetString(decryptedBytes);
            }
            else if (algorithm.ToUpper() == "TRIPLEDES")
            {
                // TripleDES uses a 3-key (24-byte) key.
                byte[] keyBytes = new byte[24];
                byte[] sourceKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                sourceKeyBytes = HashShortTripleDesKey(sourceKeyBytes);
                Array.Copy(sourceKeyBytes, keyBytes, Math.Min(sourceKeyBytes.Length, keyBytes.Length));

                var tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
                tripleDESCryptoServiceProvider.Key = keyBytes;
                tripleDESCryptoServiceProvider.IV = nonce;
                tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
                tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;

                ICryptoTransform cryptoTransform = tripleDESCryptoServiceProvider.CreateDecryptor();

                CryptoStream cryptoStream = new CryptoStream(new MemoryStream(cipherText), cryptoTransform, CryptoStreamMode.Read);

                var decryptedBytes = new byte[cipherText.Length];
                int size = 0, read;
                while ((read = cryptoStream.Read(decryptedBytes, size, decryptedBytes.Length - size)) > 0)
                    size += read;
                            
                return System.Text.Encoding.UTF8.GetString(decryptedBytes, 0, size);
            }
            else
            {
                throw new Exception("Invalid algorithm type. Must be 'AESGCM' or 'TRIPLEDES'. ");
            }
        }

        public static (byte[] EncryptedBytes, string FilePath) EncryptFile(string inputFilePath, string outputFilePath, string key, string algorithm)
        {
            if (algorithm.ToUpper() == "AESGCM")
            {
                // Adjust key size to 32 bytes for AES-256
                byte[] keyBytes = new byte[32];
                byte[] sourceKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                Array.Copy(sourceKeyBytes, keyBytes, Math.Min(sourceKeyBytes.Length, keyBytes.Length));

                var iv = new byte[12]; // Create a new IV for each encryption
                new SecureRandom().NextBytes(iv);

                var cipher = new GcmBlockCipher(new AesEngine());
                var parameters = new AeadParameters(new KeyParameter(keyBytes), 128, iv);

                cipher.Init(true, parameters);

                var inputFileStream = File.OpenRead(inputFilePath);
                if (File.Exists(outputFilePath))
                {
                    throw new Exception("File Already Exist!");
                }
                var outputFileStream = File.Create(outputFilePath);

                var buffer = new byte[1024];
                int bytesRead = inputFileStream.Read(buffer, 0, buffer.Length);
                bool hasData = bytesRead > 0;

                while (bytesRead > 0)
                {
                    byte[] cipherBytesTemp = new byte[cipher.GetUpdateOutputSize(bytesRead)];
                    int length = cipher.ProcessBytes(buffer, 0, bytesRead, cipherBytesTemp, 0);
                    outputFileStream.Write(cipherBytesTemp, 0, length);
                    bytesRead = inputFileStream.Read(buffer, 0, buffer.Length);
                }

                if (hasData)
                {
                    byte[] finalBytes = new byte[cipher.GetOutputSize(0)];
                    int finalLength = cipher.DoFinal(finalBytes, 0); // writes the 16 byte GMAC code at the end
                    outputFileStream.Write(finalBytes, 0, finalLength);
                }

                inputFileStream.Close();
                outputFileStream.Close();

                return (iv, outputFilePath);
            }
            else if (algorithm.ToUpper() == "TRIPLEDES")
            {
                // TripleDES uses a 3-key (24-byte) key.
                byte[] keyBytes = new byte[24];
                byte[] sourceKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                sourceKeyBytes = HashShortTripleDesKey(sourceKeyBytes);
                Array.Copy(sourceKeyBytes, keyBytes, Math.Min(sourceKeyBytes.Length, keyBytes.Length));

                var tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
                tripleDESCryptoServiceProvider.Key = keyBytes;
                tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
                tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;

                ICryptoTransform cryptoTransform = tripleDESCryptoServiceProvider.CreateEncryptor();

                var inputFileStream = File.OpenRead(inputFilePath);
                if (File.Exists(outputFilePath))
                {
                    throw new Exception("File Already Exist!");
                }
                var outputFileStream = File.Create(outputFilePath);
                CryptoStream cryptoStream = new CryptoStream(outputFileStream, cryptoTransform, CryptoStreamMode.Write);

                var buffer = new byte[1024];
                int bytesRead = inputFileStream.Read(buffer, 0, buffer.Length);

                while (bytesRead > 0)
                {
                    cryptoStream.Write(buffer, 0, bytesRead);
                    bytesRead = inputFileStream.Read(buffer, 0, buffer.Length);
                }

                cryptoStream.Close();
                inputFileStream.Close();
                outputFileStream.Close();

                var iv = tripleDESCryptoServiceProvider.IV;

                return (iv, outputFilePath);
            }
            else
            {
                throw new Exception("Invalid algorithm type. Must be 'AESGCM' or 'TRIPLEDES'. ");
            }

        }

        public static string DecryptFile(string inputFilePath, string outputFilePath, string key, string algorithm, byte[] iv)
        {
            if (algorithm.ToUpper() == "AESGCM")
            {
                // Adjust key size to 32 bytes for AES-256
                byte[] keyBytes = new byte[32];
                byte[] sourceKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                Array.Copy(sourceKeyBytes, keyBytes, Math.Min(sourceKeyBytes.Length, keyBytes.Length));

                var cipher = new GcmBlockCipher(new AesEngine());
                var parameters = new AeadParameters(new KeyParameter(keyBytes), 128, iv);

                cipher.Init(false, parameters);

                var inputFileStream = File.OpenRead(inputFilePath);
                if (File.Exists(outputFilePath))
                {
                    throw new Exception("File Already Exist!");
                }
                var outputFileStream = File.Create(outputFilePath);

                var buffer = new byte[1024];
                int bytesRead = inputFileStream.Read(buffer, 0, buffer.Length);
                bool hasData = bytesRead > 0;

                while (bytesRead > 0)
                {
                    byte[] plainBytesTemp = new byte[cipher.GetUpdateOutputSize(bytesRead)];
                    int length = cipher.ProcessBytes(buffer, 0, bytesRead, plainBytesTemp, 0);
                    outputFileStream.Write(plainBytesTemp, 0, length);
                    bytesRead = inputFileStream.Read(buffer, 0, buffer.Length);
                }

                if (hasData)
                {
                    byte[] finalBytes = new byte[cipher.GetOutputSize(0)];
                    int finalLength;
                    try
                    {
                        finalLength = cipher.DoFinal(finalBytes, 0); // verifies the GMAC code at the end
                    }
                    catch
                    {
                        // The plaintext written so far is not authenticated, so no output file is left.
                        inputFileStream.Close();
                        outputFileStream.Close();
                        File.Delete(outputFilePath);
                        throw;
                    }
                    outputFileStream.Write(finalBytes, 0, finalLength);
                }

                inputFileStream.Close();
                outputFileStream.Close();

                return outputFilePath;
            }
            else if (algorithm.ToUpper() == "TRIPLEDES")
            {
                // TripleDES uses a 3-key (24-byte) key.
                byte[] keyBytes = new byte[24];
                byte[] sourceKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                sourceKeyBytes = HashShortTripleDesKey(sourceKeyBytes);
                Array.Copy(sourceKeyBytes, keyBytes, Math.Min(sourceKeyBytes.Length, keyBytes.Length));

                var tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
                tripleDESCryptoServiceProvider.Key = keyBytes;
                tripleDESCryptoServiceProvider.IV = iv;
                tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
                tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;

                ICryptoTransform cryptoTransform = tripleDESCryptoServiceProvider.CreateDecryptor();

                var inputFileStream = File.OpenRead(inputFilePath);
                if (File.Exists(outputFilePath))
                {
                    throw new Exception("File Already Exist!");
                }
                var outputFileStream = File.Create(outputFilePath);
                CryptoStream cryptoStream = new CryptoStream(inputFileStream, cryptoTransform, CryptoStreamMode.Read);
            
                var buffer = new byte[1024];
                int bytesRead = cryptoStream.Read(buffer, 0, buffer.Length);

                while (bytesRead > 0)
                {
                    outputFileStream.Write(buffer, 0, bytesRead);
                    bytesRead = cryptoStream.Read(buffer, 0, buffer.Length);
                }

                cryptoStream.Close();
                inputFileStream.Close();
                outputFileStream.Close();

                return outputFilePath;
            }
            else
            {
                throw new Exception("Invalid algorithm type. Must be 'AESGCM' or 'TRIPLEDES'.");
            }
        }

        public static string HashText(string text, string algorithmType, string key = null)
        {
            // The key is required for HMAC algorithms
            byte[] keyBytes = null;
            if (key != null)
            {
                keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
            }

            // Convert the input string to bytes
            byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(text);

            // Choose the hash algorithm based on the specified type and compute the hash
            byte[] hash = null;

            switch (algorithmType)
            {
                case "HMACMD5":
                    // Create an instance of the HMACMD5 class and compute the hash
                    var hmacmd5 = new HMACMD5(keyBytes);
                    hash = hmacmd5.ComputeHash(textBytes);
                    break;
                case "HMACSHA1":
                    // Create an instance of the HMACSHA1 class and compute the hash
                    var hmacsha1 = new HMACSHA1(keyBytes);
                    hash = hmacsha1.ComputeHash(textBytes);
                    break;
                case "HMACSHA256":
                    // Create an instance of the HMACSHA256 class and compute the hash
                    var hmacsha256 = new HMACSHA256(keyBytes);
                    hash = hmacsha256.ComputeHash(textBytes);
                    break;
                case "HMACSHA384":
                    // Create an instance of the HMACSHA384 class and compute the hash
                    var hmacsha384 = new HMACSHA384(keyBytes);
                    hash = hmacsha384.ComputeHash(textBytes);
                    break;
                case "HMACSHA512":
                    // Create an instance of the HMACSHA512 class and compute the hash
                    var hmacsha512 = new HMACSHA512(keyBytes);
                    hash = hmacsha512.ComputeHash(textBytes);
                    break;
                case "SHA1":
                    // Create an instance of the SHA1CryptoServiceProvider class and compute the hash
                    var sha1 = new SHA1CryptoServiceProvider();
                    hash = sha1.ComputeHash(textBytes);
                    break;
                case "SHA256":
                    // Create an instance of the SHA256CryptoServiceProvider class and compute the hash
                    var sha256 = new SHA256CryptoServiceProvider();
                    hash = sha256.ComputeHash(textBytes);
                    break;
                case "SHA384":
                    // Create an instance of the SHA384CryptoServiceProvider class and compute the hash
                    var sha384 = new SHA384CryptoServiceProvider();
                    hash = sha384.ComputeHash(textBytes);
                    break;
                case "SHA512":
                    // Create an instance of the SHA512CryptoServiceProvider class and compute the hash
                    var sha512 = new SHA512CryptoServiceProvider();
                    hash = sha512.ComputeHash(textBytes);
                    break;
                default:
                    // Throw an exception if the specified algorithm type is not supported
                    throw new ArgumentException("Invalid algorithm type", nameof(algorithmType));
            }

            // Convert the hash to a base64 string and return it
            return Convert.ToBase64String(hash);
        }

        public static string HashFile(string inputPath, string outputPath, string algorithmType, string key = null)
        {
            // The key is required for HMAC algorithms
            byte[] keyBytes = null;
            if (key != null)
            {
                keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
            }

            // Read the file contents into a byte array
            byte[] fileBytes;
            using (FileStream fs = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
            {
                fileBytes = new byte[fs.Length];
                fs.Read(fileBytes, 0, (int)fs.Length);
            }

            // Choose the hash algorithm based on the specified type and compute the hash
            byte[] hash = null;
            switch (algorithmType)
            {
                case "HMACMD5":
                    // Create an instance of the HMACMD5 class and compute the hash
                    var hmacmd5 = new HMACMD5(keyBytes);
                    hash = hmacmd5.ComputeHash(fileBytes);
                    break;
                case "HMACSHA1":
                    // Create an instance of the HMACSHA1 class and compute the hash
                    var hmacsha1 = new HMACSHA1(keyBytes);
                    hash = hmacsha1.ComputeHash(fileBytes);
                    break;
                case "HMACSHA256":
                    // Create an instance of the HMACSHA256 class and compute the hash
                    var hmacsha256 = new HMACSHA256(keyBytes);
                    hash = hmacsha256.ComputeHash(fileBytes);
                    break;
                case "HMACSHA384":
                    // Create an instance of the HMACSHA384 class and compute the hash
                    var hmacsha384 = new HMACSHA384(keyBytes);
                    hash = hmacsha384.ComputeHash(fileBytes);
                    break;
                case "HMACSHA512":
                    // Create an instance of the HMACSHA512 class and compute the hash
                    var hmacsha512 = new HMACSHA512(keyBytes);
                    hash = hmacsha512.ComputeHash(fileBytes);
                    break;
                case "SHA1":
                    // Create an instance of the SHA1CryptoServiceProvider class and compute the hash
                    var sha1 = new SHA1CryptoServiceProvider();
                    hash = sha1.ComputeHash(fileBytes);
                    break;
                case "SHA256":
                    // Create an instance of the SHA256CryptoServiceProvider class and compute the hash
                    var sha256 = new SHA256CryptoServiceProvider();
                    hash = sha256.ComputeHash(fileBytes);
                    break;
                case "SHA384":
                    // Create an instance of the SHA384CryptoServiceProvider class and compute the hash
                    var sha384 = new SHA384CryptoServiceProvider();
                    hash = sha384.ComputeHash(fileBytes);
                    break;
                case "SHA512":
                    // Create an instance of the SHA512CryptoServiceProvider class and compute the hash
                    var sha512 = new SHA512CryptoServiceProvider();
                    hash = sha512.ComputeHash(fileBytes);
                    break;
                default:
                    // Throw an exception if the specified algorithm type is not supported
                    throw new ArgumentException("Invalid algorithm type", nameof(algorithmType));
            }

            // Write the hash to a file in binary format
            using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
            {
                fs.Write(hash, 0, hash.Length);
            }

            // Return the output file path
            return (outputPath);
        }
    }
}
