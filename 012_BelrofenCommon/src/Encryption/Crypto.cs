using System;
using System.Security.Cryptography;
using System.Text;

namespace Belrofen.Common.Encryption
{
    public static class Crypto
    {
        /// <summary>
        /// Hex SHA-256 of the parts (each ended by a 0 character, so ("ab","c") and ("a","bc")
        /// differ): a stable id made from other ids.
        /// </summary>
        public static string Hash256(params string[] parts)
        {
            var text = new StringBuilder();
            foreach (var part in parts)
            {
                text.Append(part).Append('\0');
            }
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text.ToString()))).ToLowerInvariant();
        }
    }
}
