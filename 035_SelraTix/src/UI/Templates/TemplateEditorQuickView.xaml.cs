using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.Templates;

///<inheritdoc cref="UserControl"/>
public partial class TemplateEditorQuickView: UserControl
{
    /// <summary>
    /// Only declares FilterTextBox; nothing here reads it, so filtering must be wired elsewhere.
    /// </summary>
    public TemplateEditorQuickView()
    {
        InitializeComponent();
    }
}
