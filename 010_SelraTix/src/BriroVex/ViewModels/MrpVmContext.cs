using System.Collections.Generic;
using System.Linq;
using BriroVex.Models;
using BriroVex.Snapshots;
using SelraTix.Msi.Builder;
using SelraTix.Package;

namespace BriroVex.ViewModels
{
    /// <summary>
    /// What the repackager's steps share: the differences the capture found and the file and registry
    /// trees built from them on first use, where exclusions are chosen.
    /// </summary>
    public class MrpVmContext
    {
        /// <summary>
        /// Set once the snapshots taken before and after the installation are compared.
        /// </summary>
        public SnapshotDifferences Differences { get; set; }

        public CapturedFileTree FileTree { get; private set; }

        public CapturedRegistryTree RegistryTree { get; private set; }

        /// <summary>
        /// The captured registry values in the form the MSI builder imports.
        /// </summary>
        public IReadOnlyCollection<RegistryImportItem> RegistryDiff =>
            Differences.Registries.Select(item => new RegistryImportItem
            {
                Key = item.Key,
                Name = item.Name,
                Type = new RegistryType(item.Type),
                Value = item.Value,
                OriginalValue = item.OriginalValue
            }).ToList();

        public void InitFileTree()
        {
            FileTree = new CapturedFileTree(Differences.Files);
        }

        public void InitRegistryTree()
        {
            RegistryTree = new CapturedRegistryTree(RegistryDiff);
        }
    }
}
