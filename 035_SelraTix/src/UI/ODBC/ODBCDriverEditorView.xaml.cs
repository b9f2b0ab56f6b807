/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.UI.ODBC
{
    public partial class ODBCDriverEditorView : UserControl
    {
        public ODBCDriverEditorView()
        {
            InitializeComponent();
        }
    }
}
