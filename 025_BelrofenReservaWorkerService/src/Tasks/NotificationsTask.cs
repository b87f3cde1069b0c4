/*
 * Configurable notifications job. The extension methods set flags fluently on a new task, e.g. new
 * NotificationsTask(s).CheckIssues().ProcessQueue(), and Run performs only the flagged steps, in
 * the fixed order issues, queue, tidy.
 */
using Belrofen.Common;
using Belrofen.Reserva.WorkerService.Services;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WorkerService.Tasks
{
  public class NotificationsTask : ITaskItem
  {
    private readonly NotificationsService _notificationsService;

    private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    public NotificationsTask(NotificationsService notificationsService)
    {
      _notificationsService = notificationsService;

      Id = $"{Guid.NewGuid()}-NotificationsQueueTask";
    }

    public string Id { get; private set; }

    public string Description => "Notifications Task";

    public bool WithTidy { get; set; }
    public bool CheckIssues { get; set; }
    public bool ProcessQueue { get; set; }

    public async Task Run(CancellationTokenSource cts)
    {
      // Every instance shares the static semaphore, so while one run is active, another returns
      // immediately without doing anything.
      var acquired = await _semaphore.WaitAsync(0, cts.Token);
      if (acquired)
      {
        try
        {
          if (CheckIssues)
            await _notificationsService.CheckIssues(cts.Token);

          if (ProcessQueue)
            await _notificationsService.ProcessQueue(cts.Token);

          // Checked only after the awaited steps, so it guards just the tidy step, which runs with
          // Tidy(true).
          if (cts.Token.IsCancellationRequested)
          {
            Log.Warning("Task cancelled {Id}", Id);
            return;
          }

          if (WithTidy)
            _notificationsService.Tidy(true);
        }
        finally
        {
          _semaphore.Release();
        }
      }
    }
  }

  static public class NotificationsQueueTaskExtensions
  {
    /// <summary>
    /// Each extension changes and returns the same instance. Flags are never reset, so they stay
    /// set for every later run.
    /// </summary>
    public static NotificationsTask WithTidy(this NotificationsTask task)
    {
      task.WithTidy = true;
      return task;
    }

    public static NotificationsTask CheckIssues(this NotificationsTask task)
    {
      task.CheckIssues = true;
      return task;
    }

    public static NotificationsTask ProcessQueue(this NotificationsTask task)
    {
      task.ProcessQueue = true;
      return task;
    }
  }
}
