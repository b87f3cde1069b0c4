/*
 * Orders strings the way a file browser does. Each string is cut into alternating runs of digits
 * and non-digits, and runs at the same position are compared in pairs. Digit runs compare by
 * integer value; other runs compare case-insensitively under the given culture. The first unequal
 * pair decides, and if every pair ties, length decides. SortDirection swaps the operands of each
 * comparison rather than negating the final result, and the generic interface forwards to the
 * object overload.
 */
using System;
 using System.Collections;
 using System.Collections.Generic;
 using System.Globalization;
 using Serilog;

 namespace Belrofen.Common
{
    // StrCmpLogicalW compatible alpha-numeric string comparer
    // http://stackoverflow.com/questions/4373304/how-to-compare-strings-in-c-sharp-as-in-windows-explorer
    public class AlphaNumericComparator : IComparer, IComparer<string>
    {
        private readonly CultureInfo _cultureInfo;
        /// <summary>
        /// Every comparison, including the length tie-break, is made with the operands swapped when
        /// this is not Ascending.
        /// </summary>
        private readonly SortDirection _direction;

        public AlphaNumericComparator(CultureInfo cultureInfo, SortDirection direction = SortDirection.Ascending)
        {
            _cultureInfo = cultureInfo;
            _direction = direction;
        }

        public int Compare(object x, object y)
        {
            // Anything that is not a string, null included, compares equal to everything.
            if (!(x is string str1))
            {
                return 0;
            }

            if (!(y is string str2))
            {
                return 0;
            }

            var len1 = str1.Length;
            var len2 = str2.Length;

            var index1 = 0;
            var index2 = 0;

            while (index1 < len1 && index2 < len2)
            {
                var char1 = str1[index1];
                var char2 = str2[index2];

                var space1 = new char[len1];
                var space1Idx = 0;

                var space2 = new char[len2];
                var space2Idx = 0;

                // Collects one run: characters are taken while their being a digit matches the
                // run's first character; the second loop does the same for the other string.
                do
                {
                    space1[space1Idx++] = char1;
                    index1++;

                    if (index1 >= len1)
                        break;

                    char1 = str1[index1];
                }
                while (char.IsDigit(char1) == char.IsDigit(space1[0]));

                do
                {
                    space2[space2Idx++] = char2;
                    index2++;

                    if (index2 >= len2)
                        break;

                    char2 = str2[index2];
                }
                while (char.IsDigit(char2) == char.IsDigit(space2[0]));

                var str1Int = new string(space1);
                var str2Int = new string(space2);

                int result;

                // Numeric order applies only when both runs are digits, so runs 2 and 10 compare
                // as 2 < 10; a digit run against text falls to the text comparison.
                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    // A failed parse, such as a run too long for int, leaves the value at 0, so
                    // that run compares as zero.
                    if (!int.TryParse(str1Int, out var thisNumericChunk))
                    {
                        Log.Debug("Unable to compare '{str1}' as an int", str1Int);
                    }

                    if (!int.TryParse(str2Int, out var thatNumericChunk))
                    {
                        Log.Debug("Unable to compare '{str2}' as an int", str2Int);
                    }

                    result = _direction == SortDirection.Ascending ? thisNumericChunk.CompareTo(thatNumericChunk) : thatNumericChunk.CompareTo(thisNumericChunk);
                }
                else
                {
                    IComparer comparer = new CaseInsensitiveComparer(_cultureInfo);

                    result = _direction == SortDirection.Ascending ? comparer.Compare(str1Int, str2Int) : comparer.Compare(str2Int, str1Int);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // All compared runs tied, so length decides: in Ascending order a string that is a
            // prefix of the other sorts first.
            return _direction == SortDirection.Ascending ? len1 - len2 : len2 - len1;
        }

        int IComparer<string>.Compare(string x, string y)
        {
            return Compare(x, y);
        }
    }
}
