/*
 * Reads the first value of a named attribute from a search result entry, either as trimmed text or
 * as a Guid built from raw bytes. Both methods return null when the attribute is absent.
 */
using System;
using System.DirectoryServices.Protocols;

namespace Belrofen.UserAuth
{
    internal static class SearchResultExtensions
    {
        public static string GetStringValue(this SearchResultEntry se, string attribute)
        {
            if (se.Attributes.Contains(attribute))
            {
                if (se.Attributes[attribute].GetValues(typeof(string)) is string[] value)
                {
                    return value[0].Trim();
                }
            }

            return null;
        }

        public static Guid? GetGuidValue(this SearchResultEntry se, string attribute)
        {
            if (se.Attributes.Contains(attribute))
            {
                if (se.Attributes[attribute].GetValues(typeof(byte[])) is byte[][] value)
                {
                    // The first byte value must be 16 bytes long, otherwise the Guid constructor
                    // throws ArgumentException.
                    return new Guid(value[0]);
                }
            }

            return null;
        }
    }
}
