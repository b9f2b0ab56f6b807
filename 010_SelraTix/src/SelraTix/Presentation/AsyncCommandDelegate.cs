namespace SelraTix.Presentation
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    /// <summary>
    /// The asynchronous counterpart of CommandDelegate&lt;T&gt; (the base of AsyncCommandDelegate and
    /// AsyncAppCommand). Bound as an ICommand, Execute starts ExecuteAsync without waiting, so an
    /// exception reaches the dispatcher; callers that await use ExecuteAsync.
    /// </summary>
    public class AsyncCommandDelegate<T> : ICommand, IAsyncCommand<T>
    {
        private readonly Func<T, Task> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;
        private EventHandler canExecuteChanged;

        public AsyncCommandDelegate(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public ICommand Command => this;

        public bool CanExecute(object parameter)
        {
            return canExecuteMethod == null || canExecuteMethod(parameter is T value ? value : default);
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter is T value ? value : default);
        }

        public Task ExecuteAsync(T parameter)
        {
            return executeMethod(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
