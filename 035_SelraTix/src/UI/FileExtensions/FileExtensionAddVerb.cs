/*
 * A MahApps Metro window whose constructor only loads its markup-defined layout.
 */
using MahApps.Metro.Controls;

namespace SelraTix.UI.FileExtensions
{
    public partial class FileExtensionAddVerb : MetroWindow
    {
        public FileExtensionAddVerb()
        {
            InitializeComponent();
        }
    }
}
