/*
 * Picks a data template from a detection method name string, grouping the two date methods
 * together and the version and size methods together.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Detection;

internal class FileDetectionMethodDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// One shared blank template is returned for non-string items and unknown method names, so
    /// those cases get an empty template rather than null.
    /// </summary>
    private static readonly DataTemplate EmptyTemplate = new DataTemplate();

    public DataTemplate VersionOrSizeTemplate { get; set; }

    public DataTemplate DateTemplate { get; set; }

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
        if (item is not string detectionMethod)
        {
            return EmptyTemplate;
        }
        
        // Matching is exact and case-sensitive: "SizeInMB" yields VersionOrSizeTemplate, while
        // "sizeinmb" falls through to the blank template.
        return detectionMethod switch
        {
            "DateModified" => DateTemplate,
            "DateCreated" => DateTemplate,
            "VersionComparison" => VersionOrSizeTemplate,
            "SizeInMB" => VersionOrSizeTemplate,
            _ => EmptyTemplate,
        };
    }
}
