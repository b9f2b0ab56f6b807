/*
 * Keeps the advanced editor's side menu and content in step: menu checks are forwarded to the
 * nested grid view, grid focus checks and scrolls to the matching menu button, and a toggle
 * resizes the menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelraTix.WPF.Commons;
using SelraTix.UI.Services;

namespace SelraTix.UI.AdvancedEditor
{
    /// <summary>
    /// Interaction logic for AdvancedEditorView.xaml
    /// </summary>
    public partial class AdvancedEditorView
    {
        public AdvancedEditorView()
        {
            InitializeComponent();
        }

        private void AdvancedEditor_MenuItemChecked(object sender, RoutedEventArgs e)
        {
            VisualTreeHelpers.FindVisualChild<AdvancedEditorGridView>(this)?.AdvancedEditor_MenuItemChecked(sender, e);
        }

        private void ExpandCollapseMenu(object sender, RoutedEventArgs e)
        {
            // double.NaN.Equals(NaN) is true, unlike NaN == NaN, so this detects the
            // automatic-width state and collapses the menu to 60.
            if (double.NaN.Equals(splitViewMenu.Width))
            {
                splitViewMenu.Width = 60;
            }
            else
            {
                splitViewMenu.Width = double.NaN;
            }
        }

        private void AdvancedEditorView_GridItemGotFocus(object sender, GridItemGotFocusEventArgs e)
        {
            // The menu must hold a RadioButton named exactly like the focused grid element.
            var focus = (RadioButton)advancedEditorMenuStackPanel.FindName(e.FocusedElement.Name);
            if (focus.IsChecked != true)
            {
                focus.IsChecked = true;

                var parent = (StackPanel)advancedEditorMenuScrollViewer.Content;
                var pos = focus.TranslatePoint(new Point(0, 0), parent);
                // The position is relative to the scrolled StackPanel, so a button at Y 245 gives
                // offset 240 and sits 5 units below the viewport top.
                advancedEditorMenuScrollViewer.ScrollToVerticalOffset(pos.Y - 5/* margin*/);
            }
        }
    }
}
