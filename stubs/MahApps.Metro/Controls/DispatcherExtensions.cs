// Stand-in for MahApps.Metro's DispatcherExtensions (the package is not served here): runs an action on
// the object's dispatcher thread, over WPF's own Dispatcher.
using System;
using System.Windows.Threading;

namespace MahApps.Metro.Controls
{
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Runs the action at once on the dispatcher's thread, or synchronously through the dispatcher
        /// from any other thread.
        /// </summary>
        public static void Invoke(this DispatcherObject dispatcherObject, Action invokeAction)
        {
            if (dispatcherObject.Dispatcher.CheckAccess())
            {
                invokeAction();
            }
            else
            {
                dispatcherObject.Dispatcher.Invoke(invokeAction);
            }
        }
    }
}
