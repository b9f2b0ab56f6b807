/*
 * Chooses a XAML data template from an IntuneConvertItemState value, so a single bound state can
 * show separate layouts for the Opening, Converting, Converted and Error phases. Both
 * SelectTemplateCore overloads pass straight to DoSelectTemplate and ignore the container. Any
 * item that is not a state value, or a state with no matching branch, yields null.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneConvertItemDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Each template property stays null until assigned, so its state then gets no template.
    /// </summary>
    public DataTemplate OpeningTemplate { get; set; }
    public DataTemplate ConvertingTemplate { get; set; }
    public DataTemplate ConvertedTemplate { get; set; }
    public DataTemplate ErrorTemplate { get; set; }

    protected override DataTemplate SelectTemplateCore(object item)
    {
        return DoSelectTemplate(item);
    }

    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
    {
        return DoSelectTemplate(item);
    }

    private DataTemplate DoSelectTemplate(object item)
    {
        // The bound item must be the state enum itself rather than an IntuneConvertItem; null or
        // any other type returns null.
        if (!(item is IntuneConvertItem.IntuneConvertItemState state))
            return null;

        if (state == IntuneConvertItem.IntuneConvertItemState.Opening)
            return OpeningTemplate;

        if (state == IntuneConvertItem.IntuneConvertItemState.Converting)
            return ConvertingTemplate;

        if (state == IntuneConvertItem.IntuneConvertItemState.Converted)
            return ConvertedTemplate;

        if (state == IntuneConvertItem.IntuneConvertItemState.Error)
            return ErrorTemplate;

        return null;
    }
}
