/*
 * Checks two shared helpers against real resources in temporary places. The file store test
 * writes, reads and deletes one file in a fresh temp folder and removes the folder afterwards. The
 * mutex test uses a named system mutex with a fresh id and counts in `ran` how many actions have
 * run. It checks release after an awaiting action, after a throwing action, and after an earlier
 * owner thread ended while holding the mutex.
 */
using Belrofen.Model.Configuration;

namespace Belrofen.Common.Tests
{
    public class FileStoreAndMutexTests
    {
        [Fact]
        public async Task FileStore_StoresFilesInItsFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "filestore-" + Guid.NewGuid());
            try
            {
                // The folder does not exist yet; the first AddFile below creates the subfolders it
                // needs.
                IFileStore store = new FileStore.FileStore(new DataStore { DataStoreType = DataStoreType.FileStore, DataStoreName = folder });
                // The leading "$/" stands for the store's root, so the rest of the key becomes a
                // relative path under the folder, as the File.Exists check below confirms.
                const string logo = "$/themeSettings/logos/t1.png";

                await store.AddFile(logo, new MemoryStream(new byte[] { 1, 2, 3 }));
                Assert.True(store.Exists(logo));
                Assert.True(File.Exists(Path.Combine(folder, "themeSettings", "logos", "t1.png")));

                var read = new MemoryStream();
                // GetFile copies the content into the given stream and returns only the last path
                // segment as the name.
                Assert.Equal("t1.png", await store.GetFile(logo, read));
                Assert.Equal(new byte[] { 1, 2, 3 }, read.ToArray());

                store.DeleteFile(logo);
                Assert.False(store.Exists(logo));
                // Once the file is deleted, reading it throws rather than returning an empty
                // stream.
                await Assert.ThrowsAsync<FileNotFoundException>(() => store.GetFile(logo, new MemoryStream()));
            }
            finally
            {
                // Guarded because a failure before the first AddFile leaves no folder to delete.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public async Task AppMutex_RunsAnAsyncActionAndReleases()
        {
            var id = "common-tests-" + Guid.NewGuid();
            var ran = 0;

            // The worker passes an action that awaits: it resumes on another thread.
            await AppMutex.Initialise(id, async () =>
            {
                // The delay and yield make the action finish on a different thread from the one
                // that started it. The next start succeeding at once shows the mutex was released
                // anyway.
                await Task.Delay(20);
                await Task.Yield();
                ran++;
            });

            // Released: a second start gets the mutex at once.
            await AppMutex.Initialise(id, () => { ran++; return Task.CompletedTask; });
            Assert.Equal(2, ran);

            // The action's exception reaches the caller and `ran` is not incremented. The next
            // start still runs, so a failed action does not leave the mutex held.
            await Assert.ThrowsAsync<InvalidOperationException>(() => AppMutex.Initialise(id, () => throw new InvalidOperationException()));
            await AppMutex.Initialise(id, () => { ran++; return Task.CompletedTask; });
            Assert.Equal(3, ran);

            // An earlier owner ends without releasing: the next start fails, the one after it runs.
            Exception StartOnOwnThread()
            {
                Exception error = null;
                // Each start runs on its own short-lived thread, and the result is the caught
                // exception, or null on success.
                var thread = new Thread(() =>
                {
                    try { AppMutex.Initialise(id, () => { ran++; return Task.CompletedTask; }).GetAwaiter().GetResult(); }
                    catch (Exception ex) { error = ex; }
                });
                thread.Start();
                thread.Join();
                return error;
            }
            var owner = new Mutex(false, @"Global\" + id);
            // The thread takes the mutex and ends without releasing it, which leaves the mutex
            // abandoned.
            var ownerThread = new Thread(() => owner.WaitOne());
            ownerThread.Start();
            ownerThread.Join();
            Assert.IsType<ApplicationException>(StartOnOwnThread());
            Assert.Null(StartOnOwnThread());
            // Four, because the start that saw the abandoned mutex ran nothing.
            Assert.Equal(4, ran);
            // Keeps the owner's handle from being collected while the two starts above run.
            GC.KeepAlive(owner);
        }
    }
}
