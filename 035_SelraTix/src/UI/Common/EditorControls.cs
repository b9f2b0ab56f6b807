using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

// The editor views name these in the XAML namespace SelraTix.Controls.
namespace SelraTix.Controls
{
    /// <summary>
    /// The status line at the foot of an editor flyout; nothing in the code fills it.
    /// </summary>
    public class GenericStatusBar : StatusBar
    {
    }

    /// <summary>
    /// The bar above an editor view; TablesListVisibility shows or hides its list of tables.
    /// </summary>
    public class MsiEditorViewPanel : ContentControl
    {
        public static readonly DependencyProperty TablesListVisibilityProperty =
            DependencyProperty.Register(nameof(TablesListVisibility), typeof(Visibility), typeof(MsiEditorViewPanel), new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility TablesListVisibility
        {
            get => (Visibility)GetValue(TablesListVisibilityProperty);
            set => SetValue(TablesListVisibilityProperty, value);
        }
    }
}
