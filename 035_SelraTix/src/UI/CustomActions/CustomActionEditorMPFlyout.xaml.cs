namespace SelraTix.UI.CustomActions {
    using System.Windows;
    using MahApps.Metro.Controls;

    public partial class CustomActionEditorMPFlyout : Flyout {

        /// <summary>
        /// Layout comes from the partial class's markup, loaded when created.
        /// </summary>
        public CustomActionEditorMPFlyout() {
            // Named elements from the markup are null until this runs.
            InitializeComponent();
        }

        /// <summary>
        /// The view model has no command to close this flyout; IsOpen is bound two-way to its
        /// IsCustomActionEditorMPFlyoutOpened.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e) {
            IsOpen = false;
        }
    }
}
