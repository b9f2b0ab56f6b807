namespace SelraTix.UI.IniFiles {
    public partial class IniFileEditorFlyout : MahApps.Metro.Controls.Flyout {
        /// <summary>
        /// Code-behind only; the flyout's content and bindings come from its XAML, which
        /// InitializeComponent loads.
        /// </summary>
        public IniFileEditorFlyout() {
            InitializeComponent();
        }

        /// <summary>
        /// The model writes a field only through its commit command (queued until a new file is
        /// inserted); the field's Tag holds that command, run when the field is left.
        /// </summary>
        private void CommitOnLostFocus(object sender, System.Windows.RoutedEventArgs e) {
            ((sender as System.Windows.FrameworkElement)?.Tag as System.Windows.Input.ICommand)?.Execute(null);
        }
    }
}
