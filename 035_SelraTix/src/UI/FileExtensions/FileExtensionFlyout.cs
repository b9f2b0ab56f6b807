/*
 * A MahApps flyout whose constructor only loads its markup-defined content.
 */
using MahApps.Metro.Controls;

namespace SelraTix.UI.FileExtensions
{
    public partial class FileExtensionFlyout : Flyout
    {
        public FileExtensionFlyout()
        {
            InitializeComponent();
        }
    }
}
