/*
 * Application event that may carry a progress callback for listeners; the callback defaults to
 * null and only the constructor sets it.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class DatabaseOpenedEvent : ApplicationEvent
    {
        public DatabaseOpenedEvent(ProgressCallback progressCallback = null) : base(string.Empty)
        {
            ProgressCallback = progressCallback;
        }
        public ProgressCallback ProgressCallback { get; private set; }
    }
}
