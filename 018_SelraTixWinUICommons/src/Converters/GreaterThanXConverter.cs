/*
 * Returns a boolean that says whether a bound integer is greater than the GreaterThan threshold,
 * which defaults to 0.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.WinUI.Commons.Converters
{
    public partial class GreaterThanXConverter : IValueConverter
    {
        public int GreaterThan { get; set; }

        public object? Convert(object value, Type targetType, object parameter, string culture)
        {
            // The unboxing cast needs a boxed int; null or any other numeric type throws.
            return (int)value > GreaterThan;
        }

        public object? ConvertBack(object value, Type targetType, object parameter, string culture)
        {
            throw new NotImplementedException();
        }
    }
}
