using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace SelraTix.Converters
{
    /// <summary>
    /// Shows binary data (a stream or a byte array) as the text it holds, read from its start (the
    /// encoding is taken from a byte order mark, else UTF-8). One way only.
    /// </summary>
    public class BinaryToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is byte[] bytes)
            {
                value = new MemoryStream(bytes);
            }

            if (value is Stream stream)
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }

                return new StreamReader(stream, detectEncodingFromByteOrderMarks: true).ReadToEnd();
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
