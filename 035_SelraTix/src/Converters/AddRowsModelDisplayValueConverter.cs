/*
 * Turns a bound Stream into text through BinaryToStringConverter and disposes it; any other value
 * goes to the NullValueConverter base conversion.
 */
using System;
using System.Globalization;
using System.IO;

namespace SelraTix.Converters
{
    public class AddRowsModelDisplayValueConverter : NullValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Stream stream)
            {
                // The converter disposes the bound stream once it has been read, so the stream
                // cannot be read again after display.
                using (stream)
                {
                    return new BinaryToStringConverter().Convert(stream, null, null, null);
                }
            }
            else
            {
                return base.Convert(value, targetType, parameter, culture);
            }
        }
    }
}
