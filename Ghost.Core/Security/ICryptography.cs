namespace Ghost.Core.Security
{
    /// <summary>
    /// Symmetric encryption of texts with the application's key.
    /// </summary>
    public interface ICryptography
    {
        /// <summary>
        /// Encrypts the text; the result is a Base64 string.
        /// </summary>
        string Encrypt(string text);

        /// <summary>
        /// Decrypts a text made by Encrypt.
        /// </summary>
        string Decrypt(string text);
    }
}
