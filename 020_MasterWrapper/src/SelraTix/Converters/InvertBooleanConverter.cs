/*
 * Negates a bool in both directions. The direct cast means a null or non-bool value throws instead
 * of converting.
 */
using System;
using System.Windows.Data;

namespace SelraTix.Converters
{
	public class InvertBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType,
		   object parameter, System.Globalization.CultureInfo culture)
		{
			return !((bool)(value));
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			return !((bool)(value));
		}
	}
}
