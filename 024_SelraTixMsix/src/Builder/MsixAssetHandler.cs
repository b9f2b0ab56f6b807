/*
 * Turns icons, bitmaps and image streams into files under AssetsDir and returns the path the
 * manifest should reference. Icon and Bitmap inputs are first encoded as PNG streams and then
 * passed to the stream overload. That overload looks up the asset's base name in
 * MsixResourcesConfig.KnownImages: a known image is written once per configured qualifier and
 * resized when the config gives a size, and an unknown one is written once. Icons taken from a
 * file by index are extracted first and cached per context in AssetsByTarget, so a repeated key
 * reuses the earlier asset. Each written path is recorded in FilesInPackage and indexed as a
 * resource.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;
using SelraTix.Commons;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    internal static class MsixAssetHandler
    {
        public static string AddAsset(MsixBuildContext context, string assetName, Icon icon, string prefix = null)
        {
            using var pngStream = IconToPngStream(icon);
            return AddAsset(context, assetName, pngStream, prefix);
        }

        public static string AddAsset(MsixBuildContext context, string assetName, Bitmap icon, string prefix = null)
        {
            using var pngStream = new MemoryStream();
            // The bitmap is saved as PNG whatever its source format, then rewound so the stream
            // overload reads from the start.
            icon.Save(pngStream, ImageFormat.Png);
            pngStream.Position = 0;
            return AddAsset(context, assetName, pngStream, prefix);
        }

        public static string AddAsset(MsixBuildContext context, string assetName, Stream assetStream, string prefix = null)
        {
            var assetExtension = Path.GetExtension(assetName);
            var withoutExtensionName = Path.GetFileNameWithoutExtension(assetName);
            // Example: assetName "StoreLogo.png" with prefix " App " gives "App-StoreLogo.png"
            // here and "App-StoreLogo" as the qualified base name; a null or empty prefix leaves
            // both unprefixed. The KnownImages lookup below uses the unprefixed base name.
            var assetInPackageName = prefix.IsNotEmpty() ? prefix.Trim(' ') + "-" + assetName : assetName;
            var prefixedWithoutExtensionName = prefix.IsNotEmpty() ? prefix.Trim(' ') + "-" + withoutExtensionName : withoutExtensionName;
            if (MsixResourcesConfig.KnownImages.TryGetValue(withoutExtensionName, out var imageConfig))
            {
                if (imageConfig.IncludeOriginal)
                {
                    var assetRelativePath1 = Path.Combine(MsixFormatHelpers.AssetsDir, assetInPackageName);
                    // The same stream is read by several AddFile calls and resizes; it is rewound
                    // before each later use.
                    context.PackageWriter?.AddFile(assetStream, assetRelativePath1);
                    context.FilesInPackage.Add(assetRelativePath1);
                    context.PackageWriter?.IndexResource(assetRelativePath1);
                }
                // Resizing needs both dimensions; if the config has a zero width or height, the
                // source stream is copied unchanged for every qualifier.
                var resize = imageConfig.Width != 0 && imageConfig.Height != 0;
                foreach (var qualifiers in imageConfig.Qualifiers)
                {
                    // Example: qualifier "scale-200" with the names above gives
                    // App-StoreLogo.scale-200.png under AssetsDir.
                    var assetRelativePath2 = Path.Combine(MsixFormatHelpers.AssetsDir, $"{prefixedWithoutExtensionName}.{qualifiers}{assetExtension}");
                    if (assetStream.CanSeek)
                        assetStream.Position = 0;
                    if (resize)
                    {
                        // The resized copy is a new stream owned here and disposed once AddFile
                        // returns.
                        using var resizedImage = ResizeImage(assetStream, imageConfig, qualifiers);
                        context.PackageWriter?.AddFile(resizedImage, assetRelativePath2);
                    }
                    else
                        context.PackageWriter?.AddFile(assetStream, assetRelativePath2);
                    context.FilesInPackage.Add(assetRelativePath2);
                    context.PackageWriter?.IndexResource(assetRelativePath2);
                }
            }
            else
            {
                var assetRelativePath = Path.Combine(MsixFormatHelpers.AssetsDir, assetInPackageName);
                context.PackageWriter?.AddFile(assetStream, assetRelativePath);
                context.FilesInPackage.Add(assetRelativePath);
                context.PackageWriter?.IndexResource(assetInPackageName);
            }

            // Every branch returns the unqualified name under AssetsDir, including when only
            // qualified variants were written.
            return Path.Combine(MsixFormatHelpers.AssetsDir, assetInPackageName);
        }

        public static string AddAsset(MsixBuildContext context, string iconPath, int iconLocation, string assetName, string prefix = null)
        {
            var assetRelativePath = Path.Combine(MsixFormatHelpers.AssetsDir, assetName);
            // The cache key is the path with the index appended; for example "app.exe" and 2 give
            // "app.exe2".
            var key = iconPath + iconLocation;
            if (context.AssetsByTarget.TryGetValue(key, out var assetInPackagePathByTarget))
                return assetInPackagePathByTarget;
            // An asset of the same name already in the package is reused without extracting, even
            // if another icon produced it.
            if (context.FilesInPackage.Contains(assetRelativePath))
                return assetRelativePath;
            using (var iconImageStream = IconExtractor.ExtractIconAtPosition(iconPath, iconLocation))
            {
                // A failed extraction returns null and is not cached, so a later call with the
                // same key tries again.
                if (iconImageStream != null)
                {
                    var assetName2 = Path.GetFileName(assetRelativePath);
                    var assetInPackagePath = AddAsset(context, assetName2, iconImageStream, prefix);
                    context.AssetsByTarget[key] = assetInPackagePath;
                    return assetInPackagePath;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the target size from the config width and height, scaled by a "scale" qualifier
        /// taken as a percentage or replaced by a square "targetsize" qualifier; a value that is
        /// not an integer keeps the config size.
        /// </summary>
        private static Stream ResizeImage(Stream image, MsixImageConfig imageConfig, string qualifiers)
        {
            var width = imageConfig.Width;
            var height = imageConfig.Height;
            if (qualifiers.Contains("scale", StringComparison.OrdinalIgnoreCase))
            {
                var scale = GetQualifierValue(qualifiers, "scale");
                if (scale.IsInt())
                {
                    var scaleInt = scale.ToInt();
                    var widthDecimal = Convert.ToDecimal(width);
                    var heightDecimal = Convert.ToDecimal(height);
                    // Decimal math avoids integer truncation before rounding; for example, width
                    // 50 at scale-125 gives 62.5, which rounds away from zero to 63.
                    width = Math.Round(widthDecimal * scaleInt / 100, 0, MidpointRounding.AwayFromZero).ToInt();
                    height = Math.Round(heightDecimal * scaleInt / 100, 0, MidpointRounding.AwayFromZero).ToInt();
                }
            }
            else if (qualifiers.Contains("targetsize", StringComparison.OrdinalIgnoreCase))
            {
                var targetSize = GetQualifierValue(qualifiers, "targetsize");
                if (targetSize.IsInt())
                    height = width = targetSize.ToInt();
            }

            return ResizePng(image, width, height, imageConfig.ImageFormat);
        }

        /// <summary>
        /// Splits the qualifiers on '_' and each part on '-', then returns the value of the first
        /// key that matches exactly. For example, "scale-200_contrast-black" with "scale" gives
        /// "200", and the result is null when no key matches.
        /// </summary>
        private static string GetQualifierValue(string qualifiers, string qualifierName)
        {
            return qualifiers.Split('_')
                .Select(qualifier => qualifier.Split('-'))
                .Where(qualiferKeyValue => qualiferKeyValue.Length != 0)
                .Where(qualifierKeyValue => qualifierKeyValue[0] == qualifierName)
                .Where(qualifierKeyValue => qualifierKeyValue[1].IsNotEmpty())
                .Select(qualifierKeyValue => qualifierKeyValue[1])
                .FirstOrDefault();
        }

        /// <summary>
        /// Encodes the icon's first frame as PNG through the WPF icon decoder and returns the
        /// stream rewound; the caller disposes it.
        /// </summary>
        private static Stream IconToPngStream(Icon icon)
        {
            using var iconStream = new MemoryStream();
            icon.Save(iconStream);
            var decoder = new IconBitmapDecoder(iconStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
            var pngStream = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(decoder.Frames[0]);
            encoder.Save(pngStream);
            pngStream.Position = 0;
            return pngStream;
        }

        /// <summary>
        /// Redraws the whole source image scaled into a new bitmap of the given width and height,
        /// keeps its resolution, and encodes the result in the format from the image config.
        /// </summary>
        private static Stream ResizePng(Stream imageStream, int width, int height, ImageFormat imageFormat)
        {
            using var image = Image.FromStream(imageStream);
            var rectangle = new Rectangle(0, 0, width, height);
            using var bmp = new Bitmap(width, height);
            bmp.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using var graphics = Graphics.FromImage(bmp);
            graphics.CompositingMode = CompositingMode.SourceCopy;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            using (var wrapMode = new ImageAttributes())
            {
                // TileFlipXY makes the bicubic filter sample mirrored pixels past the edges
                // instead of empty ones, which avoids a faint border around the resized image.
                wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                graphics.DrawImage(image, rectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
            }
            // Rewound after Save; the caller owns it.
            var memoryStream = new MemoryStream();
            bmp.Save(memoryStream, imageFormat);
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
