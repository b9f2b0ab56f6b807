/*
 * Creates its own PKAppendSelectionViewModel as data context and, only if that view model has no
 * CloseAction yet, gives it one that closes this window.
 */
using MahApps.Metro.Controls;

using System.Windows;

using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    /// PKAppendSelectionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PKAppendSelectionWindow : MetroWindow
    {
        public PKAppendSelectionWindow()
        {
            InitializeComponent();

            var vm = new PKAppendSelectionViewModel();
            this.DataContext = vm;
            vm.CloseAction ??= () =>
           {
               this.Close();
           };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
