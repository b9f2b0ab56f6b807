/*
 * Lets code queue work on the UI thread as a task it can await.
 */
using System;
using System.Threading.Tasks;

using Microsoft.UI.Dispatching;

namespace SelraTix.WinUI.Commons
{
    public interface IUIDispatcher
    {
        Task EnqueueAsync(Action action, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal);
    }
}
