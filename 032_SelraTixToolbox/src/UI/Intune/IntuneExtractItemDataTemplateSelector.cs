using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

/// <summary>
/// Selects the appropriate DataTemplate for an <see cref="IntuneExtractItem.IntuneExtractItemState"/> value.
/// </summary>
internal class IntuneExtractItemDataTemplateSelector : DataTemplateSelector
{
    /// <summary>Template for the Opening state.</summary>
    public DataTemplate OpeningTemplate { get; set; }

    /// <summary>Template for the Decoding state.</summary>
    public DataTemplate DecodingTemplate { get; set; }

    /// <summary>Template for the Extracting state.</summary>
    public DataTemplate ExtractingTemplate { get; set; }

    /// <summary>Template for the Extracted state.</summary>
    public DataTemplate ExtractedTemplate { get; set; }

    /// <summary>Template for the Error state.</summary>
    public DataTemplate ErrorTemplate { get; set; }

    /// <inheritdoc />
    protected override DataTemplate SelectTemplateCore(object item)
    {
        // Delegates to the shared lookup so both overloads pick the same template, whatever the
        // container.
        return DoSelectTemplate(item);
    }

    /// <inheritdoc />
    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
    {
        // The container is ignored; the choice depends only on the state value.
        return DoSelectTemplate(item);
    }

    private DataTemplate DoSelectTemplate(object item)
    {
        // Anything that is not a state value, including null, yields no template.
        if (item is not IntuneExtractItem.IntuneExtractItemState state) {
            return null;
        }

        // Each state maps to its own template property, and a property left unset in XAML returns
        // null here.
        if (state == IntuneExtractItem.IntuneExtractItemState.Opening) {
            return this.OpeningTemplate;
        }
        if (state == IntuneExtractItem.IntuneExtractItemState.Decoding) {
            return this.DecodingTemplate;
        }
        if (state == IntuneExtractItem.IntuneExtractItemState.Extracting) {
            return this.ExtractingTemplate;
        }
        if (state == IntuneExtractItem.IntuneExtractItemState.Extracted) {
            return this.ExtractedTemplate;
        }
        if (state == IntuneExtractItem.IntuneExtractItemState.Error) {
            return this.ErrorTemplate;
        }

        // A state outside the five known values gets no template rather than a fallback.
        return null;
    }
}
