/*
 * Buffers device changes and room assignments in memory and writes them to the device store in
 * batches. Each public method takes the static semaphore, changes the two pending dictionaries
 * keyed by device id, and calls CheckFlush. If no timer exists, CheckFlush starts a one-shot
 * timer. Thirty seconds later Flush takes the same semaphore, writes both dictionaries to the
 * store, clears them and drops the timer, so the next change starts a new batch. Reads go straight
 * to the store, so a change that is queued but not yet flushed is not visible to them.
 */
using AutoMapper;
using Belrofen.Common;
using Belrofen.Common.Encryption;
using Belrofen.Model;
using Belrofen.Reserva.MediaAPI.DTOs;
using Serilog;

namespace Belrofen.Reserva.MediaAPI.Services
{
    public class DevicesService : IDisposable
    {
        /// <summary>
        /// The semaphore is static, so every instance of the service waits on the same lock, but
        /// each instance has its own pending dictionaries.
        /// </summary>
        private static readonly SemaphoreSlim _lock = new(1, 1);

        private readonly IDeviceDataStore _deviceData;
        private readonly ICredentialsDataStore _credentialsData;
        private readonly IMapper _mapper;
        /// <summary>
        /// Only the latest pending entry per device id is kept; a later write for the same id
        /// replaces the earlier one.
        /// </summary>
        private readonly IDictionary<string, Device> _deviceUpdates = new Dictionary<string, Device>();
        private readonly IDictionary<string, DeviceResource> _resourceUpdates = new Dictionary<string, DeviceResource>();
        private readonly TimeSpan FlushInterval = TimeSpan.FromSeconds(30);
        private Timer? _flushTimer = null;
        private bool disposedValue;

        public DevicesService(IDeviceDataStore deviceDataStore,
                              ICredentialsDataStore credentialsDataStore,
                              IMapper mapper)
        {
            _credentialsData = credentialsDataStore;
            _deviceData = deviceDataStore;
            _mapper = mapper;
        }

