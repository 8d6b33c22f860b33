using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ghost
{
    /// <summary>
    /// Small helpers reachable from every Ghost.* namespace.
    /// </summary>
    public static class Extensions
    {
        public static string GetMachineName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// Lower-case ASCII slug with '_' between words: "Şirket Adı A.Ş." gives "sirket_adi_a_s".
        /// </summary>
        public static string GenerateUnderScoreSlug(this string value)
        {
            var sb = new StringBuilder();
            foreach (char c in value.ToLowerInvariant())
            {
                char ch = ToAscii(c);
                if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                    sb.Append(ch);
                else if (sb.Length > 0 && sb[sb.Length - 1] != '_')
                    sb.Append('_');
            }
            return sb.ToString().TrimEnd('_');
        }

        /// <summary>
        /// True when the text contains any of the values (ordinal); a null text gives false.
        /// </summary>
        public static bool ContainsAny(this string value, List<string> values)
        {
            return value != null && values.Any(v => value.Contains(v));
        }

        private static char ToAscii(char c)
        {
            switch (c)
            {
                case 'ç': return 'c';
                case 'ğ': return 'g';
                case 'ı': return 'i';
                case 'ö': return 'o';
                case 'ş': return 's';
                case 'ü': return 'u';
                default: return c;
            }
        }
    }
}

namespace Ghost.Core.Extensions
{
    /// <summary>
    /// List-style ForEach for any sequence.
    /// </summary>
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
