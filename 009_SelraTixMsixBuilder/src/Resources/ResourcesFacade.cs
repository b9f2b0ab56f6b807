using System.Drawing;
using System.IO;
using System.Reflection;
using SelraTix.Commons;

namespace SelraTix.Msix.Builder.Resources
{
    /// <summary>
    /// The builder's embedded resources: the default store logo, used when the package has no icon
    /// of its own, and the install dialog data template.
    /// </summary>
    internal static class ResourcesFacade
    {
        private const string StoreLogoResource = "SelraTix.Msix.Builder.Resources.StoreLogo.png";
        private const string AppInstallerUXResource = "SelraTix.Msix.Builder.Resources.AppInstallerUX.xml";

        /// <summary>
        /// A new image on every call; it reads from its own copy of the resource.
        /// </summary>
        public static Image StoreLogo => Image.FromStream(new MemoryStream(EmbeddedResourcesLoader.GetResourceData(Assembly.GetExecutingAssembly(), StoreLogoResource)));

        public static string AppInstallerUX
        {
            get
            {
                using (var reader = new StreamReader(EmbeddedResourcesLoader.GetResourceAsStream(Assembly.GetExecutingAssembly(), AppInstallerUXResource)))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
