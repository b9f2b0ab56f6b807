using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelraTix.WinUI.Commons
{
    /// <summary>
    /// Starts a cancellable task at construction and raises change notifications for its state when
    /// it ends, so the UI can bind a busy indicator (IsCompleted) and an error (IsFaulted, Fault).
    /// </summary>
    public class ObservableTask : ObservableObject
    {
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Task _task;

        public ObservableTask(Func<CancellationToken, Task> taskFactory)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            // The factory runs now, before the caller stores this instance.
            _task = taskFactory(_cancellationTokenSource.Token);
            _ = WatchTaskAsync(_task);
        }

        public Task Task => _task;

        public bool IsCompleted => _task.IsCompleted;

        public bool IsFaulted => _task.IsFaulted;

        public bool IsCanceled => _task.IsCanceled;

        /// <summary>
        /// Message of the first exception of a faulted task; null otherwise.
        /// </summary>
        public string? Fault => _task.Exception?.InnerException?.Message ?? _task.Exception?.Message;

        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }

        private async Task WatchTaskAsync(Task task)
        {
            try
            {
                await task;
            }
            catch
            {
                // The state is read from the task itself.
            }

            OnPropertyChanged(nameof(IsCompleted));
            OnPropertyChanged(nameof(IsFaulted));
            OnPropertyChanged(nameof(IsCanceled));
            OnPropertyChanged(nameof(Fault));
        }
    }
}
