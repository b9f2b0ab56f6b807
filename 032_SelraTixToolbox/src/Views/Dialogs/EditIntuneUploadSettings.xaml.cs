/*
 * Code-behind for the Intune upload settings editor; its constructor only loads the XAML layout.
 */
namespace SelraTix.Toolbox.Views.Dialogs
{
    using System.Windows.Controls;

    public partial class EditIntuneUploadSettings : UserControl
    {

        public EditIntuneUploadSettings()
        {
            InitializeComponent();
        }

    }
}
