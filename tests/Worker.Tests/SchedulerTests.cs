using Belrofen.Common;
using Belrofen.Reserva.WorkerService.Services;

namespace Worker.Tests;

public class SchedulerTests
{
    /// <summary>
    /// Records each run in a shared list; a hold keeps the run going until it is cancelled.
    /// </summary>
    private class RecordingTask : ITaskItem
    {
        private readonly List<string> _runs;
        private readonly bool _hold;

        public RecordingTask(string id, List<string> runs, bool hold = false)
        {
            Id = id;
            _runs = runs;
            _hold = hold;
        }

        public string Id { get; }
        public string Description => "Test task " + Id;
        public bool Cancelled { get; private set; }

        public async Task Run(CancellationTokenSource cts)
        {
            lock (_runs) _runs.Add(Id);
            if (!_hold) return;
            try
            {
                await Task.Delay(Timeout.Infinite, cts.Token);
            }
            catch (OperationCanceledException)
            {
                Cancelled = true;
                throw;
            }
        }
    }

    private static async Task<bool> WaitFor(Func<bool> condition, int seconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end)
        {
            if (condition()) return true;
            await Task.Delay(50);
        }
        return condition();
    }

    private static int Count(List<string> runs, string id)
    {
        lock (runs) return runs.Count(r => r == id);
    }

    [Fact]
    public async Task DueTasksRunInOrderAndAreRescheduled()
    {
        var runs = new List<string>();
        using var worker = new WorkerService(1);

        // Both are first due one period from now; with one slot the lower Id starts first.
        await worker.AddTask(new RecordingTask("b", runs), TimeSpan.FromSeconds(1), false);
        await worker.AddTask(new RecordingTask("a", runs), TimeSpan.FromSeconds(1), false);

        Assert.True(await WaitFor(() => Count(runs, "a") >= 2 && Count(runs, "b") >= 2));
        lock (runs) Assert.Equal("a", runs[0]);
        await worker.Shutdown();
    }

    [Fact]
    public async Task OneOffTaskRunsOnceAndIsDropped()
    {
        var runs = new List<string>();
        using var worker = new WorkerService();
        await worker.AddTask(new RecordingTask("once-ConnectorTask", runs), TimeSpan.FromHours(1), false);

        await worker.AddTask(new RecordingTask("once", runs));

        Assert.True(await WaitFor(() => Count(runs, "once") == 1 && worker.RunningTasksCount == 0));
        // Only the scheduled task whose Id contains the one-off's Id is left waiting.
        Assert.Equal(1, worker.WaitingTasksCount);
        await worker.Shutdown();
    }

    [Fact]
    public async Task ReAddingAWaitingTaskTakesTheNewSchedule()
    {
        var runs = new List<string>();
        using var worker = new WorkerService();

        await worker.AddTask(new RecordingTask("conn-ConnectorTask", runs), TimeSpan.FromHours(1), false);
        await worker.AddTask(new RecordingTask("conn-ConnectorTask", runs), TimeSpan.FromHours(1), true);

        Assert.True(await WaitFor(() => Count(runs, "conn-ConnectorTask") == 1, 5));
        await worker.Shutdown();
    }

    [Fact]
    public async Task RemoveTaskCancelsRunningAndDropsWaitingTasksOfTheId()
    {
        var runs = new List<string>();
        using var worker = new WorkerService();
        var running = new RecordingTask("c1-ConnectorTask", runs, hold: true);

        await worker.AddTask(running, TimeSpan.FromSeconds(1));
        await worker.AddTask(new RecordingTask("c1-SyncResourceTask", runs), TimeSpan.FromHours(1), false);
        await worker.AddTask(new RecordingTask("c2-SyncResourceTask", runs), TimeSpan.FromHours(1), false);
        Assert.True(await WaitFor(() => Count(runs, "c1-ConnectorTask") == 1));

        await worker.RemoveTask("c1");

        Assert.True(await WaitFor(() => running.Cancelled));
        Assert.Equal(0, worker.RunningTasksCount);
        Assert.Equal(1, worker.WaitingTasksCount);
        await Task.Delay(1500);
        Assert.Equal(1, Count(runs, "c1-ConnectorTask"));

        await worker.Shutdown();
        Assert.Equal(0, worker.WaitingTasksCount);
    }
}
