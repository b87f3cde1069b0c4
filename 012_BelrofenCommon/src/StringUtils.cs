using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Belrofen.Common
{
    public static class StringUtils
    {
        /// <summary>
        /// Splits on the separator into at most count parts, trims them and drops empty ones.
        /// </summary>
        public static IEnumerable<string> SplitAndTrim(this string value, char separator, int count = int.MaxValue)
        {
            if (value == null)
            {
                return Enumerable.Empty<string>();
            }

            return value.Split(separator, count, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Trims each value and drops null or empty ones.
        /// </summary>
        public static IEnumerable<string> TrimAndRemoveEmpty(IEnumerable<string> values)
        {
            return (values ?? Enumerable.Empty<string>())
                .Select(v => v?.Trim())
                .Where(v => !string.IsNullOrEmpty(v))
                .ToList();
        }

        public static string RemoveWhiteSpace(this string value)
        {
            return value == null ? null : new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Lower-cases the first character: "AirConditioner" gives "airConditioner".
        /// </summary>
        public static string CamelCaseString(this string value)
        {
            if (string.IsNullOrEmpty(value) || char.IsLower(value[0]))
            {
                return value;
            }

            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// At most maxLength characters of the value (null stays null).
        /// </summary>
        public static string TruncateString(this string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text (32 characters); null gives the hash of "".
        /// </summary>
        public static string GetMd5Hash(this string value)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (list is List<T> concrete)
            {
                concrete.AddRange(items);
                return;
            }

            foreach (var item in items)
            {
                list.Add(item);
            }
        }
    }
}
