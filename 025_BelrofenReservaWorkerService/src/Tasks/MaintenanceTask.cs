/*
 * Periodic housekeeping that checks connection data and then tidies rooms, devices and
 * notifications, in that order, while holding the semaphore.
 */
using Belrofen.Common;
using Belrofen.Reserva.WorkerService.Services;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WorkerService.Tasks
{
  public class MaintenanceTask : ITaskItem
  {
    private readonly RoomsService _roomsService;
    private readonly DevicesService _devicesService;
    private readonly ConnectionsService _connectionsService;
    private readonly NotificationsService _notificationsService;

    /// <summary>
    /// Static, so it is shared by every MaintenanceTask. With a zero timeout, a run that finds
    /// another in progress returns at once without doing any work.
    /// </summary>
    private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    public string Id { get; private set; }

    public string Description => "Maintenance Task";

    public MaintenanceTask(RoomsService roomsService, DevicesService devicesService, ConnectionsService connectionsService, NotificationsService notificationsService)
    {
      _roomsService = roomsService;
      _devicesService = devicesService;
      _connectionsService = connectionsService;
      _notificationsService = notificationsService;

      Id = $"{Guid.NewGuid()}-MaintenanceTask";
    }

    public async Task Run(CancellationTokenSource cts)
    {
      var acquired = await _semaphore.WaitAsync(0, cts.Token);
      if (acquired)
      {
        try
        {
          // Cancellation is checked once, before any step. After that the four calls run to the
          // end without looking at the token.
          if (cts.Token.IsCancellationRequested)
          {
            Log.Warning("Task cancelled {Id}", Id);
            return;
          }

          _connectionsService.CheckData();
          _roomsService.Tidy();
          _devicesService.Tidy();
          _notificationsService.Tidy(false);
        }
        finally
        {
          _semaphore.Release();
        }
      }
    }
  }
}
