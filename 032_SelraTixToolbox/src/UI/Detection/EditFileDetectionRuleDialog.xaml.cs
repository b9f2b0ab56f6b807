using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Detection
{
    public sealed partial class EditFileDetectionRuleDialog : UserControl
    {
        public EditFileDetectionRuleDialog()
        {
            this.InitializeComponent();
            Loaded += EditFileDetectionRuleDialog_Loaded;
        }

        internal FileDetectionRule? ViewModel => DataContext as FileDetectionRule;

        private void EditFileDetectionRuleDialog_Loaded(object sender, RoutedEventArgs e)
        {
            Bindings.Update();
        }
    }
}
