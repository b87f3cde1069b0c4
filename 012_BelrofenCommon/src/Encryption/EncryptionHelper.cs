using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Belrofen.Common.Encryption
{
    /// <summary>
    /// Encryption Helper - Converters and simple comparison
    /// </summary>
    public static class EncryptionHelper
    {
        /// <summary>
        /// Convert from SecureString to String
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SecureStringToString(SecureString value)
        {
            if (value == null)
                return null;

            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                // This unmanaged Unicode copy holds the secret in clear text until the finally
                // block zeroes it.
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // Zeroes the unmanaged copy before freeing it, even if the conversion throws.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Convert from String to SecureString
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static SecureString StringToSecureString(string value)
        {
            // Empty input gives null rather than an empty SecureString, so a round trip of ""
            // comes back as null.
            if (string.IsNullOrEmpty(value))
                return null;

            SecureString secureString = new SecureString();
            foreach (char c in value)
            {
                secureString.AppendChar(c);
            }
            return secureString;
        }

        /// <summary>
        /// Are first and second the same
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="stringComparison"></param>
        /// <returns></returns>
        public static bool Equals(SecureString first, SecureString second, StringComparison stringComparison = StringComparison.InvariantCulture)
        {
            // Two nulls count as equal; exactly one null counts as unequal.
            if (first == null && second == null)
                return true;
            else if (first == null && second != null)
                return false;
            else if (first != null && second == null)
                return false;

            // Same instance, so the secrets need not be decoded into strings.
            if (ReferenceEquals(first, second))
                return true;

            string one = SecureStringToString(first);
            string two = SecureStringToString(second);
            // The default comparison is culture-invariant and case-sensitive; pass an ordinal or
            // ignore-case option to change that.
            return one.Equals(two, stringComparison);
        }

        /// <summary>
        /// Are first and second the same
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="stringComparison"></param>
        /// <returns></returns>
        public static bool Equals(SecureString first, string second, StringComparison stringComparison = StringComparison.InvariantCulture)
        {
            if (first == null && second == null)
                return true;
            else if (first == null && second != null)
                return false;
            else if (first != null && second == null)
                return false;

            // The secret is decoded into a managed string for the comparison.
            string one = SecureStringToString(first);
            return one.Equals(second, stringComparison);
        }
    }
}
