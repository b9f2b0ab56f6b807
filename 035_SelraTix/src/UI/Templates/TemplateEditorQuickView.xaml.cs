using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.Templates;

///<inheritdoc cref="UserControl"/>
public partial class TemplateEditorQuickView: UserControl
{
    /// <summary>
    /// The templates with their filter (FilterTextBox, bound to FilterText) and commands.
    /// </summary>
    public TemplateEditorQuickView()
    {
        InitializeComponent();
    }
}
