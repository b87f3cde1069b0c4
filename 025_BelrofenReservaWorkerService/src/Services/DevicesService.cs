using Belrofen.Common;
using Serilog;

namespace Belrofen.Reserva.WorkerService.Services
{
    /// <summary>
    /// Handles tasks relating to device management
    /// </summary>
    public class DevicesService
    {
        private readonly IDeviceDataStore _deviceDataStore;

        public DevicesService(IDeviceDataStore deviceDataStore)
        {
            _deviceDataStore = deviceDataStore;
        }

        /// <summary>
        /// Tidies any stale device connections
        /// </summary>
        public void Tidy()
        {
            Log.Information("Clearing stale devices");
            _deviceDataStore.Tidy();
        }
    }
}
