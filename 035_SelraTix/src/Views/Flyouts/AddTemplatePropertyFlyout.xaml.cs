/*
 * Loads the flyout's markup, then binds it to the AddTemplatePropertyViewModel that
 * DependencyManager.Find returns as its data context.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    public partial class AddTemplatePropertyFlyout
    {
        public AddTemplatePropertyFlyout()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<AddTemplatePropertyViewModel>();
        }
    }
}
