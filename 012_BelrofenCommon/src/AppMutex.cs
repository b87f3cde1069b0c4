using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Belrofen.Common
{
    public static class AppMutex
    {
        private static readonly TimeSpan StartupTimeout = TimeSpan.FromMinutes(5);

        public static Task Initialise(string id, Func<Task> action)
        {
            // The Global\ prefix makes the mutex visible across sessions, so services that share
            // an id initialise one at a time.
            using var mutex = new Mutex(false, @"Global\" + id);
            try
            {
                // Waits up to five minutes for whichever service holds the mutex.
                if (!mutex.WaitOne(StartupTimeout))
                {
                    var msg = "Timeout waiting for other service(s) to initialise on startup";
                    Log.Error(msg);
                    throw new ApplicationException(msg);
                }

                try
                {
                    Log.Information("Initialise start");

                    // A mutex belongs to the thread that took it, so the action runs to its end on
                    // this thread: after an await the release could run on another thread and
                    // throw.
                    action().GetAwaiter().GetResult();

                    Log.Information("Initialise end");
                }
                finally
                {
                    // Released even if the action throws, so the next waiting service can go
                    // ahead.
                    mutex.ReleaseMutex();
                }
            }
            catch (AbandonedMutexException ex)
            {
                // WaitOne throws this when the last owner ended without releasing; this call then
                // owns the mutex, so it releases it for the next start, and startup is failed.
                mutex.ReleaseMutex();
                Log.Error(ex, "Abandoned Mutex on application initialise. Please restart service.");
                throw new ApplicationException("Abandoned Mutex on application initialise", ex);
            }
            return Task.CompletedTask;
        }
    }
}
