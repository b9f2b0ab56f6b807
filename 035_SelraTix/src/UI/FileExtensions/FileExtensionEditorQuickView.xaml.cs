/*
 * Code-behind for the file extension quick view; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.Models;

namespace SelraTix.UI.FileExtensions
{
    public partial class FileExtensionEditorQuickView
    {
        public FileExtensionEditorQuickView()
        {
            InitializeComponent();
        }
    }
}
