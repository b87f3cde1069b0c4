using System;
using System.IO;

namespace DataStores.Tests
{
    /// <summary>
    /// A temporary folder holding the test's LiteDB files, removed on dispose.
    /// </summary>
    public sealed class TempDb : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "ds-" + Guid.NewGuid().ToString("N"));

        public TempDb() => Directory.CreateDirectory(Folder);

        public string File(string name) => Path.Combine(Folder, name);

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
