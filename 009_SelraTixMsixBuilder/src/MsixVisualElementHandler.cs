using System.Drawing;
using System.IO;
using SelraTix.Commons;
using SelraTix.Msix.Builder.Resources;
using SelraTix.Msix.Package;
using SelraTix.Package;

namespace SelraTix.Msix.Builder
{
    internal static class MsixVisualElementHandler
    {
        /// <summary>
        /// Every tile and logo is made from the same single icon: the given one, or the built-in
        /// store logo when there is none.
        /// </summary>
        public static void AddVisualElement(MsixBuildContext context, CT_ApplicationsApplication application, string displayName, string description, string visualGroup, IconSource iconSource, ST_AppListEntry appListEntry = ST_AppListEntry.@default)
        {
            using (var smallLogo = LoadImage(iconSource) ?? ResourcesFacade.StoreLogo)
            {
                // Only CT_VisualElements1 carries VisualGroup, so that type is used only when a
                // group is given.
                var visualElement = visualGroup.IsNotEmpty() ? new CT_VisualElements1 { VisualGroup = visualGroup } : new CT_VisualElements();
                visualElement.BackgroundColor = "transparent";
                visualElement.DisplayName = displayName?.Trim();
                visualElement.Description = description?.Trim();
                visualElement.Square150x150Logo = MsixAssetHandler.AddAsset(context, "Square150x150Logo.png", smallLogo, application.Id);
                visualElement.Square44x44Logo = MsixAssetHandler.AddAsset(context, "Square44x44Logo.png", smallLogo, application.Id);
                visualElement.AppListEntry = appListEntry;
                // The setting is written only when it differs from the default.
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
        /// The icon data read as an icon, or else as an image; null when there is no data.
        /// </summary>
        private static Image LoadImage(IconSource iconSource)
        {
            if (iconSource?.Icon == null)
            {
                return null;
            }

            using (var iconStream = iconSource.IconAsStream)
            using (var icon = ActionsExtensions.SafeInvoke(() => new Icon(iconStream, -1, -1)))
            {
                return icon != null ? icon.ToBitmap() : Image.FromStream(new MemoryStream(iconSource.Icon));
            }
        }
    }
}
