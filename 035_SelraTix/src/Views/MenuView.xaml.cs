/*
 * Loads the menu's XAML and binds it to the MenuViewModel resolved through DependencyManager.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Controls;

namespace SelraTix.Views
{
    public partial class MenuView : UserControl
    {
        public MenuView()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<MenuViewModel>();
        }
    }
}
