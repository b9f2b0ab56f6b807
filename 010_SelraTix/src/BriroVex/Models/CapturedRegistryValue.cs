namespace BriroVex.Models
{
    using System;
    using SelraTix.Msi.Builder;

    /// <summary>
    /// A captured registry value, in the form the MSI builder imports.
    /// </summary>
    public class CapturedRegistryValue : CapturedTreeItem<CapturedRegistry>
    {
        public CapturedRegistryValue(CapturedRegistry parent, RegistryImportItem registry)
            : base(parent)
        {
            Registry = registry;
        }

        public RegistryImportItem Registry { get; }

        public override bool Match(string searchCriteria)
        {
            return (Registry.Name?.IndexOf(searchCriteria, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0 ||
                (Registry.Value?.ToString()?.IndexOf(searchCriteria, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0;
        }

        public override string ToString() => Registry.Name;
    }
}
