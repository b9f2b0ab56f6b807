/*
 * Runs scheduled asynchronous work strictly one item at a time, in scheduling order, on a single
 * background loop; Stop lets queued work finish and blocks until the loop ends.
 */
using System.Collections.Concurrent;
using System.Diagnostics;

namespace MasterWrapper.UI.PowerShell;

public class SyncBackgroundTaskScheduler
{
    private readonly BlockingCollection<Func<Task>> _tasks;
    private readonly CancellationTokenSource _cts;
    private readonly Task _worker;

    public SyncBackgroundTaskScheduler()
    {
        _tasks = new BlockingCollection<Func<Task>>();
        _cts = new CancellationTokenSource();
        // Unwrap makes _worker complete when the whole async loop ends rather than at its first
        // await, and that completion is what Stop waits on.
        _worker = Task.Factory.StartNew(Worker, _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap();
    }

    public void Schedule(Func<Task> task)
    {
        _tasks.TryAdd(task);
    }

    public void Stop()
    {
        _cts.Cancel();
        _tasks.CompleteAdding();
        _worker.Wait();
    }

    private async Task Worker()
    {
        foreach (var task in _tasks.GetConsumingEnumerable())
        {
            // Each task is awaited before the next starts; an exception is traced and the worker
            // moves on to later tasks.
            try
            {
                await task();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }
    }
}
