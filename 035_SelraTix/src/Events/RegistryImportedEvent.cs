/*
 * Application event whose Tables property lists four table names; every instance shares one static
 * list, exposed as read-only.
 */
using System.Collections.Generic;
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class RegistryImportedEvent : ApplicationEvent
    {
        public RegistryImportedEvent() : base(string.Empty)
        { }

        public IReadOnlyList<string> Tables => _Tables;
        private static readonly IReadOnlyList<string> _Tables = new List<string>() { "Registry", "Component", "FeatureComponents", "Feature" };
    }
}
