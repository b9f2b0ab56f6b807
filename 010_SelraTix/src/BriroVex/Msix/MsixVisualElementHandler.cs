/*
 * Fills an application's visual elements in the manifest: name, description, background and five
 * tile and list logos, all made from one icon. The icon comes from iconTarget at iconPosition, or
 * from the built-in store logo when extraction gives null. Each logo is stored through
 * MsixAssetHandler under the application's Id.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using BriroVex.Properties;

namespace BriroVex.Msix
{
    static class MsixVisualElementHandler
    {
        public static void AddVisualElement(MsixBuildContext context, CT_ApplicationsApplication application, string displayName, string description, string visualGroup, string iconTarget, int iconPosition = 0, ST_AppListEntry appListEntry = ST_AppListEntry.@default)
        {
            // The one stream feeds all five AddAsset calls and is disposed when they finish.
            using (var icon = IconExtractor.ExtractIconAtPosition(iconTarget, iconPosition) ?? LoadStoreLogo())
            {
                CT_VisualElements visualElement;
                // A visual group needs the CT_VisualElements1 subtype, which carries the
                // VisualGroup property.
                if (visualGroup.IsNotEmpty())
                {
                    visualElement = new CT_VisualElements1 { VisualGroup = visualGroup };
                }
                else
                {
                    visualElement = new CT_VisualElements();
                }

                visualElement.BackgroundColor = "transparent";

                visualElement.DisplayName = displayName?.Trim();
                visualElement.Description = description?.Trim();

                visualElement.Square150x150Logo = MsixAssetHandler.AddAsset(context, "Square150x150Logo.png", icon, application.Id);
                visualElement.Square44x44Logo = MsixAssetHandler.AddAsset(context, "Square44x44Logo.png", icon, application.Id);

                visualElement.AppListEntry = appListEntry;
                // Leaving Specified false keeps the default AppListEntry out of the manifest.
                visualElement.AppListEntrySpecified = appListEntry != ST_AppListEntry.@default;

                CT_DefaultTile defaultTile = new CT_DefaultTile1
                {
                    Wide310x150Logo = MsixAssetHandler.AddAsset(context, "Wide310x150Logo.png", icon, application.Id),
                    Square310x310Logo = MsixAssetHandler.AddAsset(context, "Square310x310Logo.png", icon, application.Id),
                    Square71x71Logo = MsixAssetHandler.AddAsset(context, "Square71x71Logo.png", icon, application.Id)
                };
                visualElement.DefaultTile = defaultTile;


                application.VisualElementsChoice = visualElement;
            }
        }

        /// <summary>
        /// Renders the embedded StoreLogo resource as PNG into a new memory stream that the caller
        /// owns.
        /// </summary>
        private static Stream LoadStoreLogo()
        {
            MemoryStream outStream = new MemoryStream();
            Resources.StoreLogo.Save(outStream, ImageFormat.Png);
            return outStream; 
        }
    }
}
