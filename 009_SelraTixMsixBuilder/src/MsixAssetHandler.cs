/*
 * Turns icon sources and images into asset files under the assets directory and records them in
 * the build context. The IconSource overload decodes the icon, caches its result per source in
 * AssetsByTarget and hands off to the Image overload. That overload looks up a per-name image
 * config: known images get one file per qualifier, resized from the configured base size when one
 * is set, and unknown names are written once. Each written path goes into FilesInPackage, and
 * writes are skipped when the context has no package writer.
 */
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System;
using SelraTix.Commons;
using SelraTix.Package;
using SelraTix.Msix.Package;
using SelraTix.Msix.Builder.Resources;

namespace SelraTix.Msix.Builder
{
	internal static class MsixAssetHandler
	{
		public static string AddAsset(MsixBuildContext context, string assetName, IconSource iconSource, string prefix = null)
		{
			var targetAssetPath = Path.Combine(MsixFormatHelpers.AssetsDir, assetName);
			// The key is the source path followed by the icon index, e.g. path 'app.exe' with
			// index 0 gives 'app.exe0'; a hit reuses the path returned for that source before.
			var targetKey = iconSource.SourcePath + iconSource.Index.ToString();
			if (context.AssetsByTarget.TryGetValue(targetKey, out var assetPath))
			{
				targetAssetPath = assetPath;
			}

			// Returns without writing when that exact path was recorded; for known images this
			// happens only if the unqualified original was written.
			if (context.FilesInPackage.Contains(targetAssetPath))
			{
				return targetAssetPath;
			}

			using (var iconStream = iconSource.IconAsStream)
			using (var icon = ActionsExtensions.SafeInvoke(() => new Icon(iconStream, -1, -1)))
			{
				Image iconImage;
				// When SafeInvoke yields no Icon, the stream is rewound to its start and decoded
				// as an ordinary image instead.
				if (icon != null)
				{
					iconImage = icon.ToBitmap();
				}
				else
				{
					iconStream.Seek(0, SeekOrigin.Begin);
					iconImage = Image.FromStream(iconStream);
				}

				var assetTargetName = Path.GetFileName(targetAssetPath);
				var result = AddAsset(context, assetTargetName, iconImage, prefix);
				context.AssetsByTarget[targetKey] = result;
				return result;
			}
		}

		public static string AddAsset(MsixBuildContext context, string assetName, Image image, string prefix = null)
		{
			using (var imageStream = new MemoryStream())
			{
				// The image is always encoded as PNG, whatever extension assetName has, and the
				// stream is rewound so the next write reads from its start.
				image.Save(imageStream, ImageFormat.Png);
				imageStream.Seek(0, SeekOrigin.Begin);
				var extension = Path.GetExtension(assetName);
				var fileName = Path.GetFileNameWithoutExtension(assetName);
				// The config lookup uses the unprefixed file name, while written files carry the
				// trimmed prefix and a hyphen, e.g. prefix 'Tile' and 'StoreLogo.png' give
				// 'Tile-StoreLogo.png'.
				var assetFilePath = prefix.IsNotEmpty() ? prefix.Trim(' ') + "-" + assetName : assetName;
				var assetFileName = prefix.IsNotEmpty() ? prefix.Trim(' ') + "-" + fileName : fileName;
				if (MsixResourcesConfig.KnownImages.TryGetValue(fileName, out var imageConfig))
				{
					if (imageConfig.IncludeOriginal)
					{
						var filePath = Path.Combine(MsixFormatHelpers.AssetsDir, assetFilePath);
						context.PackageWriter?.AddFile(imageStream, filePath);
						context.FilesInPackage.Add(filePath);
						context.PackageWriter?.IndexResource(filePath);
					}

					// A zero width or height in the config means no resizing: the original bytes
					// are copied under each qualified name.
					var hasDefaultSize = imageConfig.Width != 0 && imageConfig.Height != 0;
					foreach (var qualifiers in imageConfig.Qualifiers)
					{
						// Rewound on each pass because the previous AddFile or resize read the
						// stream; names take the form StoreLogo.scale-200.png.
						imageStream.Seek(0, SeekOrigin.Begin);
						var imageTargetFile = Path.Combine(MsixFormatHelpers.AssetsDir, assetFileName + "." + qualifiers + extension);
						if (hasDefaultSize)
						{
							using (var resizedIcon = ResizeImage(imageStream, imageConfig, qualifiers))
							{
								context.PackageWriter?.AddFile(resizedIcon, imageTargetFile);
							}
						}
						else
						{
							context.PackageWriter?.AddFile(imageStream, imageTargetFile);
						}

						context.FilesInPackage.Add(imageTargetFile);
						context.PackageWriter?.IndexResource(imageTargetFile);
					}
				}
				else
				{
					var imageTargetFile = Path.Combine(MsixFormatHelpers.AssetsDir, assetFilePath);
					context.PackageWriter?.AddFile(imageStream, imageTargetFile);
					context.FilesInPackage.Add(imageTargetFile);
					context.PackageWriter?.IndexResource(imageTargetFile);
				}

				// The unqualified path is returned even when only qualified variants were written;
				// each written file was passed to IndexResource.
				return Path.Combine(MsixFormatHelpers.AssetsDir, assetFilePath);
			}
		}

