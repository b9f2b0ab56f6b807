/*
 * Hides the bound element when the registry detection method is KeyExists or KeyDoesNotExist and
 * shows it for any other value. Converting back is unsupported.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace MasterWrapper.UI.Detection;

internal sealed class RegistryDetectionMethodToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return "KeyExists".Equals(value) || "KeyDoesNotExist".Equals(value) ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
