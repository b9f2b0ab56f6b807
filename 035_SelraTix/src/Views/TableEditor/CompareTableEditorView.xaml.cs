/*
 * Sizes this window 100 pixels smaller than the main window in both directions and owns it only
 * until loading finishes, after which it stands independent.
 */
using MahApps.Metro.Controls;

using System.Windows;

namespace SelraTix.Views.TableEditor
{
    /// <summary>
    /// CompareTableEditorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CompareTableEditorWindow : MetroWindow
    {
        public CompareTableEditorWindow()
        {
            InitializeComponent();

            var window = Application.Current.MainWindow;

            // Example: a main window of 1200 by 800 gives 1100 by 700.
            Width = window.ActualWidth - 100;
            Height = window.ActualHeight - 100;
            Owner = window;
            Loaded += (o, e) => { Owner = null; };
        }
    }
}
