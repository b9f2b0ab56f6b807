/*
 * Static table of the logo images a package uses, giving each asset name its pixel size, image
 * format and the qualifier variants to produce. The keys match, without .png, the asset names that
 * MsixBuilder and MsixVisualElementHandler pass to MsixAssetHandler.AddAsset.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace BriroVex.Msix
{
    class MsixResourcesConfig
    {
        /// <summary>
        /// Not instantiable; only the static members are used.
        /// </summary>
        private MsixResourcesConfig(){}

        /// <summary>
        /// The language qualifier plus the scale and target-size qualifiers, joined by underscores;
        /// the string has no interpolated parts.
        /// </summary>
        internal static readonly string DefaultQualifiers = $@"language-en_scale-100_scale-125_scale-150_scale-200_scale-400_targetsize-16_targetsize-24_targetsize-32_targetsize-48_targetsize-256";

        /// <summary>
        /// Square44x44Logo is the only entry with targetsize and altform-unplated variants, while
        /// the others list scales 100 to 400. StoreLogo alone has a 0 × 0 size and IncludeOriginal
        /// set. By the platform's scale convention, scale-200 of a 44 × 44 logo is 88 × 88 pixels.
        /// </summary>
        internal static readonly IDictionary<string, ImageConfig> KnownImages = new Dictionary<string, ImageConfig>
        {
            ["Square44x44Logo"] = new ImageConfig(44, 44, ImageFormat.Png, new List<string>
            {
                @"scale-100",
                @"scale-125",
                @"scale-150",
                @"scale-200",
                @"scale-400",
                @"targetsize-16",
                @"targetsize-24",
                @"targetsize-32",
                @"targetsize-48",
                @"targetsize-256",
                @"targetsize-16_altform-unplated",
                @"targetsize-24_altform-unplated",
                @"targetsize-32_altform-unplated",
                @"targetsize-48_altform-unplated",
                @"targetsize-256_altform-unplated",
            }),
            ["Square71x71Logo"] = new ImageConfig(71, 71, ImageFormat.Png, new List<string>
            {
                @"scale-100",
                @"scale-125",
                @"scale-150",
                @"scale-200",
                @"scale-400"
            }),
            ["Square150x150Logo"] = new ImageConfig(150, 150, ImageFormat.Png, new List<string>
            {
                @"scale-100",
                @"scale-125",
                @"scale-150",
                @"scale-200",
                @"scale-400"
            }),
            ["Square310x310Logo"] = new ImageConfig(310, 310, ImageFormat.Png, new List<string>
            {
                @"scale-100",
                @"scale-125",
                @"scale-150",
                @"scale-200",
                @"scale-400"
            }),
            ["StoreLogo"] = new ImageConfig(0, 0, ImageFormat.Png, new List<string>
            {
                @"scale-100",
                @"scale-125",
                @"scale-150",
                @"scale-200",
                @"scale-400"
            }, true),
            ["Wide310x150Logo"] = new ImageConfig(310, 150, ImageFormat.Png, new List<string>
            {
                @"scale-100",
                @"scale-125",
                @"scale-150",
                @"scale-200",
                @"scale-400"
            }),
        };
    }

    /// <summary>
    /// Size, format and qualifier list for one asset, with IncludeOriginal false unless given.
    /// </summary>
    class ImageConfig
    {
        public ImageConfig(int widht, int height, ImageFormat imageFormat, IEnumerable<string> qualifiers, bool includeOriginal = false)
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
