/*
 * Code-behind for a MahApps Flyout that loads its XAML and binds to an
 * EnvironmentVariablesEditorViewModel looked up through DependencyManager. It adds no behaviour of
 * its own.
 */
using System.Diagnostics.CodeAnalysis;

using MahApps.Metro.Controls;

using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for EnvironmentVariablesEditorFlyout.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class EnvironmentVariablesEditorFlyout : Flyout
    {
        public EnvironmentVariablesEditorFlyout()
        {
            this.InitializeComponent();
            this.DataContext = DependencyManager.Find<EnvironmentVariablesEditorViewModel>();
        }
    }
}
