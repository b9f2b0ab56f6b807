/*
 * Converts a System.Drawing Icon into a WPF BitmapFrame usable as an image source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SelraTix.Converters
{
    public class Icon2ImageSourceConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Icon)
            {
                Icon Icon = value as Icon;

                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        Icon.Save(stream);
                        stream.Position = 0;

                        // The icon is re-encoded into a memory stream and decoded by WPF. OnLoad
                        // reads the pixels before the stream is disposed. Of the sizes the icon
                        // holds, the widest frame is returned.
                        return BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad).Frames.OrderByDescending(f => f.Width).FirstOrDefault();
                    }
                }
                catch
                {

                }
            }

            // Reached for non-Icon input and after any exception from saving or decoding.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
