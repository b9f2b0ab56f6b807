/*
 * Code-behind for an INI file editor flyout whose data context is an IniFileEditorViewModel taken
 * from DependencyManager.
 */
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    public partial class IniFileEditorFlyout : Flyout
    {
        public IniFileEditorFlyout()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<IniFileEditorViewModel>();
        }
    }
}
