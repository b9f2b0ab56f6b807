/*
 * Copies the logo, dark logo, banner and taskbar icon assets of a V42 configuration into the
 * target's Assets folder under fixed names, keeping each source extension. It returns relative
 * paths for the configuration to store. Only .png and .ico values go through the base path
 * resolution; other values are checked exactly as given.
 */
using System;
using System.IO;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V42
{
    internal class AdtConfig : V4.AdtConfig
    {
        public AdtConfig(string sourcePath) : base(sourcePath)
        {
        }

        protected override void SaveAssets(string targetDir)
        {
            Assets_Logo = ProcessAsset(Assets_Logo, targetDir, "AppIcon");
            Assets_LogoDark = ProcessAsset(Assets_LogoDark, targetDir, "AppIconDark");
            Assets_Banner = ProcessAsset(Assets_Banner, targetDir, "Banner.Classic");
            Assets_TaskBarIcon = ProcessAsset(Assets_TaskBarIcon, targetDir, "AppTaskBarIcon");
        }

        protected override string ResolveAssetFullPath(string path)
        {
            if (path.IsEmpty())
            {
                return path;
            }

            return path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ||
                   path.EndsWith(".ico", StringComparison.OrdinalIgnoreCase)
                ? base.ResolveAssetFullPath(path)
                : path;
        }

        private string ProcessAsset(string assetValue, string targetDir, string expectedFileName)
        {
            var resolvedPath = ResolveAssetFullPath(assetValue);
            // If the value does not name an existing file, it is kept unchanged and nothing is
            // copied.
            if (!File.Exists(resolvedPath))
            {
                return assetValue;
            }

            var targetAssetsDir = Path.Combine(targetDir, "Assets");
            var extension = Path.GetExtension(resolvedPath);
            // e.g. a source logo.png with AppIcon gives AppIcon.png in the Assets folder.
            var relativeFileName = expectedFileName + extension;
            var absoluteFileName = Path.Combine(targetAssetsDir, relativeFileName);

            IAdtConfig.CopyImage(resolvedPath, absoluteFileName);

            // Other files with the same base name, such as an older AppIcon.ico, are deleted so
            // only the newly copied file remains; the comparison ignores case, so the new file
            // itself is kept.
            foreach (var existingAssetFile in Directory.EnumerateFiles(targetAssetsDir, expectedFileName + ".*"))
            {
                if (!string.Equals(existingAssetFile, absoluteFileName, StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(existingAssetFile);
                }
            }

            // The stored value is a relative path with backslashes, e.g. ..\Assets\AppIcon.png.
            return "..\\Assets\\" + relativeFileName;
        }
    }
}
