/*
 * Immutable data holders for icon work. IconTarget pairs a file path with an integer icon
 * location. MsixImageConfig describes one image asset by its size, image format, resource
 * qualifiers and whether the original image is kept.
 */
using System.IO;
using System.Drawing.Imaging;
using System.Collections.Generic;

using IWshRuntimeLibrary;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using static SelraTix.Commons.IconExtractor;

namespace SelraTix.Msix.Builder
{
    internal class IconTarget
    {
        public IconTarget(string path, int location)
        {
            Path = path;
            Location = location;
        }
        public string Path { get; }
        public int Location { get; }
    }

    internal class MsixImageConfig
    {
        /// <summary>
        /// Values are stored exactly as passed; StoreLogo in MsixResourcesConfig is built with a
        /// width and height of 0 and with includeOriginal set to true.
        /// </summary>
        public MsixImageConfig(int widht, int height, ImageFormat imageFormat, IEnumerable<string > qualifiers, bool includeOriginal = false)
        {
            Width = widht;
            Height = height;
            ImageFormat = imageFormat;
            Qualifiers = qualifiers;
            IncludeOriginal = includeOriginal;
        }
        public int Width { get; }
        public int Height { get; }
        public ImageFormat ImageFormat { get;  }
        public IEnumerable<string> Qualifiers { get; }
        public bool IncludeOriginal { get; }
    }
}
