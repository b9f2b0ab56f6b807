/*
 * Code-behind for the Intune connection settings editor; its constructor only loads the XAML
 * layout.
 */
namespace SelraTix.Toolbox.Views.Dialogs
{
    using System.Windows.Controls;

    public partial class EditIntuneConnectionSettings : UserControl
    {

        public EditIntuneConnectionSettings()
        {
            InitializeComponent();
        }

    }
}