		public static string AddStoreLogo(MsixBuildContext context)
		{
			var imagePath = AddAsset(context, "StoreLogo.png", ResourcesFacade.StoreLogo);
			return imagePath;
		}

		public static string AddStoreLogo(MsixBuildContext context, IconSource storeLogo)
		{
			var imagePath = AddAsset(context, "StoreLogo.png", storeLogo);
			return imagePath;
		}

		private static Stream ResizeImage(Stream image, MsixImageConfig imageConfig, string qualifiers)
		{
			var width = imageConfig.Width;
			var height = imageConfig.Height;
			// Scale is a percentage of the configured size, rounded half away from zero: width 71
			// at scale-150 gives 106.5, which becomes 107. A targetsize qualifier sets both sides
			// to its value, e.g. targetsize-32 gives 32x32; other qualifiers keep the configured
			// size.
			if (qualifiers.Contains("scale", StringComparison.OrdinalIgnoreCase))
            {
				string scale = GetQualifierValue(qualifiers, "scale");
				if(scale.IsInt())
                {
					var scaleInt = scale.ToInt();
					decimal w = Convert.ToDecimal(width);
					decimal h = Convert.ToDecimal(height);
					width = (Math.Round((w * scaleInt) / 100, 0, MidpointRounding.AwayFromZero)).ToInt();
					height = (Math.Round((h * scaleInt) / 100, 0, MidpointRounding.AwayFromZero)).ToInt();
				}
            }
            else if (qualifiers.Contains("targetsize", StringComparison.OrdinalIgnoreCase))
            {
				string targetsize = GetQualifierValue(qualifiers, "targetsize");
				if (targetsize.IsInt())
				{
					var targetsizeInt = targetsize.ToInt();
					height = width = targetsizeInt;
				}
			}

			return image.ResizePng(width, height, imageConfig.ImageFormat);
		}

		private static string GetQualifierValue(string qualifiers, string qualifierName)
        {
			// Splits 'scale-200_contrast-high' on underscores, then each part on the hyphen, and
			// returns the value of the first part whose name matches, here '200' for 'scale', or
			// null when none does.
			return qualifiers
				.Split('_')
				.Select((qualifier) => qualifier.Split('-'))
				.Where((qualiferKeyValue) => qualiferKeyValue.Length != 0)
				.Where((qualifierKeyValue) => qualifierKeyValue[0] == qualifierName)
				.Where((qualifierKeyValue) => qualifierKeyValue[1].IsNotEmpty())
				.Select((qualifierKeyValue) => qualifierKeyValue[1])
				.FirstOrDefault();
		}

		private static Stream ResizePng(
			this Stream imageStream,
			int width,
			int height,
			ImageFormat imageFormat
		)
		{
			// Decodes from the stream's current position, which callers rewind first; the returned
			// MemoryStream is rewound and the caller disposes it.
			using var image = Image.FromStream(imageStream);
			var rectangle = new Rectangle(0, 0, width, height);

			using var newImage = new Bitmap(width, height);
			newImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

			using (var g = Graphics.FromImage(newImage))
			{
				g.CompositingMode = CompositingMode.SourceCopy;
				g.CompositingQuality = CompositingQuality.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;

				using (var wrapMode = new ImageAttributes())
				{
					// TileFlipXY mirrors the source past its edges so bicubic sampling does not
					// blend background into the border pixels.
					wrapMode.SetWrapMode(WrapMode.TileFlipXY);
					g.DrawImage(
						image,
						rectangle,
						0,
						0,
						image.Width,
						image.Height,
						GraphicsUnit.Pixel,
						wrapMode
					);
				}
			}

			var memoryStream = new MemoryStream();
			newImage.Save(memoryStream, imageFormat);
			memoryStream.Seek(0, SeekOrigin.Begin);
			return memoryStream;
		}
	}
}
