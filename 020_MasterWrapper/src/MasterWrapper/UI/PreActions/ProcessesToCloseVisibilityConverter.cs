/*
 * Maps a bound value to Visibility, showing content only when the current project's major version
 * equals the converter parameter; any other case hides it. The project is fetched from the service
 * locator on each conversion.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI.Converters;
using SelraTix.Package;
using Microsoft.UI.Xaml.Data;

namespace MasterWrapper.UI.PreActions;

internal class ProcessesToCloseVisibilityConverter : IValueConverter
{
    private static readonly BoolToVisibilityConverter BoolToVisibilityConverter = new();

    public object? Convert(object? value, Type targetType, object? parameter, string language) 
    {
        var appProject = Ioc.Default.GetService<IAppDeployToolkitProjectManager>()!.GetProject();

        if (appProject is null)
            return BoolToVisibilityConverter.Convert(false, targetType, parameter!, language);

        // Compares as text, so parameter "4" matches MajorVersion 4; parameter must be non-null.
        if (appProject.MajorVersion.ToString() != parameter!.ToString())
            return BoolToVisibilityConverter.Convert(false, targetType, parameter!, language);
        
        // On a version match, the bound value alone decides visibility.
        return BoolToVisibilityConverter.Convert(value!, targetType, parameter!, language);
    }

    /// <summary>
    /// One-way binding only.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, string language) => throw new NotImplementedException();
}
