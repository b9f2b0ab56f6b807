/*
 * Holds MSIX install dialog customizations: an accent color string and an optional path to a
 * custom App Installer data file, which is read through PathConverter.
 */
using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("MSIX install/repair/uninstall dialog customizations.")]
    public class MsixInstallDialog : PackageObject
    {
        /// <summary>
        /// No format attribute is declared, so a value like #B2DB9F is kept as text. Its seven
        /// characters are # followed by two hex digits each for red, green and blue.
        /// </summary>
        [PropertyMetadata(Description = "Primary accent color code as Hex RGB, for example, #B2DB9F.")]
        public string PrimaryAccent { get; set; }

        /// <summary>
        /// When this path is set, the description says the accent color is ignored, so the two
        /// properties act as alternatives.
        /// </summary>
        [PropertyMetadata(Description = "A valid path to a custom MSIXAppInstallerData.xml file. When this path is set, default GALBERIO installer UI and the values of <code>$.primaryAccent</code> and <code>$.eulaUrl</code> will be ignored. <a href=\"https://learn.microsoft.com/en-us/windows/msix/app-installer/how-to-create-custom-app-installer-ux#create-your-custom-msixappinstallerdataxml-file\">How to create a custom App Installer experience</a>")]
        [ValidPathOnDisk]
        [JsonConverter(typeof(PathConverter))]
        public string AppInstallerDataFilePath { get; set; }
    }
}
