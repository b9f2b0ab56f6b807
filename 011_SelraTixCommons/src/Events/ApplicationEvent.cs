/*
 * Base type for published events; it carries a source object that must not be null, and a null
 * source throws ArgumentNullException.
 */
using System;

namespace SelraTix.Commons.Events
{
    public class ApplicationEvent
    {
        private object source;

        public ApplicationEvent(object source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("null event source");
            }

            this.source = source;
        }

        public object Source
        {
            get { return this.source;  }
        }
    }
}
