/*
 * Holds the fields of one Verb table row in two forms: a detached property bag for the edit
 * window, and a model bound directly to a row.
 */
using SelraTix.Database;
using SelraTix.Models;

namespace SelraTix.UI.FileExtensions {
    /// <summary>
    /// A plain untyped holder with no link to any row and no change notification; copying values to
    /// or from the database is left to the code that uses it.
    /// </summary>
    public class ExtensionVerbEditWindowModel {
        public object ExtensionFK { get; set; }
        public object Verb { get; set; }
        public object Command { get; set; }
        public object Argument { get; set; }
        public object Sequence { get; set; }
    }

    /// <summary>
    /// Each property reads and writes its column on Row directly, so a set changes the row
    /// immediately and then raises the change notification.
    /// </summary>
    public class ExtensionVerbModel : GenericSmartUIEditorModel {
        public ExtensionVerbModel(MsiDataRow row) : base(row) { }

        public object ExtensionFK {
            get => Row["Extension_"].Value;
            set {
                Row["Extension_"].Value = value;
                OnPropertyChanged(nameof(ExtensionFK));
            }
        }

        public object Verb {
            get => Row["Verb"].Value;
            set {
                Row["Verb"].Value = value;
                OnPropertyChanged(nameof(Verb));
            }
        }

        public object Command {
            get => Row["Command"].Value;
            set {
                Row["Command"].Value = value;
                OnPropertyChanged(nameof(Command));
            }
        }

        public object Argument {
            get => Row["Argument"].Value;
            set {
                Row["Argument"].Value = value;
                OnPropertyChanged(nameof(Argument));
            }
        }

        public object Sequence {
            get => Row["Sequence"].Value;
            set {
                Row["Sequence"].Value = value;
                OnPropertyChanged(nameof(Sequence));
            }
        }
    }
}
