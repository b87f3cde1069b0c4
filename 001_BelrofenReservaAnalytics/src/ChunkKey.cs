using System;
using System.Collections.Generic;

namespace Belrofen.Reserva.Analytics
{
    /// <summary>
    /// Immutable pair of start and length, both set only by the constructor.
    /// </summary>
    internal struct ChunkKey
    {
        public ChunkKey(long start, long duration)
        {
            Start = start;
            Duration = duration;
        }

        public long Start { get; }
        public long Duration { get; }
    }

    internal class ChunkKeyComparer : IComparer<ChunkKey>
    {
        /// <summary>
        /// Orders keys by Start first and uses Duration only to break ties, so (5,10) sorts before
        /// (5,20), which sorts before (6,1).
        /// </summary>
        public int Compare(ChunkKey x, ChunkKey y)
        {
            int compare = x.Start.CompareTo(y.Start);
            if (compare != 0)
                return compare;
            return x.Duration.CompareTo(y.Duration);
        }
    }
}
