// Stands in for CommunityToolkit.WinUI.Extensions, which NuGet does not serve here: the dispatcher, timer and
// visual-tree extensions the repo calls, doing what the toolkit's do.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace CommunityToolkit.WinUI;

public static class DispatcherQueueExtensions
{
    public static Task EnqueueAsync(this DispatcherQueue dispatcher, Action function,
        DispatcherQueuePriority priority = DispatcherQueuePriority.Normal) =>
        EnqueueAsync<object?>(dispatcher, () => { function(); return null; }, priority);

    public static Task<T> EnqueueAsync<T>(this DispatcherQueue dispatcher, Func<T> function,
        DispatcherQueuePriority priority = DispatcherQueuePriority.Normal) =>
        EnqueueAsync(dispatcher, () => Task.FromResult(function()), priority);

    public static Task EnqueueAsync(this DispatcherQueue dispatcher, Func<Task> function,
        DispatcherQueuePriority priority = DispatcherQueuePriority.Normal) =>
        EnqueueAsync<object?>(dispatcher, async () => { await function().ConfigureAwait(false); return null; }, priority);

    /// <summary>Runs the function on the dispatcher's thread (at once when already on it) and gives its result.</summary>
    public static Task<T> EnqueueAsync<T>(this DispatcherQueue dispatcher, Func<Task<T>> function,
        DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
    {
        if (dispatcher.HasThreadAccess)
        {
            try
            {
                return function() ?? Task.FromException<T>(new InvalidOperationException("The Task returned by function cannot be null."));
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        var completion = new TaskCompletionSource<T>();
        if (!dispatcher.TryEnqueue(priority, async () =>
            {
                try
                {
                    completion.SetResult(await function().ConfigureAwait(false));
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            }))
        {
            completion.SetException(new InvalidOperationException("Failed to enqueue the operation"));
        }

        return completion.Task;
    }
}

public static class DispatcherQueueTimerExtensions
{
    private static readonly ConditionalWeakTable<DispatcherQueueTimer, Action> DebounceActions = new();

    /// <summary>
    /// Runs the action once the timer has not been called again for the interval (with immediate: at the first
    /// call, then not again until the interval has passed).
    /// </summary>
    public static void Debounce(this DispatcherQueueTimer timer, Action action, TimeSpan interval, bool immediate = false)
    {
        var timerIsRunning = timer.IsRunning;

        timer.Stop();
        timer.Tick -= Timer_Tick;
        timer.Interval = interval;
        timer.IsRepeating = false;

        if (immediate)
        {
            DebounceActions.Remove(timer);
            timer.Start();
            if (!timerIsRunning)
            {
                action();
            }

            return;
        }

        DebounceActions.AddOrUpdate(timer, action);
        timer.Tick += Timer_Tick;
        timer.Start();
    }

    private static void Timer_Tick(DispatcherQueueTimer sender, object args)
    {
        sender.Tick -= Timer_Tick;
        sender.Stop();

        if (DebounceActions.TryGetValue(sender, out var action))
        {
            DebounceActions.Remove(sender);
            action();
        }
    }
}

public static class DependencyObjectExtensions
{
    /// <summary>The first descendant of type T in the visual tree, depth first; null when there is none.</summary>
    public static T? FindDescendant<T>(this DependencyObject element)
        where T : notnull, DependencyObject
    {
        var count = VisualTreeHelper.GetChildrenCount(element);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(element, i);
            if (child is T result)
            {
                return result;
            }

            if (FindDescendant<T>(child) is { } descendant)
            {
                return descendant;
            }
        }

        return null;
    }
}
