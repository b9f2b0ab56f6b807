/*
 * Wraps one merge module table row and exposes its ModuleID, Language and Version columns as
 * bindable string properties. Each getter reads the column from the row, and each setter writes
 * the column and then raises a change notification so that bound views refresh.
 */
using MahApps.Metro.IconPacks;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.UI.Common;

namespace SelraTix.UI.MergeModules
{
    public class MergeModuleEditorModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// The row goes to the base class, which exposes it as Row; the three properties below keep
        /// no state of their own.
        /// </summary>
        public MergeModuleEditorModel(MsiDataRow row)
            : base(row)
        {
        }

        public string ModuleID
        {
            get => Row["ModuleID"].ValueAsString();
            set
            {
                Row["ModuleID"].Value = value;
                OnPropertyChanged(nameof(ModuleID));
            }
        }

        public string Language
        {
            get => Row["Language"].ValueAsString();
            set
            {
                Row["Language"].Value = value;
                OnPropertyChanged(nameof(Language));
            }
        }

        public string Version
        {
            get => Row["Version"].ValueAsString();
            set
            {
                Row["Version"].Value = value;
                OnPropertyChanged(nameof(Version));
            }
        }
    }
}
