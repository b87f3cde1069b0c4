using System.Collections.Concurrent;
using System.Net;
using Belrofen.Common;
using Serilog;
using Serilog.Context;
using SerilogTimings;

namespace Belrofen.Reserva.WorkerService.Services;

/// <summary>
/// Provide scheduling and concurrency for ManagedTask instances,
/// ensuring tasks run in a timely manner without overwhelming resource limits.
/// ManagedTasks can be run once, immediately, or can manage repeated invocation with a specified polling period.
/// Tasks are executed with a TAP Task.
/// </summary>
public class WorkerService : IDisposable
{
    // Max time to wait for semaphores when adding/updating tasks
    private static readonly TimeSpan SemTimeout = TimeSpan.FromSeconds(60);

    // Min polling period to set regardless of request
    private static readonly TimeSpan MinPollingPeriod = TimeSpan.FromSeconds(1.0);

    // Backoff polling period to use if the next due time is already passed
    private static readonly TimeSpan OverdueTimerBackoff = TimeSpan.FromMilliseconds(10.0);

    /// <summary>
    /// Internal exception that may occur during scheduling of a task
    /// </summary>
    private class TaskScheduleException : ApplicationException
    {
        public TaskScheduleException(string message) : base(message)
        {
        }

        public TaskScheduleException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Internal exception that may occur during execution of a task
    /// </summary>
    private class TaskStartException : ApplicationException
    {
        public TaskStartException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    // Tasks are created with create-new and dispose. Locks are required for any task list access or management.
    private readonly SemaphoreSlim _lck = new(1, 1);
    /// <summary>
    /// Ordered so that the first entry is the next one due. Both lists are changed only while _lck
    /// is held.
    /// </summary>
    private readonly SortedTasks _waitingTasks = new();
    private readonly Dictionary<string, ManagedTask> _runningTasks = new();

    /// <summary>
    /// Number of tasks currently running
    /// </summary>
    public int RunningTasksCount => _runningTasks.Count;

    /// <summary>
    /// Read without the lock, so the value can be stale by the time it is used; it is used only for
    /// logging and status.
    /// </summary>
    public int WaitingTasksCount => _waitingTasks.Count;

    /// <summary>
    /// Used as given when supplied. Otherwise it is max(4, core count), so 2 cores give 4 and 16
    /// cores give 16. It limits only polling tasks started here; one-off tasks from RunNewTask are
    /// counted but never refused.
    /// </summary>
    private readonly int _maxConcurrent;
    private readonly System.Threading.Timer _nextDueTimer;
    private readonly TaskScheduler _scheduler;
    /// <summary>
    /// Read and written only while _lck is held, by DisableTimer and SetNextDueTimer. It lets
    /// repeated disables skip the Timer.Change call.
    /// </summary>
    private bool _timerActive;

