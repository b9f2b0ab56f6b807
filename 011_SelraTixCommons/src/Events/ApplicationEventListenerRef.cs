/*
 * Pairs a listener method with its declaring type and the EventListenerAttribute that registered
 * it; at dispatch time an instance of Owner is looked up and MethodInfo is invoked on it.
 */
using System;
using System.Reflection;

namespace SelraTix.Commons.Events
{
    public class ApplicationEventListenerRef
    {
        public ApplicationEventListenerRef(Type owner, EventListenerAttribute attribute, MethodInfo methodInfo)
        {
            this.Owner = owner;
            this.Attribute = attribute;
            this.MethodInfo = methodInfo;
        }


        public Type Owner { get; private set; }

        public EventListenerAttribute Attribute { get; private set; }

        public MethodInfo MethodInfo { get; private set; }
    }
}
