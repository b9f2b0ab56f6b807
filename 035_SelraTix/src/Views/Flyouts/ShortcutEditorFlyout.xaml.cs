/*
 * Code-behind for a MahApps Flyout that loads its XAML and takes a ShortcutEditorViewModel from
 * DependencyManager as its DataContext, with no further logic.
 */
using System.Diagnostics.CodeAnalysis;

using MahApps.Metro.Controls;

using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.Shortcuts;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for ShortcutEditorFlyout.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class ShortcutEditorFlyout : Flyout
    {
        public ShortcutEditorFlyout()
        {
            this.InitializeComponent();
            this.DataContext = DependencyManager.Find<ShortcutEditorViewModel>();
        }
    }
}
