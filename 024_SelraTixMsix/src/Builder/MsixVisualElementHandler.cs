/*
 * Fills in an application's visual elements from one icon. The icon at the given position in the
 * target file is extracted, or the bundled store logo is used when extraction returns null. The
 * same image stream is then registered as each of the five logo assets through MsixAssetHandler,
 * tagged with the application's id. A non-empty visual group selects the CT_VisualElements1
 * variant that carries it, and the finished element replaces whatever VisualElementsChoice held.
 */
using System.IO;

using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Msix.Properties;

using static SelraTix.Commons.IconExtractor;

namespace SelraTix.Msix.Builder
{
    internal static class MsixVisualElementHandler
    {
        public static void AddVisualElement(MsixBuildContext context, CT_ApplicationsApplication application, string displayName, string description, string visualGroup, string iconTarget, int iconPosition = 0, ST_AppListEntry appListEntry = ST_AppListEntry.@default)
        {
            // The using block disposes the stream after the last AddAsset call, so each of the
            // five calls sharing it must finish reading it before returning.
            using (var smallLogo = ExtractIconAtPosition(iconTarget, iconPosition) ?? LoadStoreLogo())
            {
                var visualElement = visualGroup.IsNotEmpty() ? new CT_VisualElements1 { VisualGroup = visualGroup } : new CT_VisualElements();
                visualElement.BackgroundColor = "transparent";
                visualElement.DisplayName = displayName?.Trim();
                visualElement.Description = description?.Trim();
                visualElement.Square150x150Logo = MsixAssetHandler.AddAsset(context, "Square150x150Logo.png", smallLogo, application.Id);
                visualElement.Square44x44Logo = MsixAssetHandler.AddAsset(context, "Square44x44Logo.png", smallLogo, application.Id);
                visualElement.AppListEntry = appListEntry;
                visualElement.AppListEntrySpecified = appListEntry != ST_AppListEntry.@default;
                visualElement.DefaultTile = new CT_DefaultTile1
                {
                    Wide310x150Logo = MsixAssetHandler.AddAsset(context, "Wide310x150Logo.png", smallLogo, application.Id),
                    Square310x310Logo = MsixAssetHandler.AddAsset(context, "Square310x310Logo.png", smallLogo, application.Id),
                    Square71x71Logo = MsixAssetHandler.AddAsset(context, "Square71x71Logo.png", smallLogo, application.Id)
                };
                application.VisualElementsChoice = visualElement;
            }
        }
        /// <summary>
        /// Renders the bundled StoreLogo resource as PNG into a new memory stream that the caller
        /// owns and disposes.
        /// </summary>
        private static Stream LoadStoreLogo()
        {
            var output = new MemoryStream();
            Resources.StoreLogo.Save(output, System.Drawing.Imaging.ImageFormat.Png);
            return output;
        }
    }
}
