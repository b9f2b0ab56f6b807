/*
 * Wraps a task for WPF binding: the constructor starts watching it, and once it ends in any state,
 * change notifications tell bound views to re-read its status and result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Threading;
using SelraTix.WPF.Commons;

namespace SelraTix.WPF.Commons
{
    public class ObservableTask<TResult> : ObservableObject
    {
        public ObservableTask(Task<TResult> task)
        {
            _task = task;
            // Not awaited, so the constructor returns at once.
            WatchTaskAsync(task);
        }
        private readonly Task<TResult> _task;

        public Task<TResult> Task
        {
            get { return _task; }
        }

        public bool IsCompleted
        {
            get { return _task.IsCompleted; }
        }

        public bool IsFaulted
        {
            get { return _task.IsFaulted; }
        }

        public TResult Result
        {
            // Yields default until the task succeeds, so reading never blocks or rethrows.
            get { return _task.Status == TaskStatus.RanToCompletion ? _task.Result : default(TResult); }
        }

        private async Task WatchTaskAsync(Task task)
        {
            // The finally block notifies on success, fault or cancellation alike.
            try
            {
                await task;
            }
            finally
            {
                OnPropertyChanged("IsCompleted");
                OnPropertyChanged("IsFaulted");
                OnPropertyChanged("Result");
            }
        }
    }
}
