/*
 * Code-behind for the Intune app detection method editor; its constructor only loads the XAML
 * layout.
 */
namespace SelraTix.Toolbox.Views.Dialogs
{
    using System.Windows.Controls;

    public partial class EditIntuneAppDetectionMethod : UserControl
    {

        public EditIntuneAppDetectionMethod()
        {
            InitializeComponent();
        }

    }
}
