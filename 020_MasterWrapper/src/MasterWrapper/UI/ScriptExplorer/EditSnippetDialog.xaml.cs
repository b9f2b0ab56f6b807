/*
 * Code-behind for the snippet editing control, which only loads its XAML layout in its
 * constructor.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace MasterWrapper.UI.ScriptExplorer
{
    public sealed partial class EditSnippetDialog : UserControl
    {
        public EditSnippetDialog()
        {
            InitializeComponent();
        }
    }
}
