using SelraTix.Commons.Events;

namespace SelraTix.Database.Events
{
    /// <summary>
    /// Indicates that the code page of the Database has been modified
    /// </summary>
    public class DatabaseCodePageModifiedEvent : ApplicationEvent
    {
        /// <summary>
        /// The event carries no payload, so it is raised with an empty string.
        /// </summary>
        public DatabaseCodePageModifiedEvent() : base(string.Empty)
        {
            //Intentionally blank
        }
    }
}
