/*
 * Syncs a connector's resources only when SyncService.SyncRequired reports a need, adding the
 * connection id and name to the sync's log events.
 */
using Belrofen.Common;
using Belrofen.Reserva.WorkerService.Services;
using Serilog;
using Serilog.Context;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WorkerService.Tasks
{
  public class ResourceSyncTask : ITaskItem
  {
    private readonly SyncService _syncService;

    /// <summary>
    /// Derived from the connection id, so each connection has one id for this task kind, kept apart
    /// from ConnectorTask's by its suffix.
    /// </summary>
    public string Id => Connector?.ConnectionId + "-SyncResourceTask";

    public string Description => "Connection Sync Resource Task: " + Connector?.ConnectionName;

    public IConnector Connector { get; set; }

    public ResourceSyncTask(SyncService syncService, IConnector connector)
    {
      _syncService = syncService;
      Connector = connector;
    }

    public async Task Run(CancellationTokenSource cts)
    {
      if (_syncService.SyncRequired(Connector))
      {
        using (LogContext.PushProperty("Reserva-ConnectionId", Connector.ConnectionId))
        using (LogContext.PushProperty("Reserva-ConnectionName", Connector.ConnectionName))
        {
          await _syncService.SyncResources(Connector, cts.Token);
        }
      }
    }
  }
}
