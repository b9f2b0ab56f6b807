using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace SelraTix.Msi.UI
{
	public static class ImageHelpers
	{
		/// <summary>
		/// An .ico holds several sizes; the largest is taken.
		/// </summary>
		public static BitmapFrame IconToBitmapFrame(byte[] icon)
		{
			using MemoryStream stream = new(icon);
			BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
			return decoder.Frames.OrderByDescending(frame => frame.PixelWidth).First();
		}
	}
}
