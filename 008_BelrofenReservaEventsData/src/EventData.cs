/*
 * Wraps one IEventDataStore, built by EventDataStoreFactory from a store type and name or from a
 * DataStore configuration, and forwards each public operation to it. Upsert, ReplaceEvents and
 * MergeEvents also raise the NewEvents, DeletedEvents and ChangedEvents notifications once the
 * store call returns. Upsert reports its single event as new, and the other two report the change
 * lists the store returns. The remaining writes and all reads pass straight through without
 * notifying anyone. Disposing this object disposes the wrapped store, so the store lives exactly
 * as long as the wrapper.
 */
using LiteDB;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Reserva.Events.Data
{
    /// <summary>
    /// Event data store.
    /// </summary>
    public class EventData : IEventDataStore, IDisposable, IEventNotification
    {
        /// <inheritdoc/>
        public event EventHandler<EventDetailsArgs> NewEvents;
        /// <inheritdoc/>
        public event EventHandler<EventDetailsArgs> DeletedEvents;
        /// <inheritdoc/>
        public event EventHandler<EventDetailsArgs> ChangedEvents;

        /// <summary>
        /// The single backing store that every member delegates to; this instance owns it and
        /// disposes it. Each public member checks it for null and throws EventDataException instead
        /// of a NullReferenceException.
        /// </summary>
        private readonly IEventDataStore _eventDataStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventData"/> class.
        /// </summary>
        /// <param name="dataStoreType">Type of event data store to create. Defaults to <see cref="DataStoreType.LiteDb"/></param>. 
        /// <param name="name">Name/path of the event data store (calendar file).</param>
        /// <param name="readOnly">Open store in read only mode.</param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="EventDataException"></exception>
        public EventData(DataStoreType dataStoreType = DataStoreType.LiteDb, string name = null, bool readOnly = false)
        {
            // The factory throws ArgumentException for a type it does not handle, so a failed
            // construction leaves no half-built wrapper behind.
            _eventDataStore = EventDataStoreFactory.Create(dataStoreType, name, readOnly);
        }

        /// <summary>
        /// Constructor from configuration.
        /// </summary>
        /// <param name="dataStoreConfig"></param>
        /// <param name="readOnly">Open store in read only mode.</param>
        public EventData(DataStore dataStoreConfig, bool readOnly = false)
        {
            // Rejected before its properties are read, so a missing configuration fails here
            // rather than inside the factory.
            if (dataStoreConfig is null)
                throw new ArgumentNullException(nameof(dataStoreConfig));

            // The type and name come from the configuration, but readOnly comes from the argument,
            // so one configuration can be opened both read-only and writable.
            this._eventDataStore = EventDataStoreFactory.Create(dataStoreConfig.DataStoreType, dataStoreConfig.DataStoreName, readOnly);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public string Upsert(EventDetail eventToAdd)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // The uid returned by the store is written back onto the caller's object before
            // notifying, so handlers, the caller's instance and the return value all carry the uid
            // the store used.
            eventToAdd.Uid = _eventDataStore.Upsert(eventToAdd);
            // NewEvents is raised for every upsert, because the wrapper cannot tell an insert from
            // an update of an existing uid.
            RaiseEvents(NewEvents, new EventDetail[] { eventToAdd });
            return eventToAdd.Uid;
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public EventChangeLists ReplaceEvents(IEnumerable<string> resourceIds, IEnumerable<EventDetail> eventsToAdd)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // Notifications are raised only after the store has finished; if the store throws, no
            // handler runs.
            var changeLists = _eventDataStore.ReplaceEvents(resourceIds, eventsToAdd);
            RaiseEvents(changeLists);
            return changeLists;
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public IEnumerable<EventDetail> GetEvents(string resourceUid = null, DateTime? start = null, DateTime? end = null, EventFilter eventFilter = EventFilter.None)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // Results are returned exactly as the store produced them, with no extra filtering or
            // copying here.
            return _eventDataStore.GetEvents(resourceUid, start, end, eventFilter);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public IEnumerable<EventDetail> GetEvents(IEnumerable<string> resourceIds = null, DateTime? start = null, DateTime? end = null, EventFilter eventFilter = EventFilter.None)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // Same pass-through as the single-resource overload, but for a set of resource ids.
            return _eventDataStore.GetEvents(resourceIds, start, end, eventFilter);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public EventDetail Get(string uid)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // The result for an unknown uid is whatever the store returns; nothing is checked
            // here.
            return _eventDataStore.Get(uid);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public void DeleteEvent(string uid)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // No DeletedEvents notification is raised for a deletion made through this method.
            _eventDataStore.DeleteEvent(uid);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public void UpdateEvent(string eventUid, Action<EventDetail> update)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // The update callback is handed to the store unchanged, and no ChangedEvents
            // notification is raised here.
            _eventDataStore.UpdateEvent(eventUid, update);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public EventChangeLists MergeEvents(string resourceUid, IEnumerable<EventDetail> events, Action<EventDetail, EventDetail> merge)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // The merge callback is passed through unchanged; notifications follow from the change
            // lists the store reports, and none are raised if it throws.
            var changeLists = _eventDataStore.MergeEvents(resourceUid, events, merge);
            RaiseEvents(changeLists);
            return changeLists;
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public bool? HasCurrentEvent(string resourceUid)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // The nullable result from the store is passed back unchanged.
            return _eventDataStore.HasCurrentEvent(resourceUid);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public void DeleteEventsForResource(string resourceUid)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // Removing a resource's events raises no DeletedEvents notification.
            _eventDataStore.DeleteEventsForResource(resourceUid);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public void CheckData(IList<string> validResourceUids)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // The list of valid resource uids goes straight to the store, and nothing is raised
            // here.
            _eventDataStore.CheckData(validResourceUids);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public ResourceSyncState GetResourceSyncState(string resourceId)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            return _eventDataStore.GetResourceSyncState(resourceId);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public IEnumerable<ResourceSyncState> GetResourceSyncState(IEnumerable<string> resourceIds = null)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // A null resourceIds is forwarded as null; what it selects is up to the store.
            return _eventDataStore.GetResourceSyncState(resourceIds);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public void SetEventSyncErrorState(IEnumerable<string> resourceIds, string error)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // The same error text is applied to every listed resource by the store, and no event
            // notification follows.
            _eventDataStore.SetEventSyncErrorState(resourceIds, error);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public EventChangeLists SetEventSyncState(string resourceId, IEnumerable<EventDetail> oldState, IEnumerable<EventDetail> newState, DateTime? syncTime = null)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // The change lists are returned to the caller without raising NewEvents, DeletedEvents
            // or ChangedEvents.
            return _eventDataStore.SetEventSyncState(resourceId, oldState, newState, syncTime);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public void ImportEvents(IEnumerable<EventDetail> events)
        {
            if (_eventDataStore is null)
                throw new EventDataException("Event data store not initialised");

            // Imported events are not announced through NewEvents.
            _eventDataStore.ImportEvents(events);
        }

        /// <inheritdoc/>
        /// <exception cref="EventDataException"></exception>
        public DateTime LastUpdate { get => _eventDataStore is null ? throw new EventDataException("Event data store not initialised") : _eventDataStore.LastUpdate; }

        /// <summary>
        /// Raise relevant events
        /// </summary>
        /// <param name="changeLists"></param>
        private void RaiseEvents(EventChangeLists changeLists)
        {
            // Each list is checked so handlers only get non-empty batches, always in the order
            // new, deleted, updated. For example, lists with 2 new, 0 deleted and 1 updated event
            // raise NewEvents with 2 events, then ChangedEvents with 1, and skip DeletedEvents.
            if (changeLists.New.Any())
                RaiseEvents(NewEvents, changeLists.New);

            if (changeLists.Deleted.Any())
                RaiseEvents(DeletedEvents, changeLists.Deleted);

            if (changeLists.Updated.Any())
                RaiseEvents(ChangedEvents, changeLists.Updated);
        }

        /// <summary>
        /// Raise event helper
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="events"></param>
        private void RaiseEvents(EventHandler<EventDetailsArgs> eventHandler, IEnumerable<EventDetail> events)
        {
            // The null-conditional call makes a notification with no subscribers a no-op. The
            // sender is this wrapper, not the inner store.
            eventHandler?.Invoke(this, new EventDetailsArgs(events));
        }

        #region IDisposable Support
        /// <summary>
        /// Set on the first Dispose call so that later calls do nothing and the store is disposed
        /// only once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The store is released only on an explicit Dispose call, not from a finaliser
                    // path where it may already have been collected.
                    _eventDataStore?.Dispose();
                }
                // Marked disposed even when disposing is false, so a later explicit Dispose does
                // not touch the store.
                disposedValue = true;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(disposing: true);
            // Finalisation is suppressed because cleanup has already run.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    /// <summary>
    /// Exception object for event data errors.
    /// </summary>
    public class EventDataException : Exception
    {
        /// <summary>
        /// Constructor for event data exception.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Optional inner exception.</param>
        public EventDataException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    /// <summary>
    /// Internal factory to create event data store.
    /// </summary>
    internal static class EventDataStoreFactory
    {
        /// <summary>
        /// Maps a store type to a concrete store; both supported types produce an
        /// EventDataStoreLiteDb.
        /// </summary>
        public static IEventDataStore Create(DataStoreType dataStoreType, string name, bool readOnly = false)
        {
            switch (dataStoreType)
            {
                case DataStoreType.LiteDb:
                    // The name and readOnly flag are passed through to the LiteDB-backed store.
                    return new EventDataStoreLiteDb(name, readOnly);

                case DataStoreType.Memory:
                    // Memory uses the parameterless constructor, so any name or readOnly value
                    // supplied by the caller is ignored for this type.
                    return new EventDataStoreLiteDb();
                default:
                    // Any other enum value, including an undefined cast integer, ends construction
                    // with ArgumentException naming dataStoreType.
                    throw new ArgumentException("invalid data store type", nameof(dataStoreType));
            }
        }
    }
}
