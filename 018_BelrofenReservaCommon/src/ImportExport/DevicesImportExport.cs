/*
 * Imports and exports device records as CSV with the columns serial, type, ip_address,
 * mac_address, room_list and resource, translating room-list and room names to and from the
 * store's ids. Import parses and resolves every row before it writes to the device store, so a bad
 * row stops the import before any row is saved. Export walks the stored devices and reverses the
 * mapping. Failures from CSV handling, lookups and the data stores surface mostly as
 * ImportDevicesException or ExportDevicesException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Model.RoomFacilities;
using Serilog;

namespace Belrofen.Reserva.Common.ImportExport
{
    public static class DevicesImportExport
    {
        /// <summary>
        /// Counts a row as Added when its serial is not in the store and as Updated when it is.
        /// Each row is checked against the store, not against earlier rows, so a new serial that
        /// appears twice lands in the add list twice.
        /// </summary>
        public static async Task<SyncResult> ImportDevices(
            TextReader importFileReader,
            IDeviceDataStore devicesData,
            IRoomFacilitiesDataStore roomData,
            CancellationToken token = new CancellationToken())
        {

            try
            {
                // Trim strips the whitespace around fields. MissingFieldFound turns absent columns
                // into this module's own exceptions, raised from inside GetRecord.
                var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    TrimOptions = TrimOptions.Trim,
                    MissingFieldFound = args =>
                    {
                        if (args.Index == 0) // 0 is always a missing header
                        {
                            throw new ImportDeviceInvalidHeaderException(
                                $"Invalid or missing header. Expecting '{nameof(ImportExportDevice.serial)}', '{nameof(ImportExportDevice.type)}', '{nameof(ImportExportDevice.ip_address)}', '{nameof(ImportExportDevice.mac_address)}', '{nameof(ImportExportDevice.room_list)}', '{nameof(ImportExportDevice.resource)}'");
                        }
                        else
                        {
                            // A short data row comes without HeaderNames, so the header at that index is named.
                            throw new ImportDevicesException(
                                $"Missing field(s) ['{string.Join("', '", args.HeaderNames ?? new[] { args.Context.Reader.HeaderRecord[args.Index] })}'] at index '{args.Index}'");
                        }
                    }
                };

                var addList = new List<Device>();
                var updateList = new List<Device>();
                // The CsvReader wraps the caller's TextReader and is disposed when the method
                // exits.
                using var csv = new CsvReader(importFileReader, csvConfig);

                // The first row must be the header. ReadAsync loads it and ReadHeader registers
                // its names, so GetRecord maps columns by name rather than by position.
                _ = await csv.ReadAsync().ConfigureAwait(false);
                csv.ReadHeader();
                while (await csv.ReadAsync().ConfigureAwait(false))
                {
                    // Cancellation is checked once per row, before any store write, so a cancelled
                    // import saves nothing.
                    token.ThrowIfCancellationRequested();

                    ImportExportDevice importDeviceRecord;
                    try
                    {
                        importDeviceRecord = csv.GetRecord<ImportExportDevice>();
                    }
                    catch (CsvHelperException ex)
                    {
                        Log.Debug(ex, "Error importing CSV");
                        // An ImportDevicesException thrown by the MissingFieldFound handler
                        // arrives wrapped. It is rethrown as-is so its missing-field message
                        // reaches the caller, and any other CsvHelper error is rewrapped.
                        if (ex.InnerException is ImportDevicesException exception)
                        {
                            throw exception;
                        }

                        throw new ImportDevicesException("CSV exception: " + ex.Message, ex);
                    }

                    // Both ids stay null when room_list is blank, and a resource given without a
                    // room_list is rejected below.
                    string? roomListId = null, resourceId = null;

                    if (!string.IsNullOrEmpty(importDeviceRecord.room_list))
                    {
                        IEnumerable<Room>? rooms = null;

                        // The prefix check is case-sensitive. "TAG:Floor2" finds the tag named
                        // "Floor2", stores its id as RoomListId and draws candidate rooms from
                        // that tag, while "tag:Floor2" falls through to the group path as a group
                        // name.
                        if (importDeviceRecord.room_list.StartsWith("TAG:"))
                        {
                            var tagName = importDeviceRecord.room_list.Substring(4);
                            roomListId = roomData.FindTagByName(tagName)?.Id;
                            if (roomListId == null)
                                throw new ItemNotFoundException(
                                    "Could not find matching tag for room_list value: " +
                                    importDeviceRecord.room_list);
                            // Rooms carry tag names, not tag ids.
                            rooms = roomData.GetRooms(
                                tag: tagName);
                        }
                        else
                        {
                            // Any other value names a group, with an optional "GROUP:" prefix
                            // stripped, so "GROUP:Sales" and "Sales" both look up "Sales".
                            // Candidate rooms come from that group with childGroups set.
                            var groupName = importDeviceRecord.room_list;
                            if (importDeviceRecord.room_list.StartsWith("GROUP:"))
                            {
                                groupName = importDeviceRecord.room_list.Substring(6);
                            }

                            roomListId = roomData.FindGroupByName(groupName)?.Id;
                            if (roomListId == null)
                                throw new ItemNotFoundException("Could not find matching group for room_list value: " +
                                                                importDeviceRecord.room_list);
                            rooms = roomData.GetRooms(
                                parentGroupId: roomListId,
                                childGroups: true);
                        }

                        // look up room, if specified
                        if (!string.IsNullOrEmpty(importDeviceRecord.resource) && rooms != null)
                        {
                            // Picks the first room whose Alias or Name equals the resource value,
                            // ignoring case.
                            var room = rooms.FirstOrDefault(r => (r.Alias != null && r.Alias.Equals(importDeviceRecord.resource, StringComparison.InvariantCultureIgnoreCase)) || r.Name.Equals(importDeviceRecord.resource, StringComparison.InvariantCultureIgnoreCase));
                            if (room == null)
                                throw new ItemNotFoundException("Could not find matching room for resource value: " +
                                                                importDeviceRecord.resource);
                            resourceId = room.Id;
                        }
                    }
                    else if (!string.IsNullOrEmpty(importDeviceRecord.resource))
                    {
                        // This ArgumentException is caught below and rewrapped as an
                        // ImportDevicesException.
                        throw new ArgumentException("resource specified without room_list: " + importDeviceRecord.resource);
                    }


                    // The serial becomes the device Id, which is the key for deciding between
                    // update and add.
                    var importDevice = new Device
                    {
                        Id = importDeviceRecord.serial,
                        Type = importDeviceRecord.type,
                        IpAddress = importDeviceRecord.ip_address,
                        MacAddress = importDeviceRecord.mac_address,
                        RoomListId = roomListId,
                        ResourceId = resourceId
                    };
                    var currentDevice = devicesData.GetDevice(importDevice.Id);
                    if (currentDevice != null)
                    {
                        if (!string.IsNullOrEmpty(importDevice.Type))
                            currentDevice.Type = importDevice.Type;

                        if (!string.IsNullOrEmpty(importDevice.IpAddress))
                            currentDevice.IpAddress = importDevice.IpAddress;

                        if (!string.IsNullOrEmpty(importDevice.MacAddress))
                            currentDevice.MacAddress = importDevice.MacAddress;

                        if (!string.IsNullOrEmpty(importDevice.RoomListId))
                            currentDevice.RoomListId = importDevice.RoomListId;

                        if (!string.IsNullOrEmpty(importDevice.ResourceId))
                            currentDevice.ResourceId = importDevice.ResourceId;

                        updateList.Add(currentDevice);
                    }
                    else
                    {
                        addList.Add(importDevice);
                    }
                }

                // Adds and updates go to the store in separate Upsert calls, and an empty list is
                // skipped.
                if (addList.Count > 0)
                    devicesData.Upsert(addList);

                if (updateList.Count > 0)
                    devicesData.Upsert(updateList);

                return new SyncResult
                {
                    Success = true,
                    Added = addList.Count,
                    Updated = updateList.Count,
                    SyncTime = DateTime.UtcNow
                };
            }
            catch (ArgumentException ex)
            {
                Log.Debug(ex, "Error importing CSV");
                // Lookup, argument and store failures are rewrapped as "Error importing CSV",
                // while CSV parsing failures below read "Error parsing CSV".
                throw new ImportDevicesException("Error importing CSV: " + ex.Message, ex);
            }
            catch (ItemNotFoundException ex)
            {
                Log.Debug(ex, "Error importing CSV");
                throw new ImportDevicesException("Error importing CSV: " + ex.Message, ex);
            }
            catch (RoomFacilitiesDataStoreException ex)
            {
                Log.Debug(ex, "Error importing CSV");
                throw new ImportDevicesException("Error importing CSV: " + ex.Message, ex);
            }
            catch (DeviceDataStoreException ex)
            {
                Log.Debug(ex, "Error importing CSV");
                throw new ImportDevicesException("Error importing CSV: " + ex.Message, ex);
            }
            catch (CsvHelperException ex)
            {
                Log.Debug(ex, "Error importing CSV");
                throw new ImportDevicesException("Error parsing CSV: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Writes a header row and then one row per device returned by GetDevices, flushing at the
        /// end.
        /// </summary>
        public static async Task ExportDevices(
            TextWriter exportFileWriter,
            IDeviceDataStore devicesData,
            IRoomFacilitiesDataStore roomData,
            CancellationToken token = new CancellationToken())
        {
            // Cancellation is checked up front and again per device. Rows written before a
            // cancellation stay in the caller's writer.
            token.ThrowIfCancellationRequested();

            try
            {
                // The third argument is leaveOpen, so disposing the CsvWriter leaves the caller's
                // TextWriter open.
                await using var csv = new CsvWriter(exportFileWriter, CultureInfo.InvariantCulture, true);

                // formerly titled "Serial Number, Type, IP Address, Mac Address,Room List,Room Location"
                csv.WriteHeader<ImportExportDevice>();
                // Ends the header line so the first device starts on a new row.
                await csv.NextRecordAsync().ConfigureAwait(false);

                var devices = devicesData.GetDevices();

                foreach (var device in devices)
                {
                    token.ThrowIfCancellationRequested();

                    string? roomList = null;
                    string? resource = null;

                    if (!string.IsNullOrEmpty(device.RoomListId))
                    {
                        // RoomListId is tried as a tag id first and written with the "TAG:" prefix
                        // that import recognises. Otherwise it is looked up as a group id.
                        var tag = roomData.FindTagById(device.RoomListId);
                        if (tag != null)
                        {
                            roomList = "TAG:" + tag.Name;
                        }
                        else
                        {
                            var group = roomData.FindGroup(device.RoomListId, false, populateAllParents: true);
                            if (group != null)
                            {
                                // Writes the group's name path with " -> " collapsed to ">", so
                                // "Site -> Floor 1" becomes "Site>Floor 1", falling back to
                                // DisplayName when the path is null. No "GROUP:" prefix is
                                // written, and an id that matches neither a tag nor a group leaves
                                // room_list blank.
                                roomList = group.GroupNamePath?.Replace(" -> ", ">") ?? group.DisplayName;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(device.ResourceId))
                    {
                        // ignore resource if there's no room list
                        var room = roomData.FindRoom(device.ResourceId);
                        if (room != null && !string.IsNullOrEmpty(roomList))
                        {
                            // Exports the room's DisplayName, while import matches the resource
                            // against Alias or Name.
                            resource = room.DisplayName;
                        }
                    }


                    csv.WriteRecord(new ImportExportDevice
                    {
                        serial = device.Id,
                        type = device.Type,
                        ip_address = device.IpAddress,
                        mac_address = device.MacAddress,
                        room_list = roomList,
                        resource = resource
                    });

                    // Each device is terminated separately so it lands on its own line.
                    await csv.NextRecordAsync().ConfigureAwait(false);
                }

                // Pushes buffered rows through to the caller's writer before the CsvWriter is
                // disposed.
                await csv.FlushAsync().ConfigureAwait(false);
            }
            catch (RoomFacilitiesDataStoreException ex)
            {
                Log.Debug(ex, "Error exporting CSV");
                throw new ExportDevicesException("CSV exception: " + ex.Message, ex);
            }
            catch (ArgumentException ex)
            {
                Log.Debug(ex, "Error exporting CSV");
                throw new ExportDevicesException("CSV exception: " + ex.Message, ex);
            }
            catch (CsvHelperException ex)
            {
                Log.Debug(ex, "Error exporting CSV");
                // An ImportDevicesException carried inside a CsvHelperException is rethrown
                // unchanged, and any other CSV failure becomes an ExportDevicesException.
                if (ex.InnerException is ImportDevicesException exception)
                {
                    throw exception;
                }

                throw new ExportDevicesException("CSV exception: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Codified version of the spreadsheet, with serial, type, ip address, mac address, room list and resource
        /// </summary>
        private class ImportExportDevice
        {
            /// <summary>
            /// The property names serve as the CSV column headers, both when WriteHeader writes
            /// them and when import matches them, so renaming a property changes the file format.
            /// </summary>
            public string serial { get; set; }
            public string type { get; set; }
            public string ip_address { get; set; }
            public string mac_address { get; set; }
            public string room_list { get; set; }
            public string resource { get; set; }
        }
    }
}