        public async Task Upsert(DeviceDTO device, CancellationToken token = default)
        {
            if (String.IsNullOrEmpty(device.Id))
                return;

            // LastSeen is set on the caller's DTO before the lock is taken, so the caller's object
            // is changed as well.
            device.LastSeen = DateTime.UtcNow;

            await _lock.WaitAsync(token);

            try
            {
                // QueueUpdate keeps a MAC address that is waiting to be written. For example, if
                // RegisterDevice queued MAC "AA" and this DTO has an empty MAC, the queued device
                // still has "AA".
                QueueUpdate(_mapper.Map<Device>(device));

                CheckFlush();
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task RegisterDevice(DeviceDTO device, CancellationToken token = default)
        {
            if (String.IsNullOrEmpty(device.Id))
                return;

            await _lock.WaitAsync(token);

            try
            {
                var currentValue = _deviceData.GetDevice(device.Id);

                if (currentValue != null)
                {
                    currentValue.MacAddress = device.MacAddress;
                    currentValue.LastSeen = DateTime.UtcNow;

                    // These assignments write the dictionary directly instead of calling
                    // QueueUpdate, so a registration replaces any pending entry for the device,
                    // including its MAC address.
                    _deviceUpdates[device.Id] = currentValue;
                }
                else
                { 
                    // A new device is mapped as-is from the DTO; LastSeen is not refreshed on this
                    // path.
                    _deviceUpdates[device.Id] = _mapper.Map<Device>(device);
                }

                CheckFlush();
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task<Device?> GetDevice(string serial, CancellationToken token = default)
        {
            if (String.IsNullOrEmpty(serial))
                return null;

            await _lock.WaitAsync(token);

            try
            {
                var device = _deviceData.GetDevice(serial);

                // Nothing is queued here, but the call can still start the flush timer.
                CheckFlush();

                return device;
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task<DeviceDTO?> GetDeviceAuth(string serial, CancellationToken token = default)
        {
            if (String.IsNullOrEmpty(serial))
                return null;

            await _lock.WaitAsync(token);

            try
            {
                var dbDevice = _deviceData.GetDevice(serial);

                if (dbDevice == null)
                    throw new DeviceNotFoundException("Device not found", null);

                dbDevice.LastSeen = DateTime.UtcNow;
                // The LastSeen update is queued before the credential check, so a device without
                // credentials still has its LastSeen written.
                QueueUpdate(dbDevice);

                var device = _mapper.Map<DeviceDTO>(dbDevice);

                var creds = _credentialsData.FindUserHashCredentials(serial, null)?.FirstOrDefault();

                if (creds == null)
                    throw new UnauthorizedAccessException("Device is not authorized.");

                // AuthHash is a hash of the stored password hash, not of the secret itself.
                device.AuthHash = CredentialsHelper.HashPassword(creds.PasswordHash);

                return device;
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Runs without the lock and writes directly to the credentials store. The secret is 32
        /// random bytes encoded as 44 Base64 characters. It returns the hash, and the secret is not
        /// kept.
        /// </summary>
        public string CreateCredentials(DeviceDTO device)
        {
            var secret = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
            var passwordHash = CredentialsHelper.HashPassword(secret);

            _credentialsData.AddCredentials(new Belrofen.Common.Credentials.UserHashCredentials { Username = device.Id, PasswordHash = passwordHash });

            return passwordHash;
        }

        public async Task SetCurrentResource(string deviceId, string? roomListId, string? resourceId, CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(deviceId))
                return;

            // The credential lookup runs outside the lock. A room assignment is queued only when
            // credentials exist for the device id.
            var creds = _credentialsData.FindUserHashCredentials(deviceId, null)?.FirstOrDefault();

            if (creds != null)
            {
                await _lock.WaitAsync(token);

                try
                {
                    // A null roomListId or resourceId is stored as-is.
                    _resourceUpdates[deviceId] = new DeviceResource { ResourceId = resourceId, RoomListId = roomListId };

                    CheckFlush();
                }
                finally
                {
                    _lock.Release();
                }
            }
        }

        /// <summary>
        /// Callers must hold _lock. Replaces the pending update of the device, but keeps a MAC
        /// address that is still waiting to be written.
        /// </summary>
        private void QueueUpdate(Device device)
        {
            if (string.IsNullOrEmpty(device.MacAddress) && _deviceUpdates.TryGetValue(device.Id, out var pending))
            {
                device.MacAddress = pending.MacAddress;
            }
            _deviceUpdates[device.Id] = device;
        }

        private void CheckFlush()
        {
            // Schedule a flush if no timer
            if (_flushTimer == null)
            {
                Log.Debug($"Schedule device DB flush in {FlushInterval.TotalSeconds} seconds");
                // The due time is FlushInterval and the period is infinite, so the timer fires
                // only once. Callers hold the lock, so two callers cannot both find the timer
                // null.
                _flushTimer = new Timer(Flush, null, FlushInterval, Timeout.InfiniteTimeSpan);
            }
        }

        private void Flush(object? value)
        {
            // Runs on a timer thread and blocks with Wait, because the timer callback cannot be
            // awaited.
            _lock.Wait();

            try
            {
                if (_deviceUpdates.Any())
                {
                    Log.Debug("Updating {Count} devices", _deviceUpdates.Count);
                    // If this throws, neither dictionary is cleared and the resource block is
                    // skipped. Those entries stay queued and are written only after a later call
                    // starts a new timer.
                    _deviceData.Upsert(_deviceUpdates.Values);
                    _deviceUpdates.Clear();
                }

                if (_resourceUpdates.Any())
                {
                    Log.Debug("Updating {Count} resources", _resourceUpdates.Count);
                    _deviceData.SetCurrentResource(_resourceUpdates);
                    _resourceUpdates.Clear();
                }
            }
            catch (DeviceDataStoreException devex)
            {
                Log.Error(devex, "Data store error adding/updating devices in store");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error adding/updating devices in store");
            }
            finally
            {
                // Clearing the timer here lets the next queued change schedule a new flush.
                _flushTimer!.Dispose();
                _flushTimer = null;

                _lock.Release();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the timer is disposed; Dispose does not write changes that are still
                    // queued.
                    _flushTimer?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
