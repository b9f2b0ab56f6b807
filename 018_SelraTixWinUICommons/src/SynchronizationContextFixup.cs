using System;
using System.Threading;

using Microsoft.UI.Dispatching;

namespace SelraTix.WinUI.Commons
{
    /// <summary>
    /// Synchronization context of the UI thread that posts continuations to its dispatcher queue.
    /// Send runs inline on the UI thread and otherwise waits for the queued callback, so awaits that
    /// resume on this context always come back to the UI thread.
    /// </summary>
    public class SynchronizationContextFixup : SynchronizationContext
    {
        private readonly DispatcherQueue _dispatcherQueue;

        public SynchronizationContextFixup(DispatcherQueue dispatcherQueue)
        {
            _dispatcherQueue = dispatcherQueue;
        }

        public override void Post(SendOrPostCallback d, object? state)
        {
            _dispatcherQueue.TryEnqueue(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (_dispatcherQueue.HasThreadAccess)
            {
                d(state);
                return;
            }

            Exception? error = null;
            using var done = new ManualResetEventSlim();
            var queued = _dispatcherQueue.TryEnqueue(() =>
            {
                try
                {
                    d(state);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    done.Set();
                }
            });

            if (!queued)
                throw new InvalidOperationException("The dispatcher queue did not accept the work.");

            done.Wait();
            if (error is not null)
                throw new System.Reflection.TargetInvocationException(error);
        }

        public override SynchronizationContext CreateCopy()
        {
            return new SynchronizationContextFixup(_dispatcherQueue);
        }
    }
}
