/*
 * Adds the requested font files to the package and registers them with the first application in
 * the manifest as a shared-fonts extension. FontsInRequest maps source paths to package paths.
 * Each font that is added is also recorded in FilesInPackage, where later operations can see it.
 * The new extension is appended after any extensions the application already has.
 */
using SelraTix.Msix.Package;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Msix.Builder
{
    internal class AddFontsOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            var sharedFontsFonts = new List<CT_SharedFontsFont>();
            foreach (var fontInRequest in context.FontsInRequest)
            {
                var sourceFilePath = fontInRequest.Key;
                var targetFilePath = fontInRequest.Value;
                try
                {
                    // With no package writer the copy is skipped, but the font is still listed and
                    // recorded below.
                    context.PackageWriter?.AddFile(sourceFilePath, targetFilePath);
                    sharedFontsFonts.Add(new CT_SharedFontsFont { File = targetFilePath });
                    context.FilesInPackage.Add(targetFilePath);
                }
                catch
                {
                }
            }

            // Nothing is emitted unless at least one font was added and there is an application to
            // carry the extension.
            if (sharedFontsFonts.IsNotEmpty() && context.Manifest.Applications.IsNotEmpty())
            {
                var application = context.Manifest.Applications[0];
                var sharedFonts = new CT_SharedFonts();
                sharedFonts.Font = sharedFontsFonts.ToArray();

                application.Extensions ??= new CT_ApplicationExtensions();
                var extensionArr = application.Extensions.Items;
                var extensions = extensionArr?.ToList() ?? new List<object>();
                extensions.Add(new Extension12
                {
                    Category = ST_ApplicationExtensionCategory_Uap4.windowssharedFonts,
                    Item = sharedFonts
                });

                application.Extensions.Items = extensions.ToArray();
            }
        }
    }
}
