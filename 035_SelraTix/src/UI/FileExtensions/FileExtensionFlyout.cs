using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace SelraTix.UI.FileExtensions
{
    public partial class FileExtensionFlyout : Flyout
    {
        /// <summary>
        /// Flyout housing the extension editor.
        /// </summary>
        public FileExtensionFlyout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the field's commit command (its Tag) once the changed value has reached the model.
        /// </summary>
        private void CommitOnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            ((sender as FrameworkElement)?.Tag as ICommand)?.Execute(null);
        }
    }
}
