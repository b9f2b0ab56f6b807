/*
 * Runs actions one at a time on a chain of task continuations, where each new action cancels the
 * token handed to the one before it.
 */
namespace SelraTix.Commons
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class SingleTaskWorker
    {
        Task worker;

        CancellationTokenSource tokenSource;

        readonly object workerLock = new object();

        public SingleTaskWorker()
        {
            this.tokenSource = new CancellationTokenSource();

            // A finished no-op task gives the first Execute something to continue from.
            this.worker = Task.Run(() => { return; }, this.tokenSource.Token);

            this.worker.Wait(); // Blocks until the worker is initially setup
        }

        public bool IsBusy
        {
            get
            {
                lock (this.workerLock)
                {
                    return !this.worker.IsCompleted;
                }
            }
        }

        public void Execute(Action<CancellationToken> actionToContinue)
        {
            lock (this.workerLock)
            {
                // A queued earlier action is then skipped, and a running one sees cancellation.
                this.tokenSource.Cancel();

                this.tokenSource = new CancellationTokenSource();
                CancellationToken token = tokenSource.Token;

                // LazyCancellation keeps a cancelled step from finishing before its antecedent, so
                // actions never overlap.
                this.worker = this.worker.ContinueWith(
                    (task) =>
                    {
                        actionToContinue(token);
                    }, 
                    token,
                    TaskContinuationOptions.LazyCancellation,
                    TaskScheduler.Current);
            }
        }

        public void Wait()
        {
            lock (this.workerLock)
            {
                // Execute and IsBusy wait while this blocks, since the lock is held.
                this.worker.Wait();
            }
        }
    }
}
