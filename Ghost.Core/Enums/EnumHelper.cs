using System;

namespace Ghost.Core.Enums
{
    public static class EnumHelper
    {
        /// <summary>
        /// Parses the name (case-insensitive) into the enum; an unknown name throws ArgumentException.
        /// </summary>
        public static T ToEnum<T>(this string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
