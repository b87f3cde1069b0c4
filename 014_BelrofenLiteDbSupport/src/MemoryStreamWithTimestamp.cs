using System;
using System.IO;

namespace Belrofen.LiteDbSupport
{
    /// <summary>
    /// Memory stream for an in-memory LiteDB database that records when it was last written, so
    /// the store can report a last-update time as it does from the file's write time.
    /// </summary>
    public class MemoryStreamWithTimestamp : MemoryStream
    {
        public DateTime LastModifiedUtc { get; private set; } = DateTime.UtcNow;

        public override void Write(byte[] buffer, int offset, int count)
        {
            base.Write(buffer, offset, count);
            LastModifiedUtc = DateTime.UtcNow;
        }

        public override void Write(ReadOnlySpan<byte> buffer)
        {
            base.Write(buffer);
            LastModifiedUtc = DateTime.UtcNow;
        }

        public override void WriteByte(byte value)
        {
            base.WriteByte(value);
            LastModifiedUtc = DateTime.UtcNow;
        }

        public override void SetLength(long value)
        {
            base.SetLength(value);
            LastModifiedUtc = DateTime.UtcNow;
        }
    }
}
