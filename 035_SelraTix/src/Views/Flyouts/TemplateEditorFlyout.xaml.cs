/*
 * Code-behind for a MahApps Flyout bound to a TemplateEditorViewModel from DependencyManager. Each
 * time the flyout opens, keyboard focus is placed in its filter text box.
 */
using System.Diagnostics.CodeAnalysis;

using MahApps.Metro.Controls;

using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for TemplateEditorFlyout.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class TemplateEditorFlyout : Flyout
    {
        public TemplateEditorFlyout()
        {
            this.InitializeComponent();
            this.DataContext = DependencyManager.Find<TemplateEditorViewModel>();
            // IsOpenChanged fires on both opening and closing, so the handler checks IsOpen
            // itself.
            this.IsOpenChanged += this.SetInitialFocusOnOpening;
        }

        private void SetInitialFocusOnOpening(object sender, System.EventArgs e)
        {
            // Focus moves only when the flyout has just opened. Closing leaves focus alone.
            if (this.IsOpen)
            {
                this.FilterTextBox.Focus();
            }
        }
    }
}
