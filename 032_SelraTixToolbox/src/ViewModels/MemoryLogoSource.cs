/*
 * Logo backed by an in-memory byte array, which serves as both the source and the Data. Create
 * decodes the bytes into an image at construction.
 */
using System.IO;
using ImageSource = System.Windows.Media.ImageSource;

namespace SelraTix.Toolbox.ViewModels
{
    internal class MemoryLogoSource : LogoSource
    {
        private MemoryLogoSource(byte[] data, ImageSource imageSource) : base(data, imageSource)
        {
        }

        public override byte[]? Data => Source as byte[];

        /// <summary>
        /// The temporary stream is disposed on return; this works because the decode caches the
        /// image on load.
        /// </summary>
        public static MemoryLogoSource? Create(byte[] bytes)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                ImageSource imageSource = StreamToImageSource(stream);

                return new MemoryLogoSource(bytes, imageSource);
            }
        }
    }
}
