/*
 * User control whose XAML editor is bound to an MSI detection rule supplied as its data context.
 */
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Detection
{
    public sealed partial class EditMsiDetectionRuleDialog : UserControl
    {
        public EditMsiDetectionRuleDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null when the data context is unset or not an MsiDetectionRule.
        /// </summary>
        internal MsiDetectionRule ViewModel => this.DataContext as MsiDetectionRule;
    }
}
