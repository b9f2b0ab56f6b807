/*
 * Code-behind for the Intune app deployment requirements editor; its constructor only loads the
 * XAML layout.
 */
namespace SelraTix.Toolbox.Views.Dialogs
{
    using System.Windows.Controls;

    public partial class EditIntuneAppDeploymentRequirements : UserControl
    {

        public EditIntuneAppDeploymentRequirements()
        {
            InitializeComponent();
        }

    }
}
