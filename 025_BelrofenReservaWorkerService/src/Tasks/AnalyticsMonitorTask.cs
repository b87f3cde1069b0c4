/*
 * Scheduled job that copies reference data and ended bookings into analytics incrementally. Each
 * run re-sends rooms and groups only when the room data store's LastUpdate is newer than the last
 * one sent, then sends the events that ended since the previous run. Both timestamps live on the
 * task object, so progress is kept per instance. A static semaphore taken with zero wait makes an
 * overlapping run of any instance skip rather than queue.
 */
using Belrofen.Common;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WorkerService.Services;
using Serilog;
using Serilog.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WorkerService.Tasks
{
  public class AnalyticsMonitorTask : ITaskItem
  {
    private readonly IEventDataStore _eventDataStore;
    private readonly IRoomFacilitiesDataStore _roomDataStore;
    private readonly AnalyticsService _analyticsService;

    private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    public AnalyticsMonitorTask(IEventDataStore eventDataStore, IRoomFacilitiesDataStore roomDataStore, AnalyticsService analyticsService)
    {
      _eventDataStore = eventDataStore;
      _roomDataStore = roomDataStore;
      _analyticsService = analyticsService;

      Id = $"{Guid.NewGuid()}-AnalyticsMonitorTask";
    }

    public string Id { get; private set; }

    public string Description => "Analytics Monitor Task";

    private DateTime LastRun { get; set; }

    private DateTime RefDataLastModified { get; set; }

    public async Task Run(CancellationTokenSource cts)
    {
      var acquired = await _semaphore.WaitAsync(0, cts.Token);
      if (acquired)
      {
        try
        {
          if (cts.Token.IsCancellationRequested)
          {
            Log.Warning("Task cancelled {Id}", Id);
            return;
          }

          LogReferenceData();
          LogEvents();
        }
        finally
        {
          _semaphore.Release();
        }
      }
    }

    private void LogReferenceData()
    {
      if (!_analyticsService.IsAvailable)
        return;

      try
      {
        var dataStoreLastModified = _roomDataStore.LastUpdate;
        // RefDataLastModified starts at DateTime.MinValue, so the first run always sends rooms and
        // groups. It is updated only after both sends succeed, so a failure is retried on the next
        // run.
        if (dataStoreLastModified <= RefDataLastModified)
          return;

        // reference data has changed
        Log.Debug("Logging reference data to analytics");

        var rooms = _roomDataStore.GetRooms();
        _analyticsService.SetRooms(rooms);

        var groups = _roomDataStore.GetGroups();
        _analyticsService.SetGroups(groups);

        // remember updated timestamp
        RefDataLastModified = dataStoreLastModified;
      }
      catch (Exception e)
      {
        Log.Error(e, "Error logging reference data for analytics - {Message}", e.Message);
      }
    }

    private void LogEvents()
    {
      if (!_analyticsService.IsAvailable)
        return;

      try
      {
        var now = DateTime.UtcNow;
        // LastRun starts at DateTime.MinValue, so the first window covers every ended event up to
        // now. E.g. LastRun 10:00:00 and now 10:05:00 requests 10:00:01 to 10:05:00. LastRun moves
        // forward only if LogBookings returns normally.
        if (now <= LastRun)
          return;

        // events that have ended
        Log.Debug("Logging events ended to analytics");
        var events = _eventDataStore.GetEvents((string)null, LastRun.AddSeconds(1), now, EventFilter.Ended);

        _analyticsService.LogBookings(events);

        // remember updated timestamp
        LastRun = now;
      }
      catch (Exception e)
      {
        Log.Error(e, "Error processing events ended for analytics - {Message}", e.Message);
      }
    }
  }
}
