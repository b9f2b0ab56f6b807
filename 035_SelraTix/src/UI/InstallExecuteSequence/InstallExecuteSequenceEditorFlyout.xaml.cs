/*
 * Hosts the install execute sequence editor as a MahApps flyout; the control only loads its XAML.
 */
using System.Windows;
using MahApps.Metro.Controls;

namespace SelraTix.UI.InstallExecuteSequence
{
    public partial class InstallExecuteSequenceEditorFlyout : Flyout
    {
        public InstallExecuteSequenceEditorFlyout()
        {
            InitializeComponent();
        }
    }
}
