using System.Security.Cryptography;

namespace Belrofen.Common
{
    public static class KeyGenerator
    {
        private const string Chars = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        /// <summary>
        /// A random key of the given length (letters and digits, from a cryptographic source).
        /// </summary>
        public static string GetUniqueKey(int length)
        {
            return RandomNumberGenerator.GetString(Chars, length);
        }
    }
}
