/*
 * Runs one connector against the active resources of its connection, adding the connection id and
 * name to every log event written during the run.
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
  public class ConnectorTask : ITaskItem
  {
    private readonly RoomsService _roomsService;

    /// <summary>
    /// Built from the connection id, so two tasks for the same connection share an Id.
    /// </summary>
    public string Id => Connector?.ConnectionId + "-ConnectorTask";

    public string Description => "Connector Task: " + Connector?.ConnectionName;

    public IConnector Connector { get; set; }

    public ConnectorTask(RoomsService roomsService, IConnector connector)
    {
      _roomsService = roomsService;
      Connector = connector;
    }

    public async Task Run(CancellationTokenSource cts)
    {
      using (LogContext.PushProperty("Reserva-ConnectionId", Connector.ConnectionId))
      using (LogContext.PushProperty("Reserva-ConnectionName", Connector.ConnectionName))
      {
        try
        {
          var resources = _roomsService.GetActiveResourcesForConnection(Connector.ConnectionId);
          await Connector.Run(resources, cts.Token);
        }
        catch (Exception e)
        {
          // Errors raised after cancellation are not logged, but every exception is still rethrown
          // to the caller.
          if (!cts.Token.IsCancellationRequested)
            Log.Error(e, "Unexpected error on connector run - {Message}", e.Message);

          throw;
        }

        // Reached only when the connector returned without throwing; logs that cancellation had
        // been requested by then.
        if (cts.Token.IsCancellationRequested)
        {
          Log.Warning("Task cancelled {Id}", Id);
        }
      }
    }
  }
}
