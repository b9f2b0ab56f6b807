using System.Windows.Controls;

using MahApps.Metro.Controls;

using SelraTix.Templates;

namespace SelraTix.UI.Templates;

public partial class TemplateEditorFlyout: Flyout
{
    /// <summary>
    /// Flyout markup declares no content yet, so this panel opens empty until children are added to
    /// its XAML.
    /// </summary>
    public TemplateEditorFlyout()
    {
        InitializeComponent();
    }

}
