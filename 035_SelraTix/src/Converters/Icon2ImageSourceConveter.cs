/*
 * Converts a System.Drawing icon into a WPF image source by picking the widest frame the icon
 * holds, and yields null for any other value or on any failure.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SelraTix.Converters
{
    public class Icon2ImageSourceConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Icon)
            {
                Icon icon = value as Icon;
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // The icon is written to memory and rewound so a WPF bitmap decoder can
                        // read it. OnLoad caching reads the frames fully before the using block
                        // disposes the stream, and IgnoreImageCache bypasses the image cache.
                        icon.Save(memoryStream);
                        memoryStream.Position = 0;

                        return BitmapDecoder.Create(memoryStream, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad).Frames.OrderByDescending(f => f.Width).FirstOrDefault();
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
