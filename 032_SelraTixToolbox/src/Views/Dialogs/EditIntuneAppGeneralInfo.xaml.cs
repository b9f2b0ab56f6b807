/*
 * Code-behind for the Intune app general info editor; its constructor only loads the XAML layout.
 */
namespace SelraTix.Toolbox.Views.Dialogs
{
    using System.Windows.Controls;

    public partial class EditIntuneAppGeneralInfo : UserControl
    {

        public EditIntuneAppGeneralInfo()
        {
            InitializeComponent();
        }

    }
}
