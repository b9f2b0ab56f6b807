using System.Windows.Controls;

using MahApps.Metro.Controls;

using SelraTix.Templates;

namespace SelraTix.UI.Templates;

public partial class TemplateEditorFlyout: Flyout
{
    /// <summary>
    /// The selected template's properties, registry entries, custom actions and summary
    /// information, declared in its XAML.
    /// </summary>
    public TemplateEditorFlyout()
    {
        InitializeComponent();
    }

}
