/*
 * Collapses the bound element for the registry methods "KeyExists" and "KeyDoesNotExist" and shows
 * it for any other value; ConvertBack throws.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Detection;

internal class RegistryDetectionMethodToVisibilityConverter
	: IValueConverter
{
	public object Convert(object value, Type targetType, object parameter,
		string language) =>
		"KeyExists".Equals(value) || "KeyDoesNotExist".Equals(value)
			? Visibility.Collapsed
			: Visibility.Visible;

	public object ConvertBack(object value, Type targetType, object parameter,
		string language) => throw new NotSupportedException();
}
