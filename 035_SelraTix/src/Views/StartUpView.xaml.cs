/*
 * Code-behind for the start-up view, whose data context is the MenuViewModel that
 * DependencyManager returns.
 */
#region

using SelraTix.Commons;
using SelraTix.ViewModels;

#endregion

namespace SelraTix.Views;

public partial class StartUpView
{
    #region Constructors

    public StartUpView()
    {
        InitializeComponent();

        DataContext = DependencyManager.Find<MenuViewModel>();
    }

    #endregion
}
