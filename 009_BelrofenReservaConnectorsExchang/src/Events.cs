/*
 * Reads and changes calendar appointments in an Exchange mailbox through Exchange Web Services:
 * listing, creating, fetching, cancelling, confirming and changing the end time. Each public
 * method gets an ExchangeService from the shared factory, impersonating the mailbox only when
 * asked, and sends every Exchange request through EwsCommon.RetryBusy. Lookups run in two phases:
 * a calendar view returns only item ids, then one batch call loads the properties. Both listing
 * and conflict checks use that path, and responses are matched to items by position. An
 * appointment is addressed either by a raw EWS item id or by a persistent id that creation stores
 * in an extended property and FindAppointment resolves by search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Serilog;
using Belrofen.Common;
using Belrofen.Reserva.Common;
using Belrofen.Model;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Connectors.ExchangeEws.Ews
{
    internal class Events
    {
        /// <summary>
        /// Each method passes the mailbox address when impersonation is requested and null
        /// otherwise, so the factory decides which account the service acts as.
        /// </summary>
        public readonly EwsClientFactory _clientFactory;

        public Events(EwsClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// Returns appointments in the mailbox calendar that fall within start..end, fully loaded,
        /// with the description only when populateEventDescription is set. The mailbox always names
        /// the calendar folder, whatever the impersonation flag. Items whose property load failed
        /// are dropped from the result.
        /// </summary>
        public async Task<IEnumerable<Appointment>> ListEvents(string mailbox, DateTime start, DateTime end, bool useImpersonation = false, bool populateEventDescription = false, CancellationToken token = default(CancellationToken))
        {
            var service = await _clientFactory.GetClient(useImpersonation ? mailbox : null);
            
            var findItemsResults = await FindAppointmentItems(service, mailbox, start, end, token);
            // An empty window returns at once, so no batch property request is made with zero
            // items.
            if (!findItemsResults.Any())
            {
                return Enumerable.Empty<Appointment>();
            }

            // Responses are paired with items by index, so the list must come from the same
            // findItemsResults that were passed to LoadItemProperties.
            return ProcessServiceResponseCollection(
                    await LoadItemProperties(service, mailbox, findItemsResults, populateEventDescription, token),
                    findItemsResults.ToList()
                );
        }

        /// <summary>
        /// The resource's SourceId serves as its mailbox. For example, startTimeUtc 09:00 with
        /// durationMinutes 30 checks and books 09:00–09:30 UTC. A clash throws
        /// ConflictBookingException before anything is saved.
        /// </summary>
        public async Task<Appointment> CreateEvent(Resource resource, DateTime startTimeUtc, int durationMinutes, string subject, string timezone, string organiserEmail, IEnumerable<Invitee> invitees, bool autoConfirm, bool useImpersonation, CancellationToken token = default(CancellationToken))
        {
            var service = await _clientFactory.GetClient(useImpersonation ? resource.SourceId : null);

            var endTimeUtc = startTimeUtc.AddMinutes(durationMinutes);
            // Nothing is ignored here because the new booking does not exist yet.
            if (await IsConflict(service, resource.SourceId, startTimeUtc, endTimeUtc, null, token))
            {
                throw new ConflictBookingException("Rejected due to room availability");
            }

            return await CreateAppointment(service, resource, startTimeUtc, endTimeUtc, subject, timezone, organiserEmail, invitees, autoConfirm, token);
        }

        /// <summary>
        /// Returns null when a persistent id is malformed, has no match or matches more than one
        /// item. fullProperties selects the full property set over the basic one.
        /// </summary>
        public async Task<Appointment> GetEvent(string mailbox, string uid, bool useImpersonation, bool fullProperties = false, CancellationToken token = default(CancellationToken))
        {
            return await FindAppointment(await _clientFactory.GetClient(useImpersonation ? mailbox : null), mailbox, uid, fullProperties, token);
        }

        /// <summary>
        /// Returns false only when the appointment can't be resolved, and true once the delete
        /// request has been issued.
        /// </summary>
        public async Task<bool> CancelEvent(string mailbox, string uid, bool useImpersonation, CancellationToken token = default(CancellationToken))
        {
            var appointment = await FindAppointment(await _clientFactory.GetClient(useImpersonation ? mailbox : null), mailbox, uid, false, token);
            if (appointment == null)
            {
                Log.Error("Could not find appointment to delete: {Uid}", uid);
                return false;
            }

            Log.Debug("Deleting appointment id: {Uid}", uid);

            // SendToNone means attendees get no cancellation notice for this delete.
            await EwsCommon.RetryBusy(() => appointment.Delete(DeleteMode.SoftDelete, SendCancellationsMode.SendToNone), mailbox, false, token);

            return true;
        }

        /// <summary>
        /// Only the basic properties are bound, because the method changes nothing but the
        /// confirmation flag.
        /// </summary>
        public async Task<bool> ConfirmEvent(string mailbox, string uid, bool useImpersonation, CancellationToken token = default(CancellationToken))
        {
            var appointment = await FindAppointment(await _clientFactory.GetClient(useImpersonation ? mailbox : null), mailbox, uid, false, token);
            if (appointment == null)
            {
                Log.Error("Could not find appointment to confirm: {Uid}", uid);
                return false;
            }

            Log.Debug("Confirming appointment id: {Uid}", uid);

            // This is the same flag CreateAppointment sets when autoConfirm is true.
            appointment.SetExtendedProperty(PropertySets.ConfirmedByReserva, true);

            await EwsCommon.RetryBusy(() => appointment.Update(ConflictResolutionMode.AutoResolve, SendInvitationsOrCancellationsMode.SendToNone), mailbox, false, token);
            return true;
        }

        /// <summary>
        /// Moves only the end, keeping the start, and returns the updated appointment or null when
        /// it can't be found.
        /// </summary>
        public async Task<Appointment> UpdateEventEndTime(string mailbox, string uid, DateTime endTimeUtc, bool useImpersonation, CancellationToken token = default(CancellationToken))
        {
            Log.Debug("Updating appointment id: {Uid}, to new end time {End}", uid, endTimeUtc);

            var service = await _clientFactory.GetClient(useImpersonation ? mailbox : null);
            // Full properties are needed here because the start, end and both time zones are read
            // below.
            var appointment = await FindAppointment(service, mailbox, uid, true, token);
            if (appointment == null)
            {
                Log.Error("Could not find appointment to confirm: {Uid}", uid);
                return null;
            }

            // Stored times are converted to UTC so they can be compared with the UTC endTimeUtc.
            var originalStartUtc = EwsCommon.UtcTime(appointment.Start, appointment.StartTimeZone);
            var originalEndUtc = EwsCommon.UtcTime(appointment.End, appointment.EndTimeZone);

            // Only an extension can create a new overlap, so shortening skips the check. The check
            // covers the original start to the new end and ignores this appointment's own id, so
            // the appointment can't clash with itself.
            if (endTimeUtc > originalEndUtc)
            {
                // Extended end time, check for meeting room clashes
                if (await IsConflict(service, mailbox, originalStartUtc, endTimeUtc, appointment.Id, token))
                {
                    throw new ConflictBookingException("Rejected due to room availability");
                }
            }

            // An appointment without a stored zone gets UTC on both ends before it is written
            // back.
            if (appointment.StartTimeZone == null)
            {
                appointment.StartTimeZone = TimeZoneInfo.Utc;
            }
            if (appointment.EndTimeZone == null)
            {
                appointment.EndTimeZone = TimeZoneInfo.Utc;
            }

            // The duration is measured in UTC and added to Start as stored. For example, a start
            // of 10:00 local (09:00 UTC) with a new end of 10:30 UTC gives 90 minutes, so End
            // becomes 11:30 local.
            var duration = endTimeUtc - originalStartUtc;

            appointment.End = appointment.Start.Add(duration);

            await EwsCommon.RetryBusy(() => appointment.Update(ConflictResolutionMode.AutoResolve, SendInvitationsOrCancellationsMode.SendToNone), mailbox, false, token);

            return appointment;
        }

        /// <summary>
        /// Saves into the Calendar folder of the service's own account, which is the resource
        /// mailbox when impersonating. The resource is added as a resource attendee. The method
        /// then rebinds to return the stored copy.
        /// </summary>
        private static async Task<Appointment> CreateAppointment(ExchangeService service, Resource resource, DateTime startTimeUtc, DateTime endTimeUtc, string subject, string timezone, string organiserEmail, IEnumerable<Invitee> invitees, bool autoConfirm, CancellationToken token)
        {
            var appointment = new Appointment(service);
            var mailbox = resource.SourceId;

            Log.Debug("Create meeting in mailbox {Mailbox}. Confirmed state: {AutoConfirm}", mailbox, autoConfirm);

            appointment.Subject = subject;
            // The BookedByReserva property holds the subject text.
            appointment.SetExtendedProperty(PropertySets.BookedByReserva, subject);

            // The persistent id has the form prefix#base64(mailbox)#guid. Neither Base64 nor a
            // Guid string contains '#', so FindAppointment's three-way split of this id always
            // succeeds.
            var persistentId = $"{PropertySets.ReservaIdPrefix}#{Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(mailbox))}#{Guid.NewGuid().ToString()}";
            appointment.SetExtendedProperty(PropertySets.PersistentId, persistentId);

            appointment.Start = startTimeUtc;
            appointment.End = endTimeUtc;
            appointment.Location = resource.Name;
            appointment.Resources.Add(resource.EmailAddress);

            // If the id is unknown and resolves to null, both zones stay unset.
            if (!string.IsNullOrEmpty(timezone))
            {
                // use system timezone for organiser so user can see meeting in correct time in outlook
                var exchangeTz = DateUtils.GetTimeZoneInfoFromId(timezone);
                if (exchangeTz is not null)
                {
                    appointment.StartTimeZone = exchangeTz;
                    appointment.EndTimeZone = exchangeTz;
                }
            }

            // Only the organiser is added as a required attendee. Their display name comes from an
            // invitee whose email matches case-insensitively, falling back to the email itself.
            // Other invitees are not added.
            if (!string.IsNullOrWhiteSpace(organiserEmail))
            {
                var organiser = invitees?.FirstOrDefault(i => string.Compare(i.Email, organiserEmail, StringComparison.OrdinalIgnoreCase) == 0);
                appointment.RequiredAttendees.Add(organiser?.Name ?? organiserEmail, organiserEmail);
            }

            if (autoConfirm)
            {
                appointment.SetExtendedProperty(PropertySets.ConfirmedByReserva, true);
            }

            // SendOnlyToAll sends meeting invitations to the attendees added above.
            await EwsCommon.RetryBusy(() => appointment.Save(WellKnownFolderName.Calendar, SendInvitationsMode.SendOnlyToAll, token), mailbox, false, token);

            var propertySet = PropertySets.GetAppointmentPropertySet();

            // Rebinding by the id assigned on save returns the server's copy with the full
            // property set.
            return await EwsCommon.RetryBusy(() => Appointment.Bind(service, appointment.Id, propertySet), mailbox, false, token);
        }

        private async Task<FindItemsResults<Appointment>> FindAppointmentItems(ExchangeService service, string mailbox, DateTime start, DateTime end, CancellationToken token = default(CancellationToken))
        {
            // A CalendarView returns occurrences that intersect the window. Only ids are
            // requested, and the full properties are loaded in one later batch.
            var cview = new CalendarView(start, end)
            {
                PropertySet = new PropertySet(ItemSchema.Id) // Only interested in appointments Id here
            };

            var folderId = new FolderId(WellKnownFolderName.Calendar, mailbox);
            
            return await EwsCommon.RetryBusy(() => service.FindAppointments(folderId, cview, token), mailbox, false, token);
        }

        /// <summary>
        /// Accepts either a persistent id that starts with the prefix, resolved by searching the
        /// mailbox calendar, or a raw EWS item id, which is bound directly.
        /// </summary>
        private static async Task<Appointment> FindAppointment(ExchangeService service, string mailbox, string uid, bool fullProperties = false, CancellationToken token = default(CancellationToken))
        {
            Log.Debug("Loading appointment details for id: {Uid}", uid);

            ItemId itemid;

            if (uid.StartsWith(PropertySets.ReservaIdPrefix))
            {
                // A split with a limit of 3 yields at most three parts, so fewer than three means
                // the id lacks its two '#' separators.
                if (uid.Split('#', 3).Length < 3)
                {
                    Log.Error("Invalid persistent id: {Uid}", uid);
                    return null;
                }

                var folderId = new FolderId(WellKnownFolderName.Calendar, mailbox);
                var filter = new SearchFilter.IsEqualTo(PropertySets.PersistentId, uid);
                // A view of two items is enough to tell one match from many. TotalCount reports
                // all matches, and any count other than 1 falls to the not-found branch and
                // returns null.
                var foundItems = await EwsCommon.RetryBusy(() => service.FindItems(folderId, filter, new ItemView(2)), mailbox, false, token);
                if (foundItems.TotalCount > 1)
                {
                    Log.Error("Multiple search results for item id: {Uid}", uid);
                }
                if (foundItems.TotalCount == 1)
                {
                    itemid = foundItems.Items[0].Id;
                }
                else
                {
                    Log.Error("Appointment not found from id: {Uid}", uid);
                    return null;
                }
            }
            else
            {
                itemid = new ItemId(uid);
            }
            
            var propertySet = fullProperties ? PropertySets.GetAppointmentPropertySet() : PropertySets.BasicAppointmentProperties;

            return await EwsCommon.RetryBusy(() => Appointment.Bind(service, itemid, propertySet), mailbox, false, token);
        }

        /// <summary>
        /// Loads the properties for every found item in a single request. The response collection
        /// follows the order of findItemsResults.
        /// </summary>
        private async Task<ServiceResponseCollection<ServiceResponse>> LoadItemProperties(ExchangeService service, string mailbox, FindItemsResults<Appointment> findItemsResults, bool populateEventDescription = false, CancellationToken token = default(CancellationToken))
        {
            var propertySet = PropertySets.GetAppointmentPropertySet(populateEventDescription);
            return await EwsCommon.RetryBusy(() => service.LoadPropertiesForItems(findItemsResults, propertySet, token), mailbox, false, token);
        }

        /// <summary>
        /// Returns true if any live appointment other than ignore overlaps start..end by more than
        /// 10 seconds.
        /// </summary>
        private async Task<bool> IsConflict(ExchangeService service, string mailbox, DateTime start, DateTime end, ItemId ignore = null, CancellationToken token = default(CancellationToken))
        {
            var clashItems = await FindAppointmentItems(service, mailbox, start, end, token);
            if (clashItems == null || !clashItems.Any())
            {
                return false;
            }
            
            var propertyBindings = await LoadItemProperties(service, mailbox, clashItems, false, token);

            // Response i belongs to item i. Items whose load failed are skipped, so they never
            // count as clashes.
            for (var i = 0; i < propertyBindings.Count; i++)
            {
                if (propertyBindings[i].Result != ServiceResult.Error)
                {
                    var eventItem = clashItems.Items[i];
                    if (!eventItem.IsCancelled && (ignore == null || eventItem.Id.UniqueId != ignore.UniqueId))
                    {
                        // Ignore 10s start/end overlaps in successive meetings
                        if (eventItem.Start < end.AddSeconds(-10) && eventItem.End > start.AddSeconds(10))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the responses in order, pairing each with the item at the same index, so items
        /// needs at least as many entries as there are responses. Items that ended in Success or
        /// Warning are returned, while errors and null items are left out.
        /// </summary>
        private static IList<Appointment> ProcessServiceResponseCollection(ServiceResponseCollection<ServiceResponse> serviceResponses, IList<Appointment> items)
        {
            if (serviceResponses is null)
            {
                throw new ArgumentNullException(nameof(serviceResponses));
            }

            if (items is null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            // The overall result is only logged; each response decides below whether its item is
            // kept.
            switch (serviceResponses.OverallResult)
            {
                case ServiceResult.Warning:
                    Log.Warning("There were one or more warnings on binding items");
                    break;
                case ServiceResult.Error:
                    Log.Error("There were one or more errors on binding items");
                    break;
            }

            var itemPropertyCollection = new List<Appointment>();
            var count = 0;

            for (var i = 0; i < serviceResponses.Count; i++)
            {
                var serviceResponse = serviceResponses[i];
                var item = items[i];

                if (item is null)
                {
                    Log.Warning("Item {i} in items list is null", i);
                }

                switch (serviceResponse.Result)
                {
                    case ServiceResult.Error:
                        var errorProperties = serviceResponse.ErrorProperties is not null ? string.Join(",", serviceResponse.ErrorProperties) : string.Empty;
                        Log.Error("Could not bind to item {Id}: {ErrorMessage} (Error Code: {ErrorCode}, Properties: {Properties})", item?.Id, serviceResponse.ErrorMessage, serviceResponse.ErrorCode, errorProperties);
                        continue;

                    case ServiceResult.Warning:
                        var warningProperties = serviceResponse.ErrorProperties is not null ? string.Join(",", serviceResponse.ErrorProperties) : string.Empty;
                        Log.Warning("Warning on binding to item {Id}: {ErrorMessage} (Error Code: {ErrorCode}, Properties: {Properties})", item?.Id, serviceResponse.ErrorMessage, serviceResponse.ErrorCode, warningProperties);
                        if (item is not null)
                        {
                            itemPropertyCollection.Add(item);
                            count += 1;
                        }
                        continue;

                    case ServiceResult.Success:
                        if (item is not null)
                        {
                            itemPropertyCollection.Add(item);
                            count += 1;
                        }
                        continue;

                    // Any other result drops the item without logging.
                    default:
                        continue;
                }
            }

            return itemPropertyCollection;
        }
    }
}
