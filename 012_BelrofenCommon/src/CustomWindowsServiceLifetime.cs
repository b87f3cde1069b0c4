/*
 * Windows service lifetime that reads the shared ProgramBase.RestartAftershutdown flag on stop.
 * When the flag is set, it ends the process with a restart exit code instead of running the normal
 * stop sequence.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Serilog;

namespace Belrofen.Common
{
    public class CustomWindowsServiceLifetime : WindowsServiceLifetime
    {
        private const int ERROR_RESTART_APPLICATION = 1467;

        public CustomWindowsServiceLifetime(
            IHostEnvironment environment,
            IHostApplicationLifetime applicationLifetime,
            ILoggerFactory loggerFactory,
            IOptions<HostOptions> optionsAccessor)
            : base(environment, applicationLifetime, loggerFactory, optionsAccessor)
        {
            Log.Debug("CustomWindowsServiceLifetime created");
        }

        protected override void OnStop()
        {
            if (ProgramBase.RestartAftershutdown)
            {
                Log.Information("Exiting with code ERROR_RESTART_APPLICATION. Expecting service control manager to restart.");
                ProgramBase.RestartAftershutdown = false;
                // Exit ends the process here, so base.OnStop is not run on this path and the
                // process exit code is 1467.
                System.Environment.Exit(ERROR_RESTART_APPLICATION);
            }
            else
            {
                base.OnStop();
            }
        }
    }
}
