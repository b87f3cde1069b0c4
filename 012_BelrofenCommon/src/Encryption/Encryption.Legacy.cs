using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Belrofen.Common.Encryption;
using Serilog;

namespace Belrofen.Common.Encryption
{
    /// <summary>
    /// There are some encrypted secure strings stored in the database from version 1 which haven't been reconverted
    /// These use the DATA key below so we need to continue to support the decryption of them.
    /// </summary>
    internal static class LegacyEncryption
    {
        /// <summary>
        /// DATA (key values placeholder)
        /// </summary>
        static readonly int[] DATA = new int[256];

        /// <summary>
        /// Encrypt SecureString
        /// Not actually Encrypted but imperceivable
        /// </summary>
        /// <param name="secureString"></param>
        /// <returns></returns>
        public static string EncryptSecureString(SecureString secureString)
        {
            // The secret passes through a plain managed string on its way into the legacy
            // encoding.
            return Encrypt(EncryptionHelper.SecureStringToString(secureString));
        }

        /// <summary>
        /// Decrypt to SecureString
        /// Not actually Decrypted but imperceivable
        /// </summary>
        /// <param name="encrypt"></param>
        /// <returns></returns>
        public static SecureString DecryptToSecureString(string encrypt)
        {
            return EncryptionHelper.StringToSecureString(Decrypt(encrypt));
        }

        /// <summary>
        /// Encrypt
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Encrypt(string value)
        {
            // Null and empty input both give null, so Encrypt never emits the one-byte form that
            // Decrypt maps back to an empty string.
            if (string.IsNullOrEmpty(value))
                return null;

            string encryptedReturn = string.Empty;

            try
            {
                // Output is Base32 text of the buffer from the byte overload: an offset byte, then
                // the XORed payload.
                encryptedReturn = Base32.ToBase32String(Encrypt(new UTF8Encoding().GetBytes(value)));
          }
            catch (OverflowException ex)
            {
                Log.Error(ex, "Unable to encrypt content");
            }
            catch (DecoderFallbackException defex)
            {
                Log.Error(defex, "Unable to encrypt content");
            }

            return encryptedReturn;
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        /// <param name="encryptedValue"></param>
        /// <returns></returns>
        public static string Decrypt(string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue))
                return null;

            string decryptedValue = string.Empty;

            try
            {
                // Any exception other than these two propagates to the caller.
                byte[] input_values = Decrypt(Base32.FromBase32String(encryptedValue));
                decryptedValue = new UTF8Encoding().GetString(input_values);
                // A one-byte payload decodes to a single zero byte; this turns it back into an
                // empty string.
                if (decryptedValue == "\0")
                    decryptedValue = "";
            }
            catch (OverflowException ex)
            {
                Log.Error(ex, "Unable to decrypt content");
            }
            catch (DecoderFallbackException defex)
            {
                Log.Error(defex, "Unable to decrypt content");
            }

            return decryptedValue;
        }

        /// <summary>
        /// Encrypt the input bytes
        /// </summary>
        /// <param name="input_values"></param>
        /// <returns></returns>
        static byte[] Encrypt(byte[] input_values)
        {
            // The random start position is stored in byte 0, so DATA must keep exactly 256 entries
            // for it to fit in a byte.
            int offset = RandomNumberGenerator.GetInt32(DATA.Length);
            byte[] encrypted_values = new byte[input_values.Length + 1];
            int i = 1;
            int offset_next = offset;

            foreach (byte b in input_values)
            {
                // Each input byte is XORed with DATA, walking forward from the offset and wrapping
                // at the end. For example, an offset of 255 uses DATA[255], then DATA[0] for the
                // next byte.
                int ec = b ^ DATA[offset_next];
                // Convert.ToByte throws OverflowException if a DATA entry pushes the result
                // outside 0..255; the string overload catches this.
                encrypted_values[i++] = Convert.ToByte(ec);

                offset_next++;

                if (offset_next == DATA.Length)
                    offset_next = 0;
            }

            encrypted_values[0] = Convert.ToByte(offset);
            return encrypted_values;
        }

        /// <summary>
        /// Decrypt the input bytes
        /// </summary>
        /// <param name="input_values"></param>
        /// <returns></returns>
        static byte[] Decrypt(byte[] input_values)
        {
            // Only the offset byte is present, so the result is a single zero byte that the caller
            // turns into "".
            if (input_values.Length == 1)
                return new byte[1];

            byte[] decrypted_values = null;

            if (input_values.Length > 1)
            {
                // Walks DATA from the stored offset with the same wraparound as Encrypt, so the
                // XOR is reversed byte for byte.
                int offset = input_values[0];
                decrypted_values = new byte[input_values.Length - 1];

                for (int i = 1; i < input_values.Length; i++)
                {
                    int ec = Convert.ToInt16(input_values[i]) ^ DATA[offset];
                    decrypted_values[i-1] = Convert.ToByte(ec);

                    offset++;

                    if (offset == DATA.Length)
                        offset = 0;
                }
            }

            return decrypted_values;
        }
    }
}
