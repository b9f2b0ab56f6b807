/*
 * Copies each requested font from its source location into the package and declares the fonts as a
 * shared-fonts extension on the first application in the manifest. A font whose source lookup or
 * copy throws is left out of both the package file list and the manifest.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    internal class AddFontsOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.FontsInRequest.IsEmpty())
            {
                return;
            }

            context.ProgressCallback.SetMessage("Adding fonts...");

            var fonts = new List<CT_SharedFontsFont>();

            // Keys are the font paths as given in the request and values are the target paths
            // inside the package; FileSources maps a request path to where the file actually sits.
            foreach (var pair in context.FontsInRequest)
            {
                var originalFontPath = pair.Key;
                var packageFontPath = pair.Value;

                try
                {
                    var realFontPath = context.FileSources[originalFontPath];
                    // With no package writer the copy is skipped, but the font is still declared
                    // in the manifest and recorded in FilesInPackage.
                    context.PackageWriter?.AddFile(realFontPath, packageFontPath);

                    var font = new CT_SharedFontsFont();
                    font.File = packageFontPath;
                    fonts.Add(font);

                    context.FilesInPackage.Add(packageFontPath);
                }
                catch
                {
                    // Ignore if the file doesn't exist in the source location.
                }
            }

            // Only the first application receives the extension; with no applications the fonts
            // are copied but never declared.
            if (fonts.IsNotEmpty() && context.Manifest.Applications.IsNotEmpty())
            {
                var mainApp = context.Manifest.Applications[0];
                var sharedFonts = new CT_SharedFonts();
                sharedFonts.Font = fonts.ToArray();

                mainApp.Extensions ??= new CT_ApplicationExtensions();
                // Existing extension items are kept, and the shared-fonts entry is appended after
                // them.
                var extensions = mainApp.Extensions.Items?.ToList() ?? new List<object>();

                var extension = new Extension12();
                extension.Category = ST_ApplicationExtensionCategory_Uap4.windows_sharedFonts;
                extension.Item = sharedFonts;
                extensions.Add(extension);

                mainApp.Extensions.Items = extensions.ToArray();
            }
        }
    }
}
