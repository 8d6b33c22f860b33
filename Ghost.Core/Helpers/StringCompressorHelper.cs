using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Ghost.Core.Helpers
{
    /// <summary>
    /// Shortens long texts (e.g. the permission list kept in a cookie).
    /// </summary>
    public static class StringCompressorHelper
    {
        /// <summary>
        /// GZip-compresses the UTF-8 text and returns it as Base64.
        /// </summary>
        public static string CompressString(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
