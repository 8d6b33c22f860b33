/*
 * Checks that text and files encrypted by CryptographyHelper decrypt to the original under AESGCM
 * and TripleDES. Encryption returns the IV, which the caller must keep and pass back to decryption
 * together with the same key and algorithm name. The tests also check short TripleDES keys, a
 * wrong AES-GCM key and an unknown algorithm name.
 */
using System;
using System.IO;
using Ghost.Core.Helpers;
using Xunit;

namespace Ghost.Tests.Core
{
    public class CryptographyHelperTests
    {
        // 24+ bytes: a shorter key is zero-padded, and Mono rejects the all-zero third DES key as weak.
        private const string Key = "ghost-test-key-0123456789abcdef";

        [Theory]
        [InlineData("AESGCM")]
        [InlineData("TripleDES")]
        public void Text_RoundTrips(string algorithm)
        {
            // Encryption returns the IV beside the cipher text, and decryption needs both values.
            var (cipher, iv) = CryptographyHelper.EncryptText("Merhaba Dünya", Key, algorithm);

            Assert.Equal("Merhaba Dünya", CryptographyHelper.DecryptText(cipher, iv, Key, algorithm));
        }

        [Theory]
        [InlineData("AESGCM")]
        [InlineData("TRIPLEDES")]
        public void File_RoundTrips(string algorithm)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string plain = Path.Combine(dir, "plain.txt"), enc = Path.Combine(dir, "plain.enc"), dec = Path.Combine(dir, "plain.dec");
            // 3000 characters span many cipher blocks, and the trailing non-ASCII text checks that
            // the file's encoding survives the round trip.
            string text = new string('x', 3000) + " son satır";
            File.WriteAllText(plain, text);

            // EncryptFile returns the IV first and the written path second, and DecryptFile takes
            // the IV as its last argument.
            var (iv, encPath) = CryptographyHelper.EncryptFile(plain, enc, Key, algorithm);
            CryptographyHelper.DecryptFile(encPath, dec, Key, algorithm, iv);

            // The encrypted file must differ from the plain text, so the output is not a plain
            // copy.
            Assert.NotEqual(text, File.ReadAllText(enc));
            Assert.Equal(text, File.ReadAllText(dec));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TripleDes_KeyOfEightBytesOrFewer_RoundTrips()
        {
            // A four-byte key is still accepted for TripleDES and round-trips the text.
            var (cipher, iv) = CryptographyHelper.EncryptText("Merhaba Dünya", "kisa", "TRIPLEDES");

            Assert.Equal("Merhaba Dünya", CryptographyHelper.DecryptText(cipher, iv, "kisa", "TRIPLEDES"));
        }

        [Fact]
        public void AesGcmFile_WrongKey_ThrowsAndLeavesNoOutputFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string plain = Path.Combine(dir, "plain.txt"), enc = Path.Combine(dir, "plain.enc"), dec = Path.Combine(dir, "plain.dec");
            File.WriteAllText(plain, new string('x', 3000));

            var (iv, encPath) = CryptographyHelper.EncryptFile(plain, enc, Key, "AESGCM");

            // A different key must fail AES-GCM's authentication check and throw, rather than
            // produce wrong plain text.
            Assert.ThrowsAny<Exception>(() => CryptographyHelper.DecryptFile(encPath, dec, Key + "2", "AESGCM", iv));
            // The failed decryption must not leave a partial output file behind.
            Assert.False(File.Exists(dec));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void UnknownAlgorithm_Throws()
        {
            // The name RC4 is not one of the supported algorithms, so a plain Exception is thrown
            // with this message.
            var ex = Assert.Throws<Exception>(() => CryptographyHelper.EncryptText("x", Key, "RC4"));
            Assert.Contains("Invalid algorithm type", ex.Message);
        }
    }
}
