/*
 * Whenever the window is activated, the Find box gets keyboard focus and its whole text is
 * selected, so typing replaces the previous search.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for FindAndReplaceWindow.xaml
    /// </summary>
    public partial class FindAndReplaceWindow
    {
        public FindAndReplaceWindow()
        {
            InitializeComponent();

            Activated += (o,e) => {
                Find.Focus();
                Find.SelectAll();
            };
        }
    }
}
