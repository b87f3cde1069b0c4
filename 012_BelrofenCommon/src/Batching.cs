/*
 * Splits a sequence lazily into lists of batchSize items, the last one holding any remainder.
 */
using System.Collections.Generic;

namespace Belrofen.Common
{
    public static class Batching
    {
        public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> collection, int batchSize)
        {
            var nextbatch = new List<T>(batchSize);
            foreach (T item in collection)
            {
                nextbatch.Add(item);
                if (nextbatch.Count == batchSize)
                {
                    yield return nextbatch;
                    // A new list per batch, since the yielded one stays with the caller.
                    nextbatch = new List<T>(batchSize);
                }
            }

            if (nextbatch.Count > 0)
                yield return nextbatch;
        }
    }
}