    /// <summary>
    /// Instantiate and prepare to handle task scheduling
    /// </summary>
    /// <param name="maxConcurrent">Maximum number of concurrent tasks to execute. Defaults to CPU core count.</param>
    public WorkerService(int? maxConcurrent = null)
    {
        // Number of tasks to run in parallel
        // Sometimes tasks block waiting for external resources, run more tasks than CPUs to take advantage of blocking time
        if (maxConcurrent != null)
            _maxConcurrent = maxConcurrent.Value;
        else
            _maxConcurrent = Math.Max(4, Environment.ProcessorCount);

        Log.Information("Worker Service max concurrency - {MaxConcurrency}", _maxConcurrent);

        // Set C# max socket connections to 255
        // Required so WorkerService tasks can make REST API calls to local server
        ServicePointManager.DefaultConnectionLimit = 255;
        Log.Information("Default connection limit - {ConnectionLimit}", ServicePointManager.DefaultConnectionLimit);

        // Use task scheduler to manage start of batches of tasks
        _scheduler = TaskScheduler.Default;

        // next due timer is disabled until initial task is scheduled
        _nextDueTimer = new Timer(OnNextDueHandler, null, Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>
    /// Callback for .Net Timer operation, will start execution of eligible tasks
    /// </summary>
    /// <param name="c"></param>
    private async void OnNextDueHandler(object? c)
    {
        Log.Debug("WorkerService - Next due timer callback");

        // run all tasks that are due at timer interval
        // tasks may then be requeued for future due time
        await TriggerPoll();
    }

    /// <summary>
    /// Wrapper method for polling task immediately when next due timer should be falsely expiring
    /// DO NOT run on thread pool, this would block the timer.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task TriggerPoll(CancellationToken cancellationToken = default)
    {
        // Every exception from PollJobs is caught and logged here. The async void timer callback
        // therefore has nothing to rethrow onto the thread pool.
        try
        {
            // find tasks that are due for execution

            // PollJobs awaits execution of at least one task to finish
            // i.e. it will return as soon as one task finishes
            await PollJobs(cancellationToken);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error polling jobs during TriggerPoll - {Message}", e.Message);

            return;
        }
    }

    /// <summary>
    /// Schedule ManagedTask execution.
    /// </summary>
    /// <param name="task">ManagedTask to execute</param>
    /// <param name="pollingPeriod">
    /// Period between executions. If value is empty task will run only once
    /// Effective delay is max(1s, pollingPeriod).
    /// </param>
    /// <param name="startNow">If true task will be started immediately, otherwise will start at next poll interval</param>
    /// <param name="cancellationToken"></param>
    public async Task AddTask(ITaskItem task, TimeSpan? pollingPeriod = null, bool startNow = true,
        CancellationToken cancellationToken = default)
    {
        Log.Information("Adding worker task {Task} - {Id}", task.Description, task.Id);

        // A null period runs the task once at once, and startNow is ignored. With a period, a poll
        // follows only if the task was actually queued.
        if (pollingPeriod != null)
        {
            // wait for next polling interval before executing for the first time (or immediate start)
            var added = await QueueNewPollingTask(task, pollingPeriod.Value, startNow, cancellationToken);
            if (added)
            {
                // run any jobs that are already due, but above maximum, also handles gated start
                // Will wait for next completion of any running task to ensure next due task queued
                await PollJobs(cancellationToken);
            }
        }
        else
        {
            // Runs outside the waiting list and the concurrency limit, even when RunningTasksCount
            // is already at the maximum.
            await RunNewTask(task, cancellationToken);
        }
    }

    /// <summary>
    /// Add a new polling task. Execution will be scheduled
    /// for first execution after any existing execution is complete.
    /// </summary>
    /// <param name="task">ITaskItem</param>
    /// <param name="pollingPeriod">Polling period</param>
    /// <param name="startNow">True if first execution is due immediately</param>
    /// <param name="cancellationToken"></param>
    /// <returns>true if task queued ok</returns>
    private async Task<bool> QueueNewPollingTask(ITaskItem task, TimeSpan pollingPeriod, bool startNow, CancellationToken cancellationToken)
    {
        // Lock waiting and running task access
        var locked = await _lck.WaitAsync(SemTimeout, cancellationToken);

        // On a lock timeout the task is not queued, and false tells AddTask not to poll.
        if (!locked)
        {
            Log.Error("Semaphore timeout while queuing new task: {Id}", task.Id);
            return false;
        }

        // hard limit on minimum polling period
        pollingPeriod = DateUtils.Max(MinPollingPeriod, pollingPeriod);

        try
        {
            // Start immediately if option selected, otherwise wait for next polling period after any previous running task

            var nextDue = DateUtils.TruncateSeconds(startNow ? DateTime.UtcNow : DateTime.UtcNow.Add(pollingPeriod));
            // With startNow the first run is due now; otherwise it is due one clamped period from
            // now.
            var t = new ManagedTask(task, nextDue, pollingPeriod);

            // False here also makes AddTask skip the poll that would start the task.
            return AddWaitingTask(t);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error adding worker task - {Message}", e.Message);
            return false;
        }
        finally
        {
            // Release waiting and running task access
            _lck.Release();
        }
    }

    /// <summary>
    /// Add a task for immediate execution
    /// </summary>
    /// <param name="task">ITaskItem</param>
    /// <param name="cancellationToken"></param>
    private async Task RunNewTask(ITaskItem task, CancellationToken cancellationToken)
    {
        // Lock waiting and running task access
        var locked = await _lck.WaitAsync(SemTimeout, cancellationToken);

        // On a lock timeout the task is dropped without running; only the log records it.
        if (!locked)
        {
            Log.Error("Semaphore timeout while starting new task: {Id}", task.Id);
            return;
        }

        try
        {
            // Start task now, next due date can be anything, the task will never be enqueued
            // The next due date carries the start time used to evaluate overdue delays
            var nextDue = DateUtils.TruncateSeconds(DateTime.UtcNow);
            // The TimeSpan.MaxValue period is never added to a time. This entry is handled only by
            // RunTaskOnce, which removes it by ID instead of requeuing it, so it never reaches
            // FindNextJobDueNow.
            var t = new ManagedTask(task, nextDue, TimeSpan.MaxValue) {CTS = new CancellationTokenSource()};
            AddRunningTask(t);
            Task.Factory.StartNew(RunTaskOnce, t, t.CTS.Token, TaskCreationOptions.LongRunning, _scheduler);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error adding worker task - {Message}", e.Message);
        }
        finally
        {
            // Release waiting and running task access
            _lck.Release();
        }
    }

    /// <summary>
    /// Add ManagedTask to waiting to allow execution, tasks are sorted by Next Due, then Priority and Age
    /// Caller should synchronize access
    /// </summary>
    /// <param name="t">ManagedTask</param>
    private bool AddWaitingTask(ManagedTask t)
    {
        Log.Information("Scheduling task: {Task} - {Id}, Next Due: {NextDue}", t.Task.Description, t.Task.Id,
            $"{t.NextDue:yyyy-MM-ddTHH:mm:ssK}");

        // ok if task with same ID already exists, task might need re-priority
        if (_waitingTasks.Contains(t))
        {
            // An equal entry already queued is removed first, so t replaces it instead of sitting
            // beside it.
            Log.Warning("Waiting tasks already contains task: {Task} - {Id}", t.Task.Description, t.Task.Id);

            // removal by Id cannot fail here; Remove(t) would search by due time and miss it
            if (_waitingTasks.RemoveWhere(i => i.Id == t.Id) == 0)
            {
                Log.Warning("Failed to remove existing waiting task when re-adding same task: {Task} - {Id}",
                    t.Task.Description, t.Id);

                // return code is ignored since the presence of task is known not safe to add
                return false;
            }
        }

        // should always succeed
        if (!_waitingTasks.Add(t))
        {
            Log.Error("Failed to add task to waiting list: {Task} - {Id}", t.Task.Description, t.Task.Id);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Add ManagedTask to running tasks list, so that count of tasks can be used for task concurrency management
    /// </summary>
    /// <param name="t">ManagedTask</param>
    private void AddRunningTask(ManagedTask t)
    {
        Log.Debug("Add running task: {Task} - {Id}", t.Task.Description, t.Task.Id);

        // The indexer replaces an entry with the same Id instead of throwing, as Dictionary.Add
        // would.
        _runningTasks[t.Id] = t;
    }

    /// <summary>
    /// Remove task from waiting list
    /// </summary>
    /// <param name="t">ManagedTask to remove</param>
    /// <returns>True if able to remove the task</returns>
    private bool RemoveWaitingTask(ManagedTask t)
    {
        Log.Debug("Remove waiting task: {Task} - {Id}", t.Task.Description, t.Task.Id);

        if (_waitingTasks.Remove(t))
            return true;

        // FindNextJobDueNow turns a false result into a TaskScheduleException. The catch in
        // FindNextDueTasksAndQueue then ends the start loop for this poll.
        Log.Warning("Failed to remove waiting task: {Task} - {Id}", t.Task.Description, t.Id);

        // This can happen if the task has been updated in the list, causing an evaluation that results in ordering change
        // Assume all is well, since the ID will have been removed already
        return false;
    }

    /// <summary>
    /// Remove task from running tasks list
    /// </summary>
    /// <param name="t">ManagedTask to remove</param>
    /// <returns>True if able to remove the task</returns>
    private bool RemoveRunningTask(ManagedTask t)
    {
        Log.Debug("Remove running task: {Task} - {Id}", t.Task.Description, t.Task.Id);

        if (_runningTasks.ContainsKey(t.Id))
        {
            if (_runningTasks.Remove(t.Id))
                return true;

            Log.Warning("Failed to remove running task: {Task} - {Id}", t.Task.Description, t.Id);

            // lost the race with forced removal, ok
            return false;
        }

        Log.Warning("Failed to remove running task, task not found: {Task} - {Id}", t.Task.Description, t.Id);

        // Either lost the race with forced removal, or some strangeness
        return false;
    }

    /// <summary>
    /// Run a task immediately, remove if not rescheduled
    /// </summary>
    /// <param name="task">Task to run</param>
    /// <param name="cancellationToken"></param>
    /// <returns>The ManagedTask to be run immediately</returns>
    public static async Task<ManagedTask> RunTaskNow(ITaskItem task, CancellationToken cancellationToken = default)
    {
        // Static, so it bypasses _lck, the waiting and running lists and the concurrency limit.
        // The task runs on the caller's flow, and a linked token lets the caller's cancellation
        // reach it.
        using var logC = LogContext.PushProperty("WorkerTaskId", task.Id);

        // Start task now, next due date can be anything
        var t = new ManagedTask(task) {CTS = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken)};
        // Awaited to completion, so LastStatus on the returned task already holds the outcome of
        // this run.
        await RunManagedTask(t);

        return t;
    }

    /// <summary>
    /// Remove task from execution
    /// </summary>
    /// <param name="id">Id of the task to remove</param>
    /// <param name="cancellationToken"></param>
    public async Task RemoveTask(string id, CancellationToken cancellationToken = default)
    {
        Log.Information("Removing tasks for ID: {Id}", id);

        // Lock waiting and running task access
        var locked = await _lck.WaitAsync(SemTimeout, cancellationToken);

        if (!locked)
        {
            Log.Error("Semaphore timeout while removing task: {Id}", id);
            return;
        }

        try
        {
            // Matching is by substring, so an id of "a" selects every task whose Id contains "a".
            // Entries with a null Task or Id are skipped.
            var toRemoveWaiting = _waitingTasks.Where(t => t.Task?.Id != null && t.Task.Id.Contains(id));
            var toCancelRunning = _runningTasks.Values.Where(t => t.Task?.Id != null && t.Task.Id.Contains(id));
            _waitingTasks.RemoveTasks(toRemoveWaiting);
            _runningTasks.RemoveTasks(toCancelRunning);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error removing task ID: {Id} - {Message}", id, e.Message);
        }
        finally
        {
            // Release waiting and running task access
            _lck.Release();
        }
    }

    /// <summary>
    /// When next task is identified, reset timer to execute when due
    /// </summary>
    /// <param name="next">Ordered list of next due waiting task</param>
    /// <exception cref="TaskScheduleException"></exception>
    private void UpdateTimer(ManagedTask next)
    {
        // A due time already passed gives a negative span. For example, 2 s overdue gives -2000
        // ms, which is replaced by the 10 ms backoff instead of being passed to the timer.
        try
        {
            // determine timespan to wait for next due
            var nextDue = next.NextDue!.Value.Subtract(DateTime.UtcNow);

            // Default timer resolution is 15ms in .Net, always use at least 10ms
            if (nextDue < OverdueTimerBackoff)
                nextDue = OverdueTimerBackoff;

            // update the timer
            SetNextDueTimer(nextDue);
        }
        catch (SystemException e)
        {
            // Wrapped so that UpdateTimerForNextWaiting logs it with the task ID instead of
            // failing.
            throw new TaskScheduleException("Error setting next due timer for task " + next.Id + ": " + e.Message, e);
        }
    }

    /// <summary>
    /// Find next due item to start and remove from waiting item list
    /// </summary>
    /// <returns>ITaskItem to run, or null if at max concurrency, or no due tasks waiting</returns>
    /// <exception cref="TaskScheduleException"></exception>
    private ManagedTask? FindNextJobDueNow()
    {
        // AddRunningTask raises this count for each start, which is what ends the loop in
        // FindNextDueTasksAndQueue once the limit is reached. With a maximum of 0 or less, no
        // polling task ever starts.
        if (RunningTasksCount >= _maxConcurrent)
            return null;

        // return first due item in list (below max count)
        // finds first item based on WAITING TASK ordering; nextDue, priority, queueTime
        var first = _waitingTasks.FirstOrDefault();
        // An empty waiting list ends the start loop.
        if (first == null)
            return null;

        // check if ready/due time has elapsed
        var nextDue = first.NextDue!.Value.Subtract(DateTime.UtcNow);
        // The 10 ms tolerance matches OverdueTimerBackoff, so a timer armed with that backoff
        // finds its task due when it fires. For example, a task due in 8 ms is started now,
        // while one due in 12 ms waits for the timer. A task not yet due stays in the list as it
        // is: it is not released below.
        if (nextDue.TotalMilliseconds > 10.0)
            return null;

        try
        {
            // Starts that are late by up to one second are not logged; only longer delays raise
            // the warning.
            if (nextDue.TotalSeconds < -1.0)
            {
                Log.Warning("Task overdue: {Task} - {Id} - Due: {NextDue}", first.Task.Description, first.Id,
                    $"{first.NextDue:yyyy-MM-ddTHH:mm:ssK}");
            }

            // Item is due for starting
            if (RemoveWaitingTask(first) == false)
                throw new TaskScheduleException("Error fetching next due task " + first.Id +
                                                        ": Failed to remove waiting task");

            // re-queue period is max(min-hard-period, first.PollingPeriod) after the start time
            var now = DateTime.UtcNow;
            // DateTime.Add throws ArgumentOutOfRangeException if the period runs past
            // DateTime.MaxValue. The catch below turns that into a TaskScheduleException. Periods
            // under one second are raised to MinPollingPeriod, so 250 ms becomes 1 s.
            var nextSchedule = DateUtils.TruncateSeconds(now.Add(DateUtils.Max(MinPollingPeriod, first.PollingPeriod!.Value)));

            // Create a new managed task for the next schedule
            var t = new ManagedTask(first, nextSchedule);

            // Add task to running tasks list
            AddRunningTask(t);

            // Return due tasks to execute
            return t;
        }
        catch (ArgumentOutOfRangeException e)
        {
            // Only this exception type is wrapped; any other exception goes up unchanged to the
            // caller's catch.
            throw new TaskScheduleException("Error fetching next due task " + first.Id + ": " + e.Message, e);
        }
        finally
        {
            // Release the first readonly item
            first.Dispose();
        }
    }

    /// <summary>
    /// Immediate run once method, starts task and removes after completion
    /// Async-void uses recommended try-catch-all.
    /// </summary>
    /// <param name="t">ManagedTask to execute</param>
    private async void RunTaskOnce(object? t)
    {
        // A state object that is not a ManagedTask is ignored and nothing is removed.
        if (t is not ManagedTask task)
            return;

        // The using scope also covers the removal in the finally block, so removal is
        // logged with this task's ID.
        using var logC = LogContext.PushProperty("WorkerTaskId", task.Id);

        // Allow running task once without interval after the end of the task
        try
        {
            // Run the task
            await RunManagedTask(task);
        }
        finally
        {
            // Delete after completion
            if (await _lck.WaitAsync(SemTimeout))
            {
                try { RemoveRunningTask(task); } finally { _lck.Release(); }
            }
            else
                Log.Error("Semaphore timeout while removing task: {Id}", task.Id);
        }
    }

    /// <summary>
    /// Run method for scheduled tasks with polling interval
    /// </summary>
    /// <param name="task"></param>
    private Task RunJob(ManagedTask task)
    {
        // A new token source is made for every run, so a cancelled previous run does not cancel
        // the next one.
        try
        {
            // Create a new cancellation token source for the task
            task.CTS = new CancellationTokenSource();

            // Start a TAP task immediately
            return Task.Factory.StartNew(RunTaskAndRequeue, task, task.CTS.Token, TaskCreationOptions.LongRunning,
                _scheduler);
        }
        catch (SystemException e)
        {
            throw new TaskStartException("Error creating Task for ManagedTask " + task.Id + ": " + e.Message, e);
        }
    }

    /// <summary>
    /// Run and then enqueue for subsequent evaluation.
    /// </summary>
    /// <param name="t">ManagedTask instance to execute</param>
    private async Task RunTaskAndRequeue(object? t)
    {
        if (t is not ManagedTask task)
            return;

        // log context must be pushed within the task to capture token
        var logC = LogContext.PushProperty("WorkerTaskId", task.Id);

        // The finally block makes sure the task is requeued and the timer updated even if the run
        // throws.
        try
        {
            // Run the task
            await RunManagedTask(task);
        }
        finally
        {
            // Requeue the task
            await RequeueJob(task);

            // Disposed by hand rather than by using, so the property is popped after the requeue
            // but before the timer update. The timer log lines that follow do not carry this
            // WorkerTaskId.
            logC.Dispose();

            // Update timer for next waiting
            await UpdateTimerForNextWaiting(CancellationToken.None);
        }
    }

    /// <summary>
    /// Calls the managed task.Run and manages state changes
    /// </summary>
    /// <param name="task">ManagedTask</param>
    private static async Task RunManagedTask(ManagedTask task)
    {
        Log.Information("Task Begin: {Task} - {Id}", task.Task.Description, task.Id);

        // Use operation to ensure we get an OperationCanceledException during cancellation
        using var op = Operation.Begin("Task End: {Task} - {Id}", task.Task.Description, task.Id);

        // Records the status left by the previous run, before it is overwritten below.
        op.EnrichWith("Status", task.LastStatus);

        // TAP task
        try
        {
            task.LastStatus = ManagedTask.Status.Running;
            // CTS is set before every call: by RunJob, by RunNewTask and by RunTaskNow.
            await task.Task.Run(task.CTS!);
            task.LastStatus = ManagedTask.Status.Success;
            op.Complete();
        }
        catch (OperationCanceledException)
        {
            Log.Warning("Task cancelled {Id}", task.Id);
            task.LastStatus = ManagedTask.Status.Cancelled;
            op.Abandon();
        }
        catch (Exception e)
        {
            // Another exception may be raised when the task is stopped through its cancellation token
            if (task.CTS!.Token.IsCancellationRequested)
                task.LastStatus = ManagedTask.Status.Cancelled;
            else
            {
                // Reached only when the token was not cancelled, so the exception is counted as a
                // real failure.
                Log.Warning(e, "Unexpected error exit from task {Id}", task.Id);
                task.LastStatus = ManagedTask.Status.Failure;
            }

            op.Abandon();
        }
    }

    /// <summary>
    /// Requeue task so that any wait for polling interval is met before next execution
    /// </summary>
    /// <param name="task">ManagedTask to requeue</param>
    /// <param name="cancellationToken">Cancellation</param>
    private async Task RequeueJob(ManagedTask task, CancellationToken cancellationToken = default)
    {
        // Lock waiting and running task access
        var locked = await _lck.WaitAsync(SemTimeout, cancellationToken);

        // On a lock timeout the task stays in the running list and is not requeued.
        if (!locked)
        {
            Log.Error("Semaphore timeout while requeing task: {Id}", task.Id);
            return;
        }

        try
        {
            // requeue only if not marked as removed
            if (!task.Removed && RemoveRunningTask(task))
            {
                // A task is put back in the waiting list only if it was still in the running list.
                // A task whose running entry was already removed, for example by RemoveTask,
                // finishes its current run and is not requeued.
                AddWaitingTask(task);
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "Error requeing worker task - {Id} - {Message}", task.Id, e.Message);
            return;
        }
        finally
        {
            // Release waiting and running task access
            _lck.Release();
        }
    }

    /// <summary>
    /// Poll and queue waiting jobs
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task PollJobs(CancellationToken cancellationToken)
    {
        Log.Information("PollJobs - Running: {Count}, Waiting: {Waiting}, Max: {Max}", RunningTasksCount,
            WaitingTasksCount, _maxConcurrent);

        // find next due tasks to start
        var tasks = await FindNextDueTasksAndQueue(cancellationToken);

        // wait for any started task to complete
        if (tasks.Any())
            await Task.WhenAny(tasks);

        // update timer for next earliest, due now, else null timer
        await UpdateTimerForNextWaiting(cancellationToken);
    }

    /// <summary>
    /// Check if next due task is ready, and if so start it
    /// </summary>
    ///
    /// <exception cref="TaskScheduleException"></exception>
    private async Task<List<Task>> FindNextDueTasksAndQueue(CancellationToken cancellationToken)
    {
        var tasks = new List<Task>();

        // Lock waiting and running task access
        var locked = await _lck.WaitAsync(SemTimeout, cancellationToken);

        // On timeout an empty list is returned, and PollJobs then skips waiting and only updates
        // the timer.
        if (!locked)
        {
            Log.Error("Semaphore timeout on FindNextDueTasksAndQueue");
            return tasks;
        }

        try
        {
            ManagedTask? t;

            // start up to max concurrency
            while ((t = FindNextJobDueNow()) != null)
            {
                // The _timerActive guard means only the first pass through this loop changes the
                // timer. PollJobs re-arms it afterwards for the next waiting task.
                DisableTimer();
                tasks.Add(RunJob(t));
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "Error on FindNextDueTasksAndQueue - {Message}", e.Message);
        }
        finally
        {
            // Release waiting and running task access
            _lck.Release();
        }

        return tasks;
    }

    /// <summary>
    /// Find next due waiting task and update timer
    /// </summary>
    private async Task UpdateTimerForNextWaiting(CancellationToken cancellationToken)
    {
        // Lock waiting and running task access
        var locked = await _lck.WaitAsync(SemTimeout, cancellationToken);

        if (!locked)
        {
            Log.Error("Semaphore timeout on UpdateTimerForNextWaiting");
            return;
        }

        try
        {
            // The first entry is the earliest due under the ordering of the waiting list.
            var t = _waitingTasks.FirstOrDefault();

            // if no next item to run, timer is disabled until next item queued
            if (t != null)
            {
                Log.Debug("Update timer for next earliest, due {NextDue}", $"{t.NextDue:yyyy-MM-ddTHH:mm:ssK}");
                UpdateTimer(t);
            }
            else
            {
                // The timer is left as it is here, not disabled, when nothing is waiting.
                Log.Debug("No tasks due");
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "Error updating timer for next waiting - {Message}", e.Message);
        }
        finally
        {
            // Release waiting and running task access
            _lck.Release();
        }
    }

    /// <summary>
    /// Set the timer interval until next execution
    /// </summary>
    /// <param name="delay">Timespan until next poll</param>
    private void SetNextDueTimer(TimeSpan delay)
    {
        // The period is infinite, so the timer fires once. Each firing must be followed by another
        // UpdateTimer call to keep polling going.
        Log.Debug("Set next due timer, delay: {delay}", delay);

        // overdue or start now
        // if the new timer period is shorter than a pending period, polling will happen earlier
        // so we can always use this method, and callback can always poll; is quick and efficient

        if (_nextDueTimer.Change(delay, Timeout.InfiniteTimeSpan))
        {
            // timer is now active
            _timerActive = true;
        }
        else
        {
            Log.Warning("Failed to update next due timer");
        }
    }

    /// <summary>
    /// Clear next timer, invoked when a new item is started already due
    /// </summary>
    private void DisableTimer()
    {
        // avoid unnecessary sets
        if (!_timerActive)
            return;

        Log.Debug("Disable next due timer");

        // Due time and period of -1 disable further executions
        if (_nextDueTimer.Change(-1, -1))
        {
            // timer is now disabled
            _timerActive = false;
        }
        else
        {
            Log.Warning("Failed to update next due timer to disabled state");
        }
    }

    /// <summary>
    /// Stop all tasks immediately and abort polling
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task Shutdown(CancellationToken cancellationToken = default)
    {
        Log.Information("WorkerService - Shutdown");

        // Lock waiting and running task access
        var locked = await _lck.WaitAsync(SemTimeout, cancellationToken);

        if (!locked)
        {
            Log.Error("Semaphore timeout on Shutdown");
            return;
        }

        try
        {
            // The timer is disabled under the lock so that no poll starts tasks from the lists
            // while they are being cleared.
            DisableTimer();

            // Clear all waiting tasks
            _waitingTasks.RemoveTasks(null);

            // Clear all running tasks
            _runningTasks.RemoveTasks(null);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error on WorkerService shutdown - {Message}", e.Message);
        }
        finally
        {
            // Release waiting and running task access
            _lck.Release();
        }
    }

    /// <summary>
    /// Retrieve a list of all running and waiting tasks
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns>List of tasks</returns>
    public IReadOnlyCollection<ManagedTask>? GetScheduledTasks(CancellationToken cancellationToken = default)
    {
        // This is a blocking Wait, so the calling thread can be held for up to SemTimeout. A
        // timeout returns null instead of an empty list.
        var locked = _lck.Wait(SemTimeout, cancellationToken);

        if (!locked)
        {
            Log.Error("Semaphore timeout on GetScheduledTasks");
            return null;
        }

        try
        {
            var tasks = new List<ManagedTask>();

            // New ManagedTask instances are built from each entry, so callers never get the list
            // entries themselves.
            foreach (var t in _waitingTasks)
            {
                tasks.Add(new ManagedTask(t));
            }

            foreach (var t in _runningTasks.Values)
            {
                tasks.Add(new ManagedTask(t));
            }

            return tasks;
        }
        finally
        {
            _lck.Release();
        }
    }

    /// <summary>
    /// Find a task by ID and return its last status
    /// </summary>
    /// <param name="id">Task to query</param>
    /// <param name="cancellationToken"></param>
    public ManagedTask.Status GetTaskStatus(string id, CancellationToken cancellationToken = default)
    {
        // A lock timeout and an unknown id both return Status.Unknown.
        if (!_lck.Wait(SemTimeout, cancellationToken))
        {
            Log.Error("Semaphore timeout on Shutdown");
            return ManagedTask.Status.Unknown;
        }

        try
        {
            // search waiting tasks
            var t = _waitingTasks.FirstOrDefault(t => t.Id == id);
            // Waiting entries are searched first, so if an id is in both lists the waiting entry's
            // status wins.
            t ??= _runningTasks.ContainsKey(id) ? _runningTasks[id] : null;

            // may return null if not found
            return t?.LastStatus ?? ManagedTask.Status.Unknown;
        }
        finally
        {
            _lck.Release();
        }
    }

    /// <summary>
    /// Find a task by ID and request cancellation
    /// </summary>
    /// <param name="id">Task to cancel</param>
    /// <param name="cancellationToken"></param>
    public void CancelTask(string id, CancellationToken cancellationToken = default)
    {
        if (!_lck.Wait(SemTimeout, cancellationToken))
        {
            Log.Error("Semaphore timeout on Shutdown");
            return;
        }

        try
        {
            // search waiting tasks
            var t = _waitingTasks.FirstOrDefault(t => t.Id == id);
            t ??= _runningTasks.ContainsKey(id) ? _runningTasks[id] : null;
            // A waiting entry holds the token source of its last run. RunJob gives every new run a
            // fresh source, so cancelling here does not reach a run that has not started yet.
            t?.CTS?.Cancel();
        }
        finally
        {
            _lck.Release();
        }
    }

    #region IDisposable pattern

    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Disposing the timer stops further callbacks. Calls after disposal that reach
                // Timer.Change will throw.
                _nextDueTimer.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion // IDisposable pattern
}
