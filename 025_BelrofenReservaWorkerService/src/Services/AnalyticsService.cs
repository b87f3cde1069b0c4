/*
 * Puts an analytics writer behind a RoomAnalytics licence check and a lazily created instance, and
 * schedules an AnalyticsMonitorTask on the WorkerService to feed rooms, groups and ended bookings
 * into it. StartMonitorTask runs the task once straight away, then registers the same object at a
 * five-minute interval; StopMonitorTask removes it, and HandleLicenceChange chooses between the
 * two. Each room gets a check-in flag worked out from media profiles matched by tags and by its
 * chain of parent groups. LicenceManager is assigned from outside rather than by the constructor,
 * and every licence check reads it.
 */
using LazyCache;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Analytics;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Common.Analytics;
using Belrofen.Reserva.Model;
using Belrofen.Reserva.Model.Analytics;
using Belrofen.Reserva.Model.Configuration;
using Belrofen.Reserva.Model.MediaProfiles;
using Belrofen.Reserva.Model.RoomFacilities;
using Belrofen.Reserva.WorkerService.Tasks;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WorkerService.Services
{
  public class AnalyticsService : IDisposable
  {
    private readonly static TimeSpan PollInterval = TimeSpan.FromMinutes(5);

    private readonly WorkerService _workerService;
    private readonly IAppCache _cache;
    private readonly IEventDataStore _eventDataStore;
    private readonly IRoomFacilitiesDataStore _roomDataStore;
    private readonly DataStoreConfiguration _dataStoreConfig;
    private readonly AnalyticsConfiguration _analyticsConfig;
    private readonly IConfiguration _config;
    private readonly AnalyticsMapper _analyticsMapper;

    private IAnalyticsWriter? _analyticsInstance;
    /// <summary>
    /// Id of the scheduled monitor task. A non-empty value means the task is registered, which
    /// blocks a second start and enables StopMonitorTask.
    /// </summary>
    private string? _pollTaskId;
    private bool disposedValue;

    /// <summary>
    /// A relative appDataPath value is made absolute against the current directory.
    /// </summary>
    private string AppDataPath { get { return Path.GetFullPath(_config["appDataPath"] ?? ""); } }

    internal IBelrofenLicensingManager LicenceManager { get; set; }

    public AnalyticsService(IAppCache cache, IEventDataStore eventDataStore, IRoomFacilitiesDataStore roomDataStore, IOptions<DataStoreConfiguration> configurationData, IOptions<AnalyticsConfiguration> analyticsConfig, IConfiguration config, WorkerService workerService)
    {
      _cache = cache;
      _config = config;
      _eventDataStore = eventDataStore;
      _roomDataStore = roomDataStore;
      _dataStoreConfig = configurationData?.Value ?? throw new ArgumentNullException(nameof(configurationData));
      _analyticsConfig = analyticsConfig?.Value ?? throw new ArgumentNullException(nameof(analyticsConfig));
      _workerService = workerService;

      _analyticsMapper = new AnalyticsMapper();
    }

    /// <summary>
    /// Reading Instance creates the writer on first use, so this check can initialise the data
    /// store.
    /// </summary>
    public bool IsAvailable => Instance != null && Instance.IsAvailable;

    public bool IsLicensed => LicenceHelper.IsFeatureLicensed(LicenseProperty.RoomAnalytics, LicenceManager);

    private readonly object _lock = new object();

    /// <summary>
    /// Creation runs under _lock so concurrent callers share one writer. A failed creation leaves
    /// the field null, so the next access tries again.
    /// </summary>
    public IAnalyticsWriter Instance
    {
      get
      {
        lock (_lock)
        {
          if (_analyticsInstance == null)
            _analyticsInstance = CreateInstance();

          return _analyticsInstance;
        }
      }
      set => _analyticsInstance = value;
    }

    public async Task StartMonitorTask(CancellationToken cancellationToken = default)
    {
      if (!IsLicensed)
      {
        Log.Information("Analytics not licenced. Not starting analytics monitor task");
        return;
      }

      // A set _pollTaskId means a task is already scheduled, so repeated calls, such as from
      // HandleLicenceChange, add no duplicate.
      if (!IsAvailable || !string.IsNullOrEmpty(_pollTaskId) || _workerService == null)
      {
        Log.Information("Analytics not enabled, already running queue task, or no worker service. Not starting analytics monitor task");
        return;
      }

      Log.Information("Run initial analytics monitor task");

      // One task object serves both the immediate run and the schedule, so the timestamps it keeps
      // after the first pass make later passes incremental.
      var taskItem = new AnalyticsMonitorTask(_eventDataStore, _roomDataStore, this);

      // run first pass straight away with no delay
      using (var t = await WorkerService.RunTaskNow(taskItem, cancellationToken))
      {
        Log.Information("Analytics monitor task complete: {Status}", t.LastStatus);

        // create scheduled task of specified interval
        Log.Information("Schedule analytics monitor task, at {Interval} minute intervals", PollInterval.TotalMinutes);

        // The task is scheduled only after the immediate run, and the id is recorded only after
        // AddTask returns, so a failure there leaves no id for StopMonitorTask.
        await _workerService.AddTask(taskItem, PollInterval, false, cancellationToken);
        _pollTaskId = taskItem.Id;
      }
    }

    public async Task StopMonitorTask(CancellationToken cancellationToken = default)
    {
      if (!string.IsNullOrEmpty(_pollTaskId) && _workerService != null)
      {
        Log.Information("Stop analytics monitor task");

        await _workerService.RemoveTask(_pollTaskId, cancellationToken);
        _pollTaskId = null;
      }
    }


    public void LogBookings(IEnumerable<EventDetail> eventDetails)
    {
      if (!IsLicensed || !IsAvailable)
        return;

      Instance.LogBookings(_analyticsMapper.GetBookingEvents(eventDetails));
    }

    public void SetRooms(IEnumerable<Room> rooms)
    {
      if (!IsLicensed || !IsAvailable)
        return;

      var profiles = _roomDataStore.GetProfiles();

      var analyticsRooms = new List<AnalyticsRoom>();
      foreach (var room in rooms)
      {
        var analyticsRoom = _analyticsMapper.GetAnalyticsRoom(room);
        // Settings is assigned only when check-in is on; otherwise the mapper's value is kept.
        if (IsCheckInEnabled(room, profiles))
          analyticsRoom.Settings = new AnalyticsRoomSettings
          {
            CheckInEnabled = true
          };

        analyticsRooms.Add(analyticsRoom);
      }

      Instance.SetRooms(analyticsRooms);
    }

    public void SetGroups(IEnumerable<Group> groups)
    {
      if (!IsLicensed || !IsAvailable)
        return;

      Instance.SetGroups(_analyticsMapper.GetAnalyticsGroups(groups));
    }

    public async Task HandleLicenceChange(CancellationToken cancellationToken)
    {
      if (IsLicensed)
        await StartMonitorTask(cancellationToken);
      else
        await StopMonitorTask(cancellationToken);
    }

    #region IDisposable

    /// <summary>
    /// Only a writer that already exists is disposed; the field is read directly, so disposal never
    /// creates one.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          (_analyticsInstance as IDisposable)?.Dispose();
          _analyticsInstance = null;
        }

        disposedValue = true;
      }
    }

    public void Dispose()
    {
      // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
      Dispose(disposing: true);
    }

    #endregion

    #region Implementation

    /// <summary>
    /// Returns null when unlicensed, when the analytics data store entry is missing, when
    /// Initialise reports false, or when anything throws. Every failure except the licence check is
    /// logged rather than propagated, and callers see it through IsAvailable.
    /// </summary>
    private Analytics.Analytics CreateInstance()
    {
      if (!IsLicensed)
        return null;

      Log.Information("Creating Analytics instance...");

      var customerId = _analyticsConfig.CustomerId;
      if (!string.IsNullOrEmpty(customerId))
        Log.Information("Using customer ID from config as override of default in analytics database");

      try
      {
        // The exception is caught below, so a missing entry ends as a logged error and a null
        // result.
        if (!_dataStoreConfig.DataStores.TryGetValue("analytics", out var dataStoreInfo))
          throw new ArgumentNullException("Missing config - Analytics data store");

        // pre-process paths with environment variables replaced with their current values
        dataStoreInfo.ExpandPaths(AppDataPath);

        var analytics = new Analytics.Analytics(null)
        { Cache = _cache };
        if (!analytics.Initialise(dataStoreInfo.DataStoreType, Analytics.Analytics.Scope.ReadWrite, customerId, dataStoreInfo.DataStoreName))
        {
          Log.Error("Cannot currently initialise Analytics");
          return null;
        }

        return analytics;
      }
      catch (Exception e)
      {
        Log.Error(e, "Error initialising Analytics");
        return null;
      }
    }

    /// <summary>
    /// When any profile matches the room through tags or its group chain, one enabled profile among
    /// them is enough. With no match, the setting of DefaultProfile() applies, e.g. for an untagged
    /// room in an unprofiled group.
    /// </summary>
    static private bool IsCheckInEnabled(Room room, IEnumerable<MediaProfile> profiles)
    {
      var roomProfiles = GetProfilesForRoom(room, profiles);
      if (roomProfiles.Any())
        return roomProfiles.Any(p => p.Settings.CheckInEnabled);

      // default
      return profiles.DefaultProfile().Settings.CheckInEnabled;
    }

    /// <summary>
    /// Collects profiles sharing a tag name with the room, then those reachable through its parent
    /// group. The list may hold duplicates, which the Any checks in IsCheckInEnabled ignore.
    /// </summary>
    static private IEnumerable<MediaProfile> GetProfilesForRoom(Room room, IEnumerable<MediaProfile> profiles)
    {
      var list = new List<MediaProfile>();

      if (room.Tags != null)
        foreach (var tag in room.Tags)
        {
          list.AddRange(profiles.Where(p => p.Tags != null && p.Tags.Any(t => t.Name == tag)));
        }

      if (room.ParentGroup != null)
        list.AddRange(GetProfilesForGroup(room.ParentGroup, profiles));

      return list;
    }

    /// <summary>
    /// Adds profiles matched by the group's tags or listing its Id, then recurses to the parent, so
    /// a room inherits profiles from every ancestor. E.g. a room in B under A collects matches for
    /// B, then for A.
    /// </summary>
    static private IEnumerable<MediaProfile> GetProfilesForGroup(Group group, IEnumerable<MediaProfile> profiles)
    {
      var list = new List<MediaProfile>();

      if (group.Tags != null)
        foreach (var tag in group.Tags)
          list.AddRange(profiles.Where(p => p.Tags != null && p.Tags.Any(t => t.Name == tag)));

      list.AddRange(profiles.Where(p => p.Groups != null && p.Groups.Any(g => g.Id == group.Id)));

      if (group.ParentGroup != null)
        list.AddRange(GetProfilesForGroup(group.ParentGroup, profiles));

      return list;
    }

    #endregion
  }
}
