namespace SelraTix.Toolbox.UI.Intune
{
    public partial class EditIntuneAppTemplateDialog : Microsoft.UI.Xaml.Controls.UserControl
    {
        public EditIntuneAppTemplateDialog()
        {
            this.InitializeComponent();
            this.Loaded += this.EditIntuneAppTemplateDialog_Loaded;
        }
        internal IntuneAppTemplate ViewModel => this.DataContext as IntuneAppTemplate;

        private void EditIntuneAppTemplateDialog_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // x:Bind bindings are compiled and evaluated once at load; refreshing here makes them
            // read the DataContext, which may be set after construction, so ViewModel is not null
            // when the combo boxes bind.
            Bindings.Update();
        }

        private void ComboBox_CharacterReceived(Microsoft.UI.Xaml.UIElement sender, Microsoft.UI.Xaml.Input.CharacterReceivedRoutedEventArgs args)
        {
            Microsoft.UI.Xaml.Controls.ComboBox comboBox = sender as Microsoft.UI.Xaml.Controls.ComboBox;
            // Only an emptied text clears the choice, pushing null through the two-way
            // SelectedItem binding to the template; any other typed text leaves the selection as
            // it was.
            if (comboBox != null && string.IsNullOrEmpty(comboBox.Text))
            {
                comboBox.SelectedItem = null;
            }
        }
    }
}
