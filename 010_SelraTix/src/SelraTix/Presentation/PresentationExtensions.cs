namespace SelraTix.Presentation
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Runs code on the application's UI thread: RunOnUIThread waits for it (directly when already on
    /// that thread), RunOnUIThreadAsync queues it. Without a WPF application the code runs on the
    /// calling thread.
    /// </summary>
    public static class PresentationExtensions
    {
        public static void RunOnUIThread(this Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return;
            }

            dispatcher.Invoke(action, priority);
        }

        public static T RunOnUIThread<T>(this Func<T> func, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                return func();
            }

            return dispatcher.Invoke(func, priority);
        }

        public static Task RunOnUIThreadAsync(this Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                action();
                return Task.CompletedTask;
            }

            return dispatcher.BeginInvoke(action, priority).Task;
        }
    }
}
