/*
 * Holds models for importing data sources. One entry carries a name, a driver, a bitness flag with
 * a display label, and an observable attribute list. A plain attribute record is edited in a
 * window whose view model sets Confirmed only when the confirm command runs.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Windows.Input;

namespace SelraTix.UI.ODBC
{
    internal class ODBCDataSourceImportModel
    {
        /// <summary>
        /// Gives each bitness flag value its display label.
        /// </summary>
        private static readonly IDictionary<bool, string> Is64BitDictionary = new SafeKeyAccessDictionary<bool, string>()
        {
            {false, "32bit"},
            {true, "64bit"}
        };

        public ObservableList<ODBCDataSourceAttributeImportModel> Attributes { get; } = new ObservableList<ODBCDataSourceAttributeImportModel>();

        public string DataSource { get; set; } = null!;

        public string Driver { get; set; } = null!;

        public bool Is64Bit { get; set; }

        public string Is64BitDisplayValue
        {
            get
            {
                // If the lookup comes back empty, the label falls back to "ERROR".
                var result = Is64BitDictionary[Is64Bit];
                if (result.IsNotEmpty()) return result;
                return "ERROR";
            }
        }
    }

    internal class ODBCAttributeWindowModel
    {
        public string ForeignKey { get; set; } = null!;
        public string Attribute { get; set; } = null!;
        public string Value { get; set; } = null!;
    }

    internal class ODBCAttributeWindowViewModel : WindowViewModel
    {
        public ODBCAttributeWindowViewModel(ODBCAttributeWindowModel attribute)
        {
            SelectedModel = attribute;
            // Confirmed is set before the window closes, so the caller can read it afterwards;
            // Cancel closes without it, leaving it false.
            ConfirmCommand = new CommandDelegate(() =>
            {
                Confirmed = true;
                CloseWindow();
            });
            CancelCommand = new CommandDelegate(Cancel);
        }
        public ICommand ConfirmCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ODBCAttributeWindowModel SelectedModel { get; set; }

        public bool Confirmed { get; private set; }

        private void Cancel()
        {
            CloseWindow();
        }
    }
}
