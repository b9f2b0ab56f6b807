/*
 * Application event exposing, through Tables, nine table names held in one static list that every
 * instance shares.
 */
using System.Collections.Generic;
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class TemplateAppliedEvent : ApplicationEvent
    {
        public TemplateAppliedEvent() : base(string.Empty)
        { }
        public IReadOnlyList<string> Tables => _Tables;
        private static readonly IReadOnlyList<string> _Tables = new List<string>() { "_Streams", "Binary", "CustomAction", "Registry", "Property", "Component", "FeatureComponents", "Feature", "InstallExecuteSequence" };
    }
}
