using System;
using System.Windows;
using System.Windows.Data;

namespace SelraTix.Converters
{
	/// <summary>
	/// Converts a Boolean to a Visibility value (Visible/Collapsed).
	/// </summary>
	public class BooleanToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Gets or sets the value to return when the bound value is True.
		/// </summary>
		public Visibility True { get; set; }

		/// <summary>
		/// Gets or sets the value to return when the bound value is False.
		/// </summary>
		public Visibility False { get; set; }

		#region IValueConverter Members
		/// <summary>
		/// Converts a Boolean value to a Visibility value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="targetType">The type of the binding target property (Must be the Visibility enum type).</param>
		/// <param name="parameter">A parameter to use in the converter logic.</param>
		/// <param name="culture">The culture of the conversion.</param>
		/// <returns>The Visibility matching the given Boolean value (and parameter).</returns>
		public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Anything that is not a bool true, including null, maps to False.
			return ((value is bool) && ((bool)value)) ? True : False;
		}

		/// <summary>
		/// Converts a Visibility value to a Boolean value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">A parameter to use in the converter logic.</param>
		/// <param name="culture">The culture of the conversion.</param>
		/// <returns></returns>
		public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only a value equal to True gives true; if True and False are the same Visibility,
			// that value always converts back to true.
			return value is Visibility && ((Visibility)value).Equals(True);
		}
		#endregion
	}

}
