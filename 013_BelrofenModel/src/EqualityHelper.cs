using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Model
{
    public static class EqualityHelper
    {
        /// <summary>
        /// True when both are null or both hold equal items in the same order.
        /// </summary>
        public static bool NullableSequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null || second == null)
                return first == null && second == null;
            return first.SequenceEqual(second);
        }
    }
}
