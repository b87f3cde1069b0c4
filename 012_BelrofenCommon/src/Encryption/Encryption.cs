using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Serilog;

namespace Belrofen.Common.Encryption
{
    /// <summary>
    /// Encrypts the secrets kept in stored credentials (AES-GCM). The key is one file in the app
    /// data folder, made by whichever program needs it first, so all programs sharing the folder
    /// read each other's secrets. Values written without the prefix are legacy ones and are read
    /// with LegacyEncryption.
    /// </summary>
    public static class Encryption
    {
        private const string Prefix = "v2:";
        private const string KeyFileName = "encryption.key";
        private const int KeySize = 32;
        private const int NonceSize = 12;
        private const int TagSize = 16;

        private static readonly object _lock = new object();
        private static byte[] _key;

        /// <summary>
        /// Encrypts the text; null or empty gives null.
        /// </summary>
        public static string EncryptString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            var plain = Encoding.UTF8.GetBytes(value);
            var nonce = RandomNumberGenerator.GetBytes(NonceSize);
            var cipher = new byte[plain.Length];
            var tag = new byte[TagSize];
            using (var aes = new AesGcm(GetKey(), TagSize))
            {
                aes.Encrypt(nonce, plain, cipher, tag);
            }

            var output = new byte[NonceSize + TagSize + cipher.Length];
            nonce.CopyTo(output, 0);
            tag.CopyTo(output, NonceSize);
            cipher.CopyTo(output, NonceSize + TagSize);
            return Prefix + Convert.ToBase64String(output);
        }

        /// <summary>
        /// Decrypts a value from EncryptString (or a legacy value); null or empty gives null, and
        /// a value that can't be decrypted gives null.
        /// </summary>
        public static string DecryptToString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            if (!value.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return LegacyEncryption.Decrypt(value);
            }

            try
            {
                var input = Convert.FromBase64String(value.Substring(Prefix.Length));
                if (input.Length < NonceSize + TagSize)
                {
                    return null;
                }

                var cipher = input.AsSpan(NonceSize + TagSize);
                var plain = new byte[cipher.Length];
                using (var aes = new AesGcm(GetKey(), TagSize))
                {
                    aes.Decrypt(input.AsSpan(0, NonceSize), cipher, input.AsSpan(NonceSize, TagSize), plain);
                }
                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                Log.Error(e, "Unable to decrypt content");
                return null;
            }
        }

        private static byte[] GetKey()
        {
            lock (_lock)
            {
                if (_key != null)
                {
                    return _key;
                }

                // Read once: the app data folder does not change while the program runs.
                var keyFile = Path.Combine(ProgramBase.Config?["appDataPath"] ?? Directory.GetCurrentDirectory(), KeyFileName);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(keyFile)));
                try
                {
                    // CreateNew: when two programs start together only one key is written.
                    using var fs = new FileStream(keyFile, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                    var key = RandomNumberGenerator.GetBytes(KeySize);
                    fs.Write(key, 0, key.Length);
                    Log.Information("Created encryption key file {KeyFile}", keyFile);
                }
                catch (IOException) when (File.Exists(keyFile))
                {
                    // Made by another program.
                }

                var stored = ReadKey(keyFile);
                if (stored.Length != KeySize)
                {
                    throw new CryptographicException("Invalid encryption key file: " + keyFile);
                }
                _key = stored;
                return _key;
            }
        }

        private static byte[] ReadKey(string keyFile)
        {
            // The other program may still be writing it.
            for (var attempt = 0; ; attempt++)
            {
                var bytes = File.ReadAllBytes(keyFile);
                if (bytes.Length == KeySize || attempt >= 20)
                {
                    return bytes;
                }
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
