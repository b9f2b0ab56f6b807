/*
 * Application event passed an empty string to its base, carrying an optional progress callback
 * that stays null when none is given.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class DatabaseOpenedWithTransformAppliedEvent : ApplicationEvent
    {
        public DatabaseOpenedWithTransformAppliedEvent(ProgressCallback progressCallback = null) : base(string.Empty)
        {
            ProgressCallback = progressCallback;
        }

        public ProgressCallback ProgressCallback { get; private set; }
    }
}
