/*
 * Code-behind for the Intune default value settings editor; its constructor only loads the XAML
 * layout.
 */
namespace SelraTix.Toolbox.Views.Dialogs
{
    using System.Windows.Controls;

    public partial class EditIntuneDefaultValueSettings : UserControl
    {

        public EditIntuneDefaultValueSettings()
        {
            InitializeComponent();
        }

    }
}
