/*
 * Chooses the data template for a PMPC app state: both selector overrides call one method, which
 * tests the item against each PMPCAppState case in turn and returns the matching template
 * property, falling back to a shared empty template.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.PMPC;

internal class PMPCAppStateDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// This is the fallback for items that are not a known state, so the selector returns a blank
    /// template instead of null in those cases.
    /// </summary>
    private static readonly DataTemplate Empty = new DataTemplate();

    public DataTemplate InitializingTemplate { get; set; }
    public DataTemplate ValidationFailedTemplate { get; set; }
    public DataTemplate ValidTemplate { get; set; }
    public DataTemplate UploadingTemplate { get; set; }
    public DataTemplate ProcessingTemplate { get; set; }
    public DataTemplate CancellingTemplate { get; set; }
    public DataTemplate ProcessedTemplate { get; set; }
    public DataTemplate UploadFailedTemplate { get; set; }

    protected override DataTemplate SelectTemplateCore(object item) => DoSelectTemplate(item);

    /// <summary>
    /// The container is ignored, so selection depends only on the item.
    /// </summary>
    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container) => DoSelectTemplate(item);

    private DataTemplate DoSelectTemplate(object item)
    {
        if (item is not PMPCApp.PMPCAppState state) return Empty;

        // A template property left unset returns null here, not Empty.
        if (state is PMPCApp.PMPCAppState.Initializing) return InitializingTemplate;
        if (state is PMPCApp.PMPCAppState.ValidationFailed) return ValidationFailedTemplate;
        if (state is PMPCApp.PMPCAppState.Valid) return ValidTemplate;
        if (state is PMPCApp.PMPCAppState.Uploading) return UploadingTemplate;
        if (state is PMPCApp.PMPCAppState.Processing) return ProcessingTemplate;
        if (state is PMPCApp.PMPCAppState.Cancelling) return CancellingTemplate;
        if (state is PMPCApp.PMPCAppState.Processed) return ProcessedTemplate;
        // A Failed state is shown with the upload-failure template.
        if (state is PMPCApp.PMPCAppState.Failed) return UploadFailedTemplate;

        return Empty;
    }
}
