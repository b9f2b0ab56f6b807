/*
 * Picks the data template for a view from an IntuneApp.IntuneAppState value, so each stage of an
 * app's packaging and upload can be shown with its own template set from markup. Both framework
 * entry points go through one shared method, and the container argument is ignored. Anything that
 * is not a state, or a state with no case in the switch, gets a shared blank template.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneAppStateDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Shared blank template returned by the fallback paths, so those paths hand back an object
    /// rather than null.
    /// </summary>
    private static readonly DataTemplate Empty = new DataTemplate();

    public DataTemplate? InitializingTemplate { get; set; }

    public DataTemplate? ValidationFailedTemplate { get; set; }

    public DataTemplate? ReadyToUploadTemplate { get; set; }

    public DataTemplate? ConvertingTemplate { get; set; }

    public DataTemplate? UploadingTemplate { get; set; }

    public DataTemplate? CommittingTemplate { get; set; }

    public DataTemplate? CancellingTemplate { get; set; }

    public DataTemplate? UploadedTemplate { get; set; }

    public DataTemplate? UploadFailedTemplate { get; set; }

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
        // Items that are not a state, including null, fall back to Empty.
        if (item is not IntuneApp.IntuneAppState state)
        {
            return Empty;
        }

        return state switch
        {
            IntuneApp.IntuneAppState.Initializing => InitializingTemplate!,
            IntuneApp.IntuneAppState.ValidationFailed => ValidationFailedTemplate!,
            IntuneApp.IntuneAppState.ReadyToUpload => ReadyToUploadTemplate!,
            IntuneApp.IntuneAppState.Converting => ConvertingTemplate!,
            IntuneApp.IntuneAppState.Uploading => UploadingTemplate!,
            IntuneApp.IntuneAppState.Committing => CommittingTemplate!,
            IntuneApp.IntuneAppState.Cancelling => CancellingTemplate!,
            IntuneApp.IntuneAppState.Uploaded => UploadedTemplate!,
            IntuneApp.IntuneAppState.UploadFailed => UploadFailedTemplate!,
            _ => Empty,
        };
    }
}
