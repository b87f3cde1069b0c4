/*
 * Maps devices between the store and DTOs, and ties each device to login credentials filed under
 * the device id as username. Creating credentials replaces any earlier sets for that id, and
 * deleting a device also removes them. Room summaries get their offline device counts from one
 * store query that covers every room passed in. Import and export wrap the caller's stream in a
 * reader or writer and pass it to the device import/export helpers, and disposing that reader or
 * writer also closes the stream.
 */
using System.Runtime.CompilerServices;
using AutoMapper;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Reserva.Common.ImportExport;
using Belrofen.Reserva.WebAPI.DTOs;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class DevicesService
    {
        private readonly IDeviceDataStore _deviceData;
        private readonly ICredentialsDataStore _credentialsStore;
        private readonly Reserva.Common.IRoomFacilitiesDataStore _roomData;
        private readonly IMapper _mapper;

        public DevicesService(IDeviceDataStore deviceDataStore, ICredentialsDataStore credentialsStore, Reserva.Common.IRoomFacilitiesDataStore roomDataStore, IMapper mapper)
        {
            _deviceData = deviceDataStore;
            _credentialsStore = credentialsStore;
            _roomData = roomDataStore;
            _mapper = mapper;
        }
        public IEnumerable<DeviceDTO> GetDevices(string resourceId = null)
        {
            return _mapper.Map<IEnumerable<DeviceDTO>>(_deviceData.GetDevices(resourceId));
        }

        public DeviceDTO GetDevice(string id)
        {
            return _mapper.Map<DeviceDTO>(_deviceData.GetDevice(id));
        }

        public void Upsert(DeviceDTO device)
        {
            var dev = _mapper.Map<Belrofen.Model.Device>(device);
            _deviceData.Upsert(dev);
        }

        public void DeleteDevice(string id)
        {
            // The device record goes first, then each credentials set found for the id is deleted;
            // a null result from the lookup leaves only the device deletion.
            _deviceData.DeleteDevice(id);

            if (_credentialsStore.FindUserHashCredentials(id, null) is { } credentials)
            {
                foreach (var credential in credentials)
                {
                    _credentialsStore.DeleteCredentials(credential.Id);
                }
            }
        }

        /// <summary>
        /// Each id goes through DeleteDevice, so credentials are cleared per device; an exception
        /// stops the loop with earlier ids already deleted.
        /// </summary>
        public void DeleteDevices(IEnumerable<string> deviceIds)
        {
            foreach (var deviceId in deviceIds)
            {
                DeleteDevice(deviceId);
            }
        }

        /// <summary>
        /// Queries and sets devices counts for the room summary.
        /// </summary>
        /// <param name="rooms"></param>
        /// <returns></returns>
        public IEnumerable<RoomDTO> PopulateRoomsSummary(IEnumerable<RoomDTO> rooms)
        {
            // A single query gets the offline devices for all rooms, and the loop below splits
            // them per room instead of querying each room.
            var offlineDevices = _deviceData.GetOfflineDevices(rooms.Select(x => x.Id));
            foreach (var room in rooms)
            {
                // An existing summary object is kept, so only RoomId and OfflineDevices are
                // overwritten and its other fields survive.
                if (room.RoomSummary == null)
                {
                    room.RoomSummary = new RoomSummaryDTO();
                }

                room.RoomSummary.RoomId = room.Id;
                // Matching uses ordinal, case-sensitive string equality, so three offline devices
                // with ResourceId "r1" give room "r1" a count of 3; rooms with no match get 0.
                room.RoomSummary.OfflineDevices = offlineDevices.Count(d => string.Equals(d.ResourceId, room.Id));
            }

            // The same room instances come back, changed in place.
            return rooms;
        }

        /// <summary>
        /// Sets the resource Id and save.
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="roomListId"></param>
        /// <param name="resourceId"></param>
        public void SetCurrentResource(DeviceDTO dev, string roomListId, string resourceId)
        {
            // The caller's DTO is changed before the save, so the caller sees the new room list
            // and resource too.
            dev.ResourceId = resourceId;
            dev.RoomListId = roomListId;
            Upsert(dev);
        }

        public void CreateCredentials(DeviceDTO device)
        {
            // The password is the hash of a random secret that is not kept; the device logs in with
            // the AuthHash that the media API derives from the stored hash.
            var hashPassword = Belrofen.Common.Encryption.CredentialsHelper.HashPassword(Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)));

            // Deleting the earlier sets first leaves the newly added hash as the only credentials
            // this device can use.
            if (_credentialsStore.FindUserHashCredentials(device.Id, null) is { } credentials)
            {
                foreach (var credential in credentials)
                {
                    _credentialsStore.DeleteCredentials(credential.Id);
                }
            }

            _credentialsStore.AddCredentials(new UserHashCredentials()
            {
                Username = device.Id,
                PasswordHash = hashPassword
            });
        }

        public async Task<Belrofen.Model.SyncResult> Import(Stream stream, CancellationToken token = default)
        {
            if (stream is null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Disposing the reader closes the caller's stream, so the stream can't be reused after
            // import.
            using (var reader = new StreamReader(stream))
            {
                return await DevicesImportExport.ImportDevices(reader, _deviceData, _roomData, token).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Writes devices out as CSV.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task Export(Stream stream, CancellationToken token = default)
        {
            if (stream is null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var writer = new StreamWriter(stream))
            {
                await DevicesImportExport.ExportDevices(writer, _deviceData, _roomData, token).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Generates the filename that the UI should request for device export.
        /// </summary>
        /// <returns></returns>
        public string GetFilename(TimeZoneInfo timeZone)
        {
            // DateTime.Now is local time converted into the requested zone, and a null zone keeps
            // local time; the K specifier writes an offset such as +02:00 only for a local result,
            // Z for UTC and nothing for other zones.
            var time = TimeZoneInfo.ConvertTime(DateTime.Now, timeZone ?? TimeZoneInfo.Local);
            // Colons are not allowed in Windows file names, so replace the one in the time zone offset
            var timestr = time.ToString("yyyy-MM-dd_HH.mmK").Replace(":", ".");
            return FormattableString.Invariant($"devices-export-{timestr}.csv");
        }
    }
}
