/*
 * Picks the XAML data template for each detection rule view model by its runtime type, and both
 * SelectTemplateCore overloads route to one shared matcher that ignores the container.
 */
namespace SelraTix.Toolbox.UI.Detection;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

internal class AppDetectionMethodDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate MsiDetectionRuleTemplate { get; set; }
    public DataTemplate RegistryDetectionRuleTemplate { get; set; }
    public DataTemplate FileDetectionRuleTemplate { get; set; }
    public DataTemplate PowerShellScriptTemplate { get; set; }

    protected override DataTemplate SelectTemplateCore(object item) => DoSelectTemplate(item);
    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container) => DoSelectTemplate(item);

    private DataTemplate DoSelectTemplate(object item)
    {
        // Matching uses type patterns, so an item whose type is not one of the four rule types, or
        // a null item, gets a null template.
        return item switch
        {
            ScriptDetectionRule => PowerShellScriptTemplate,
            MsiDetectionRule => MsiDetectionRuleTemplate,
            RegistryDetectionRule => RegistryDetectionRuleTemplate,
            FileDetectionRule => FileDetectionRuleTemplate,
            _ => null
        };
    }
}
