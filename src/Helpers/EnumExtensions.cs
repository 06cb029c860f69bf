using System;
using System.Linq;

namespace Template.Helpers
{
    /// <summary>
    /// Enum names kept as strings in settings and save files, read back as enum values.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Throws when the string names no value of the enum.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct, Enum
        {
            if (!value.IsEnum<T>())
                throw new ArgumentException("'" + value + "' is no " + typeof(T).Name);
            return Enum.Parse<T>(value);
        }

        public static bool IsEnum<T>(this string value) where T : struct, Enum
        {
            return value != null && Enum.GetNames(typeof(T)).Contains(value);
        }

        /// <summary>
        /// True when the string is the name of one of the given values.
        /// </summary>
        public static bool CheckEnum<T>(this string value, T[] values) where T : struct, Enum
        {
            return values.Any(item => item.ToString() == value);
        }
    }
}
