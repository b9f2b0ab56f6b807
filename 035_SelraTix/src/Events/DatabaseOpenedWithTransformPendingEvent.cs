/*
 * Application event with the same optional progress callback as the plain opened event; listeners
 * should check it for null, since it defaults to null.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class DatabaseOpenedWithTransformPendingEvent : ApplicationEvent
    {
        public DatabaseOpenedWithTransformPendingEvent(ProgressCallback progressCallback = null) : base(string.Empty)
        {
            ProgressCallback = progressCallback;
        }

        public ProgressCallback ProgressCallback { get; private set; }
    }
}
