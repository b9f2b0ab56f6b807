/*
 * Base for logos that keep their raw source next to a decoded WPF image. Subclasses supply the
 * source object and expose its bytes through Data. StreamToImageSource decodes a stream into the
 * image.
 */
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageSource = System.Windows.Media.ImageSource;

namespace SelraTix.Toolbox.ViewModels
{
    internal abstract class LogoSource
    {
        protected LogoSource(object source, ImageSource imageSource)
        {
            Source = source;
            ImageSource = imageSource;
        }

        public object Source { get; }

        public ImageSource ImageSource { get; }

        public abstract byte[]? Data { get; }

        /// <summary>
        /// Decodes every frame in the stream and returns the widest, so an icon holding 16, 32 and
        /// 256 pixel frames yields the 256 one; it returns null if there are no frames.
        /// </summary>
        protected static ImageSource? StreamToImageSource(Stream stream)
        {
            // The stream may have been left at its end after being written, so it is rewound
            // before decoding.
            stream.Position = 0;

            // OnLoad decodes the whole image now, so the result no longer needs the stream once
            // the caller disposes it.
            return BitmapDecoder
                .Create(stream, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad)
                .Frames
                .OrderByDescending(f => f.Width)
                .FirstOrDefault();
        }
    }
}
