/*
 * Loads the flyout's markup, then binds it to the AddTemplateCustomActionViewModel that
 * DependencyManager.Find returns as its data context.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    public partial class AddTemplateCustomActionFlyout
    {
        public AddTemplateCustomActionFlyout()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<AddTemplateCustomActionViewModel>();
        }
    }
}
