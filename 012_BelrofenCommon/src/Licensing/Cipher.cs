using System;
using System.Security.Cryptography;
using System.Text;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Scrambles activation-code bytes with a fixed SHA-256 key stream (XOR), so a code is not
    /// readable as plain Base32. The same call reverses it; the length is kept.
    /// </summary>
    public static class Cipher
    {
        private static readonly byte[] Seed = Encoding.UTF8.GetBytes("Belrofen.Common.Licensing.Cipher");

        public static byte[] encrypt(byte[] data) => Transform(data);

        public static byte[] decrypt(byte[] data) => Transform(data);

        private static byte[] Transform(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            var output = new byte[data.Length];
            var block = new byte[Seed.Length + sizeof(int)];
            Seed.CopyTo(block, 0);
            byte[] stream = null;
            for (var i = 0; i < data.Length; i++)
            {
                if (i % 32 == 0)
                {
                    BitConverter.GetBytes(i / 32).CopyTo(block, Seed.Length);
                    stream = SHA256.HashData(block);
                }
                output[i] = (byte)(data[i] ^ stream[i % 32]);
            }
            return output;
        }
    }
}
