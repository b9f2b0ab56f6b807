/*
 * Splits a documentation section into a type name and a description: for "Foo. Lists items.\nMore"
 * the name is "Foo" and the description is "Lists items.\nMore"; without ". " the whole first
 * line, minus trailing periods, becomes the name.
 */
using System;

namespace MasterWrapper.UI.PsadtDocs
{
    internal class PsadtTypeItem
    {
        public PsadtTypeItem(string section)
        {
            var parts = section.Trim().Split('\n', 2);
            var period = parts[0].IndexOf(". ", StringComparison.Ordinal);
            var summary = period < 0 ? string.Empty : parts[0].Substring(period + 2);
            TypeName = (period < 0 ? parts[0] : parts[0].Substring(0, period)).Trim().TrimEnd('.');
            Description = $"{summary}\n{(parts.Length > 1 ? parts[1] : string.Empty)}".Trim();
        }

        public string TypeName { get; }
        public string Description { get; }
    }
}
