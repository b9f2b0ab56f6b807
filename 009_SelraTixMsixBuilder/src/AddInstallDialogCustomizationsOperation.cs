/*
 * When the request has install dialog settings, writes the app installer data file into the
 * package. A caller-supplied file is copied as is; otherwise the built-in UX template is written,
 * with the primary accent color added as an attribute when one is set.
 */
using System.IO;
using System.Text;
using SelraTix.Commons;
using SelraTix.Msix.Builder.Resources;

namespace SelraTix.Msix.Builder
{
    internal class AddInstallDialogCustomizationsOperation : IMsixBuildOperation
    {
        private static readonly string AppInstallerDataXmlPath = Path.Combine("Msix.AppInstaller.Data", "MSIXAppInstallerData.xml");

        public void Execute(MsixBuildContext context)
        {
            if (context.Request.InstallDialog is null)
            {
                return;
            }

            if (context.Request.InstallDialog.AppInstallerDataFilePath.IsNotEmpty())
            {
                context.PackageWriter?.AddFile(context.Request.InstallDialog.AppInstallerDataFilePath, AppInstallerDataXmlPath);
                // A supplied file takes precedence, so the accent color is never applied to it.
                return;
            }

            var uxXml = ResourcesFacade.AppInstallerUX;

            if (context.Request.InstallDialog.PrimaryAccent.IsNotEmpty())
            {
                // The attribute goes right after the element name: with accent #0078D4, '<UX '
                // becomes '<UX AccentColor="#0078D4" '.
                uxXml = uxXml.Replace("<UX ", $"<UX AccentColor=\"{context.Request.InstallDialog.PrimaryAccent}\" ");
            }

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(uxXml)))
            {
                context.PackageWriter?.AddFile(stream, AppInstallerDataXmlPath);
            }
        }
    }
}
