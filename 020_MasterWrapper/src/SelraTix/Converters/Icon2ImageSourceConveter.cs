/*
 * A WPF binding converter that turns a System.Drawing.Icon into a bitmap frame. It writes the icon
 * to a memory stream and decodes that stream. A non-Icon value, or any failure while saving or
 * decoding, yields null.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SelraTix.Converters
{
	public class Icon2ImageSourceConveter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			if (value is Icon)
			{
				var icon = value as Icon;
				try
				{
					using (MemoryStream stream = new MemoryStream())
					{
						icon.Save(stream);
						stream.Position = 0;
						// OnLoad caching reads the pixels before the stream is disposed. An icon
						// can hold several sizes, so the widest frame is returned.
						return BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad).Frames.OrderByDescending(f => f.Width).FirstOrDefault();
					}
				}
				catch { }
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			return new NotSupportedException();
		}
	}
}
