/*
 * Immutable settings for producing one image variant: the target size, the output format, the
 * qualifier strings, and whether the original image is included as well.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace SelraTix.Msix.Builder
{
    internal class MsixImageConfig
    {
        /// <summary>
        /// This overload leaves IncludeOriginal at its default of false.
        /// </summary>
        public MsixImageConfig(int widht, int height, ImageFormat imageFormat, IEnumerable<string> qualifiers)
        {
            Width = widht;
            Height = height;
            ImageFormat = imageFormat;
            Qualifiers = qualifiers;
        }

        public MsixImageConfig(int widht, int height, ImageFormat imageFormat, IEnumerable<string> qualifiers, bool includeOriginal)
        {
            Width = widht;
            Height = height;
            ImageFormat = imageFormat;
            Qualifiers = qualifiers;
            IncludeOriginal = includeOriginal;
        }

        public int Width { get; }

        public int Height { get; }

        public ImageFormat ImageFormat { get; }

        public IEnumerable<string> Qualifiers { get; }

        public bool IncludeOriginal { get; }
    }
}
