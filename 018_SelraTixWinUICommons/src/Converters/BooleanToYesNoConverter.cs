/*
 * Turns a bound boolean into the text "Yes" or "No" for display; any non-boolean value, including
 * null, passes through unchanged.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.WinUI.Commons.Converters
{
    public partial class BooleanToYesNoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is not bool boolValue)
                return value;

            if (!boolValue)
                return "No";
            return "Yes";
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Converting the text back to a boolean is not supported.
            throw new NotImplementedException();
        }
    }
}
