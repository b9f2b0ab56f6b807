/*
 * Code-behind for a MahApps Metro window that does nothing beyond loading its XAML-defined
 * content.
 */
using MahApps.Metro.Controls;
using SelraTix.Presentation;
using System.Windows;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaktionslogik für ReplaceCellWindow.xaml
    /// </summary>
    public partial class ReplaceCellWindow : MetroWindow
    {
        public ReplaceCellWindow()
        {
            InitializeComponent();
        }
    }
}
