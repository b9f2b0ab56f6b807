/*
 * Static catalogue of the image assets a package can carry. KnownImages maps each logo asset name
 * to an MsixImageConfig holding its pixel size, PNG format and the resource qualifiers for which
 * variants are listed. DefaultQualifiers holds a separate set of qualifier tokens packed into one
 * string. The five logo names that MsixVisualElementHandler passes to MsixAssetHandler appear here
 * as keys without their ".png" extension, and StoreLogo is a sixth key.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace SelraTix.Msix.Builder
{
    internal class MsixResourcesConfig
    {
        /// <summary>
        /// Private and empty: the class only carries static data and cannot be instantiated from
        /// outside.
        /// </summary>
        private MsixResourcesConfig()
        {


        }
        /// <summary>
        /// Underscore-separated tokens: language-en, the five scale values and the five target
        /// sizes also listed for Square44x44Logo, but none of its altform-unplated variants.
        /// </summary>
        internal static readonly string DefaultQualifiers = "language-en_scale-100_scale-125_scale-150_scale-200_scale-400_targetsize-16_targetsize-24_targetsize-32_targetsize-48_targetsize-256";
        /// <summary>
        /// Lookups are case-sensitive since no comparer is given. Square44x44Logo alone lists
        /// target sizes, each with and without altform-unplated, for fifteen qualifiers in all;
        /// every other entry lists the same five scales, 100 to 400. Wide310x150Logo is the only
        /// non-square size. StoreLogo alone has zero width and height and IncludeOriginal set to
        /// true.
        /// </summary>
        internal static readonly IDictionary<string, MsixImageConfig> KnownImages = new Dictionary<string, MsixImageConfig>
        {
            {
                "Square44x44Logo",
                new MsixImageConfig(44,
                                    44,
                                    ImageFormat.Png,
                                    new List<string>
                                    {
                                        "scale-100",
                                        "scale-125",
                                        "scale-150",
                                        "scale-200",
                                        "scale-400",
                                        "targetsize-16",
                                        "targetsize-24",
                                        "targetsize-32",
                                        "targetsize-48",
                                        "targetsize-256",
                                        "targetsize-16_altform-unplated",
                                        "targetsize-24_altform-unplated",
                                        "targetsize-32_altform-unplated",
                                        "targetsize-48_altform-unplated",
                                        "targetsize-256_altform-unplated"
                                    })
            },
            {
                "Square71x71Logo",
                new MsixImageConfig(71,
                                    71,
                                    ImageFormat.Png,
                                    new List<string>
                                    {
                                        "scale-100",
                                        "scale-125",
                                        "scale-150",
                                        "scale-200",
                                        "scale-400"
                                    })
            },
            {
                "Square150x150Logo",
                new MsixImageConfig(150,
                                    150,
                                    ImageFormat.Png,
                                    new List<string>
                                    {
                                        "scale-100",
                                        "scale-125",
                                        "scale-150",
                                        "scale-200",
                                        "scale-400"
                                    })
            },
            {
                "Square310x310Logo",
                new MsixImageConfig(310,
                                    310,
                                    ImageFormat.Png,
                                new List<string>
                                    {
                                        "scale-100",
                                        "scale-125",
                                        "scale-150",
                                        "scale-200",
                                        "scale-400"
                                    })
            },
            {
                "StoreLogo",
                new MsixImageConfig(0,
                                    0,
                                    ImageFormat.Png,
                                    new List<string>
                                    {
                                        "scale-100",
                                        "scale-125",
                                        "scale-150",
                                        "scale-200",
                                        "scale-400"
                                    },
                                    true)
            },
            {
                "Wide310x150Logo",
                new MsixImageConfig(310,
                                    150,
                                    ImageFormat.Png,
                                    new List<string>
                                    {
                                        "scale-100",
                                        "scale-125",
                                        "scale-150",
                                        "scale-200",
                                        "scale-400"
                                    })
            }
        };
    }
}
