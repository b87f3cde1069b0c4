using System;
using System.Linq;
using System.Text;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Text forms of licence data: Base32 (Belrofen.Common.Base32) shown in dash-separated groups
    /// of five characters.
    /// </summary>
    public static class LicensingConversions
    {
        private const int GroupSize = 5;
        private const char GroupSeparator = '-';

        public static string convertToBase32(byte[] bytes)
        {
            return bytes == null ? null : Base32.ToBase32String(bytes);
        }

        /// <summary>
        /// The bytes of a Base32 text, or null when the text is not a valid encoding.
        /// </summary>
        public static byte[] convertFromBase32(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length < 2)
            {
                return null;
            }

            try
            {
                var upper = text.ToUpperInvariant();
                var bytes = Base32.FromBase32String(upper);
                // Only a text that encodes back to itself is valid (no foreign characters or
                // stray bits).
                return Base32.ToBase32String(bytes) == upper ? bytes : null;
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// "ABCDEFGHIJKL" gives "ABCDE-FGHIJ-KL".
        /// </summary>
        public static string format(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var sb = new StringBuilder();
            for (var i = 0; i < text.Length; i += GroupSize)
            {
                if (i > 0)
                {
                    sb.Append(GroupSeparator);
                }
                sb.Append(text, i, Math.Min(GroupSize, text.Length - i));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes separators and white space and upper-cases the text.
        /// </summary>
        public static string unformat(string text)
        {
            if (text == null)
            {
                return null;
            }

            return new string(text.Where(c => c != GroupSeparator && !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }

        public static byte[] unformatBytes(string text)
        {
            return convertFromBase32(unformat(text));
        }
    }
}
