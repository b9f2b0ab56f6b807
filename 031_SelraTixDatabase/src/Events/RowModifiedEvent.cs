/*
 * Reports a change to one data object. The single-argument constructor leaves OldValue null, so a
 * null OldValue does not show whether a previous value was supplied.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Database.Events
{
    public class RowModifiedEvent : ApplicationEvent
    {
        #region Properties

        public MsiDataObject DataObject { get; private set; }

        public object OldValue { get; private set; }

        #endregion

        internal RowModifiedEvent(MsiDataObject dataObject)
            : base(string.Empty)
        {
            DataObject = dataObject;
        }

        internal RowModifiedEvent(MsiDataObject dataObject, object oldValue)
            : base(string.Empty)
        {
            DataObject = dataObject;
            OldValue = oldValue;
        }
    }
}
