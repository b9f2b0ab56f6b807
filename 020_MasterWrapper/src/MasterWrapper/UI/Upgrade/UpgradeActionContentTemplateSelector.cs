using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// Picks the view of an upgrade action by its kind (and toolkit version for removal by name).
/// </summary>
internal class UpgradeActionContentTemplateSelector : DataTemplateSelector
{
    public DataTemplate RemoveMsiUsingProductCodeTemplate { get; set; }

    public DataTemplate RemoveExeUsingCommandLineTemplate { get; set; }

    public DataTemplate RemoveMsiUsingProductNameV3Template { get; set; }

    public DataTemplate RemoveMsiUsingProductNameV4Template { get; set; }

    protected override DataTemplate SelectTemplateCore(object item) => DoSelectTemplate(item);

    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container) => DoSelectTemplate(item);

    private DataTemplate DoSelectTemplate(object item) => item switch
    {
        RemoveMsiUsingProductCodeViewModel => RemoveMsiUsingProductCodeTemplate,
        RemoveExeUsingCommandLineViewModel => RemoveExeUsingCommandLineTemplate,
        RemoveMsiUsingProductNameViewModelV3 => RemoveMsiUsingProductNameV3Template,
        RemoveMsiUsingProductNameViewModelV4 => RemoveMsiUsingProductNameV4Template,
        _ => null,
    };
}
