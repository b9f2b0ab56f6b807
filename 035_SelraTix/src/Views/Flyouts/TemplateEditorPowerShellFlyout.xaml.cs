/*
 * Code-behind for a PowerShell template editor flyout whose data context is a
 * TemplateEditorViewModel from DependencyManager. Its closing and mouse-wheel handlers have empty
 * bodies.
 */
using System.Windows;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Input;

namespace SelraTix.Views.Flyouts
{
    public partial class TemplateEditorPowerShellFlyout
    {
        public TemplateEditorPowerShellFlyout()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<TemplateEditorViewModel>();
        }

        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
    }
}
