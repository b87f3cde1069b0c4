using System;
using System.Security.Cryptography;
using System.Text;

namespace Belrofen.Common.Encryption
{
    /// <summary>
    /// Salted password hashes (PBKDF2-SHA256): iterations (4 bytes, big-endian), salt and hash in one
    /// Base64 string. It must be Base64 as a whole: the media API's device login decodes the
    /// device's AuthHash (a hash of a stored hash) from Base64 before verifying it.
    /// </summary>
    public static class CredentialsHelper
    {
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private const int Iterations = 100000;

        public static string HashPassword(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            var hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, HashSize);
            var blob = new byte[4 + SaltSize + HashSize];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(blob, Iterations);
            salt.CopyTo(blob, 4);
            hash.CopyTo(blob, 4 + SaltSize);
            return Convert.ToBase64String(blob);
        }

        /// <summary>
        /// True when the password gives the stored hash; false for another password or a hash not
        /// made by HashPassword.
        /// </summary>
        public static bool VerifyHashedPassword(string hashedPassword, string password)
        {
            if (string.IsNullOrEmpty(hashedPassword) || password == null)
            {
                return false;
            }

            try
            {
                var blob = Convert.FromBase64String(hashedPassword);
                var iterations = blob.Length > 4 + SaltSize ? System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(blob) : 0;
                if (iterations <= 0)
                {
                    return false;
                }
                var salt = blob.AsSpan(4, SaltSize).ToArray();
                var expected = blob.AsSpan(4 + SaltSize).ToArray();
                var actual = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, iterations, HashAlgorithmName.SHA256, expected.Length);
                return CryptographicOperations.FixedTimeEquals(actual, expected);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
