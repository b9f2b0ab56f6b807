/*
 * Builds the uninstall-or-change-programs control and makes the view model from DependencyManager
 * its data context.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for UninstallOrChangeProgramsView.xaml
    /// </summary>
    public partial class UninstallOrChangeProgramsView : UserControl
    {
        public UninstallOrChangeProgramsView()
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against whatever Find returns for this view
            // model type.
            DataContext = DependencyManager.Find<UninstallOrChangeProgramsViewModel>();
        }
    }
}
