using System;
using System.Threading.Tasks;

using Microsoft.UI.Dispatching;

namespace SelraTix.WinUI.Commons
{
    /// <summary>
    /// Runs actions on the thread of the given dispatcher queue (the UI thread of a window).
    /// </summary>
    public class UIDispatcher : IUIDispatcher
    {
        private readonly DispatcherQueue _dispatcherQueue;

        public UIDispatcher(DispatcherQueue dispatcherQueue)
        {
            _dispatcherQueue = dispatcherQueue;
        }

        /// <summary>
        /// On the UI thread the action runs at once; otherwise it is queued. The task ends with the
        /// action's exception if it throws, and faults when the queue refuses the work (shut down).
        /// </summary>
        public Task EnqueueAsync(Action action, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
        {
            if (_dispatcherQueue.HasThreadAccess)
            {
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception ex)
                {
                    return Task.FromException(ex);
                }
            }

            var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!_dispatcherQueue.TryEnqueue(priority, () =>
                {
                    try
                    {
                        action();
                        completion.SetResult();
                    }
                    catch (Exception ex)
                    {
                        completion.SetException(ex);
                    }
                }))
            {
                completion.SetException(new InvalidOperationException("The dispatcher queue did not accept the work."));
            }

            return completion.Task;
        }
    }
}
