/*
 * Loads the flyout's markup, then binds it to the AddTemplateRegistryViewModel that
 * DependencyManager.Find returns as its data context.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    public partial class AddTemplateRegistryFlyout
    {
        public AddTemplateRegistryFlyout()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<AddTemplateRegistryViewModel>();
        }
    }
}
