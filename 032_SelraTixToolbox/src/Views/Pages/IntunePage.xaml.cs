/*
 * Code-behind for a page that builds its XAML content and, whenever a symbol icon's visibility
 * changes, sets that icon's font size to 18.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using SelraTix.Intune;
using Wpf.Ui.Controls;
using MessageBox = Wpf.Ui.Controls.MessageBox;

namespace SelraTix.Toolbox.Views.Pages
{
    /// <summary>
    /// IntunePage class.
    /// </summary>
    public partial class IntunePage
    {
        public IntunePage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The sender must be a SymbolIcon; any other sender makes the cast throw.
        /// </summary>
        private void OpenInd_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((SymbolIcon)sender).FontSize = 18;
        }
    }
}
