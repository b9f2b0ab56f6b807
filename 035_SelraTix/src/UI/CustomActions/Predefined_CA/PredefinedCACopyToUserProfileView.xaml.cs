using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SelraTix.UI.CustomActions.Predefined_CA {
    public partial class PredefinedCACopyToUserProfileView : UserControl {
        /// <summary>
        /// View for the Copy to UserProfile action; its fields bind to the matching view model.
        /// </summary>
        public PredefinedCACopyToUserProfileView() {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the field's write command (its Tag) once the changed value has reached the model.
        /// </summary>
        private void WriteOnSourceUpdated(object sender, DataTransferEventArgs e) {
            ((sender as FrameworkElement)?.Tag as ICommand)?.Execute(null);
        }
    }
}
