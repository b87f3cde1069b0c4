// Stand-in for the EWS Managed API's ExchangeService (Microsoft.Exchange.WebServices.Data), which the package source
// does not serve, and for the Exchange server it talks to: the calls the Exchange EWS connector makes, answered from
// calendars kept in memory per mailbox (one server per service URL, shared by every service object in the process).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ExchangeService
    {
        public ExchangeService(TimeZoneInfo timeZone)
        {
            TimeZone = timeZone;
        }

        /// <summary>
        /// The zone the service reads and writes times in.
        /// </summary>
        public TimeZoneInfo TimeZone { get; }

        public Uri Url { get; set; }

        public ExchangeCredentials Credentials { get; set; }

        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        internal ExchangeServerStandIn Server => Url == null
            ? throw new ServiceLocalException("The Url property on the ExchangeService object must be set.")
            : ExchangeServerStandIn.At(Url);

        /// <summary>
        /// The impersonated mailbox, else the account the credentials name.
        /// </summary>
        internal string ActingMailbox => ImpersonatedUserId?.Id ?? (Credentials as WebCredentials)?.User
            ?? throw new ServiceLocalException("Credentials are required to make a service request.");

        internal DateTime ToUtc(DateTime value, TimeZoneInfo timeZone)
        {
            switch (value.Kind)
            {
                case DateTimeKind.Utc:
                    return value;
                case DateTimeKind.Local:
                    return value.ToUniversalTime();
                default:
                    return TimeZoneInfo.ConvertTimeToUtc(value, timeZone ?? TimeZone);
            }
        }

        internal DateTime FromUtc(DateTime utc) => TimeZone.Equals(TimeZoneInfo.Utc)
            ? DateTime.SpecifyKind(utc, DateTimeKind.Utc)
            : TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), TimeZone);

        private string MailboxOf(FolderId folderId) => folderId.Mailbox?.Address ?? ActingMailbox;

        /// <summary>
        /// The appointments of the calendar that overlap the view, earliest first.
        /// </summary>
        public Task<FindItemsResults<Appointment>> FindAppointments(FolderId parentFolderId, CalendarView calendarView, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var start = ToUtc(calendarView.StartDate, null);
            var end = ToUtc(calendarView.EndDate, null);
            var found = Server.Calendar(MailboxOf(parentFolderId))
                .Where(i => (DateTime)i.Values[AppointmentSchema.Start.Key] < end && (DateTime)i.Values[AppointmentSchema.End.Key] > start)
                .OrderBy(i => (DateTime)i.Values[AppointmentSchema.Start.Key])
                .Select(i => Loaded(i, calendarView.PropertySet)).ToList();
            return Task.FromResult(new FindItemsResults<Appointment>(found.Count, found));
        }

        /// <summary>
        /// The calendar items that match the filter: TotalCount counts them all, Items holds at
        /// most the view's page.
        /// </summary>
        public Task<FindItemsResults<Item>> FindItems(FolderId parentFolderId, SearchFilter searchFilter, ViewBase view, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var found = Server.Calendar(MailboxOf(parentFolderId)).Where(i => searchFilter.Matches(i.Values)).ToList();
            var page = found.Take(view is ItemView itemView ? itemView.PageSize : int.MaxValue).Select(i => (Item)Loaded(i, view.PropertySet));
            return Task.FromResult(new FindItemsResults<Item>(found.Count, page));
        }

        /// <summary>
        /// Loads the properties into each item in one batch; an item the server no longer holds
        /// gets an error response in its place.
        /// </summary>
        public Task<ServiceResponseCollection<ServiceResponse>> LoadPropertiesForItems(IEnumerable<Item> items, PropertySet propertySet, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var responses = items.Select(item =>
            {
                var stored = Server.Find(item.Id.UniqueId);
                if (stored == null)
                {
                    return new ServiceResponse(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
                }
                item.Load(stored, propertySet);
                return new ServiceResponse();
            });
            return Task.FromResult(new ServiceResponseCollection<ServiceResponse>(responses));
        }

        public Task<EmailAddressCollection> GetRoomLists(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var lists = new EmailAddressCollection();
            foreach (var list in Server.RoomLists())
            {
                lists.Add(new EmailAddress(list, list));
            }
            return Task.FromResult(lists);
        }

        public Task<Collection<EmailAddress>> GetRooms(EmailAddress emailAddress, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            return Task.FromResult(new Collection<EmailAddress>(Server.Rooms(emailAddress.Address)));
        }

        private Appointment Loaded(StoredItem stored, PropertySet propertySet)
        {
            var appointment = new Appointment(this);
            appointment.Load(stored, propertySet);
            return appointment;
        }
    }

    /// <summary>
    /// The Exchange server behind a service URL: the room lists, and the calendar items of every
    /// mailbox (a mailbox exists once it is first used).
    /// </summary>
    public class ExchangeServerStandIn
    {
        private static readonly ConcurrentDictionary<string, ExchangeServerStandIn> Servers = new ConcurrentDictionary<string, ExchangeServerStandIn>(StringComparer.OrdinalIgnoreCase);

        private readonly object _lock = new object();
        private readonly Dictionary<string, StoredItem> _items = new Dictionary<string, StoredItem>();
        private readonly List<(string List, EmailAddress Room)> _rooms = new List<(string, EmailAddress)>();

        /// <summary>
        /// A new server starts with the rooms of the file the EWS_STANDIN_ROOMS environment
        /// variable names, if any (lines "room list,address,name").
        /// </summary>
        public static ExchangeServerStandIn At(Uri url) => Servers.GetOrAdd(url.AbsoluteUri, _ =>
        {
            var server = new ExchangeServerStandIn();
            var roomsFile = Environment.GetEnvironmentVariable("EWS_STANDIN_ROOMS");
            foreach (var line in string.IsNullOrEmpty(roomsFile) ? Array.Empty<string>() : File.ReadAllLines(roomsFile))
            {
                var parts = line.Split(',', 3, StringSplitOptions.TrimEntries);
                if (parts.Length == 3)
                {
                    server.AddRoom(parts[0], parts[1], parts[2]);
                }
            }
            return server;
        });

        /// <summary>
        /// Adds a room mailbox to a room list (the list is made on first use).
        /// </summary>
        public void AddRoom(string roomList, string address, string name)
        {
            lock (_lock)
            {
                _rooms.Add((roomList, new EmailAddress(name, address)));
            }
        }

        internal List<string> RoomLists()
        {
            lock (_lock)
            {
                return _rooms.Select(r => r.List).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }
        }

        internal List<EmailAddress> Rooms(string roomList)
        {
            lock (_lock)
            {
                return _rooms.Where(r => string.Equals(r.List, roomList, StringComparison.OrdinalIgnoreCase))
                    .Select(r => new EmailAddress(r.Room.Name, r.Room.Address)).ToList();
            }
        }

        internal List<StoredItem> Calendar(string mailbox)
        {
            lock (_lock)
            {
                return _items.Values.Where(i => string.Equals(i.Mailbox, mailbox, StringComparison.OrdinalIgnoreCase)).Select(i => i.Snapshot()).ToList();
            }
        }

        internal StoredItem Find(string uniqueId)
        {
            lock (_lock)
            {
                return _items.GetValueOrDefault(uniqueId ?? "")?.Snapshot();
            }
        }

        internal StoredItem Get(string uniqueId) => Find(uniqueId)
            ?? throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");

        /// <summary>
        /// Stores the item in the mailbox's calendar and a copy in the calendar of each resource
        /// mailbox other than that one; returns the id of the mailbox's own item.
        /// </summary>
        internal string Save(string mailbox, IDictionary<string, object> values, IEnumerable<Attendee> resources)
        {
            lock (_lock)
            {
                var id = Store(mailbox, values);
                foreach (var resource in resources ?? Enumerable.Empty<Attendee>())
                {
                    if (!string.Equals(resource.Address, mailbox, StringComparison.OrdinalIgnoreCase))
                    {
                        Store(resource.Address, values);
                    }
                }
                return id;
            }
        }

        private string Store(string mailbox, IDictionary<string, object> values)
        {
            var item = new StoredItem { UniqueId = Convert.ToBase64String(Guid.NewGuid().ToByteArray()), Mailbox = mailbox };
            foreach (var pair in values)
            {
                item.Values[pair.Key] = StoredItem.Copy(pair.Value);
            }
            item.Values[ItemSchema.Id.Key] = new ItemId(item.UniqueId);
            item.Values[ItemSchema.ParentFolderId.Key] = new FolderId(WellKnownFolderName.Calendar, mailbox);
            _items[item.UniqueId] = item;
            return item.UniqueId;
        }

        internal void Update(string uniqueId, IDictionary<string, object> changes)
        {
            lock (_lock)
            {
                var item = _items.GetValueOrDefault(uniqueId ?? "")
                    ?? throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
                foreach (var pair in changes)
                {
                    item.Values[pair.Key] = StoredItem.Copy(pair.Value);
                }
            }
        }

        internal void Delete(string uniqueId)
        {
            lock (_lock)
            {
                if (!_items.Remove(uniqueId ?? ""))
                {
                    throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
                }
            }
        }
    }

    /// <summary>
    /// A calendar item as the server holds it: values by property key, times in UTC. Readers get
    /// snapshots taken under the server's lock.
    /// </summary>
    internal class StoredItem
    {
        public string UniqueId { get; set; }

        public string Mailbox { get; set; }

        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Collections are copied, so that neither side sees the other's later changes.
        /// </summary>
        internal StoredItem Snapshot()
        {
            var copy = new StoredItem { UniqueId = UniqueId, Mailbox = Mailbox };
            foreach (var pair in Values)
            {
                copy.Values[pair.Key] = Copy(pair.Value);
            }
            return copy;
        }

        internal static object Copy(object value) => value is AttendeeCollection attendees ? new AttendeeCollection(attendees) : value;
    }
}
