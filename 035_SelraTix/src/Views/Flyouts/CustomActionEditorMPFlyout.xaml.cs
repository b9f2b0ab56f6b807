/*
 * Code-behind for a second custom-action editor flyout whose data context is a
 * CustomActionsEditorViewModel from DependencyManager. Its closing and mouse-wheel handlers have
 * empty bodies, so neither one does anything.
 */
using System.Windows;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Input;
using SelraTix.UI.CustomActions;

namespace SelraTix.Views.Flyouts
{
    public partial class CustomActionEditorMPFlyout
    {
        public CustomActionEditorMPFlyout()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<CustomActionsEditorViewModel>();
        }

        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
    }
}
