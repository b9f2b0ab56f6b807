namespace SelraTix.Presentation
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// ICommand over delegates with a typed parameter (the base of CommandDelegate and AppCommand). A
    /// missing canExecuteMethod means always executable; WPF re-queries CanExecute on
    /// CommandManager.RequerySuggested and on RaiseCanExecuteChanged. A parameter that is not a T is
    /// passed as default(T).
    /// </summary>
    public class CommandDelegate<T> : ICommand, IRaiseCanExecuteChanged
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;
        private EventHandler canExecuteChanged;

        public CommandDelegate(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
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

        public bool CanExecute(object parameter)
        {
            return canExecuteMethod == null || canExecuteMethod(parameter is T value ? value : default);
        }

        public void Execute(object parameter)
        {
            executeMethod(parameter is T value ? value : default);
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
