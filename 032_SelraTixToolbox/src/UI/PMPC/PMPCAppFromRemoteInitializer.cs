/*
 * Overwrites a PMPC app's fields with the catalog details that the broker returns for the app's
 * Id, and throws PMPCApiException when the lookup fails. Only the logo and the MSI product code
 * are set conditionally. Every other mapped field is assigned directly, so empty remote values
 * replace local ones.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelraTix.Commons;
using pmpc.appcatbroker.client;
using pmpc.appcatbroker.sdk.Services;

namespace SelraTix.Toolbox.UI.PMPC;

internal class PMPCAppFromRemoteInitializer(IAppCatBroker appCatBroker) : IPMPCAppInitializer
{
    public async Task InitAsync(PMPCApp app)
    {
        // Id must be set; the null-forgiving Value call throws if it is not.
        var result = await appCatBroker.GetApplicationDetailsAsync(app.Id!.Value);

        if (result.IsFailure)
        {
            throw new PMPCApiException(result.Error!);
        }

        var product = result.Value!;

        app.GeneralInfo.Name = product.DisplayName;
        app.GeneralInfo.Vendor = product.VendorName;
        app.GeneralInfo.Language = product.Language;
        app.GeneralInfo.Description = product.Description;
        app.GeneralInfo.Packager = product.Developer;
        app.GeneralInfo.Owner = product.Owner;
        app.GeneralInfo.PrivacyUrl = product.PrivacyUrl;
        app.GeneralInfo.InformationUrl = product.InformationUrl;

        if(product.IconBase64.IsNotEmpty())
        {
            // Decoded base64 is always shorter than its text, so a buffer of the string's length
            // is large enough.
            var base64Buffer = new byte[product.IconBase64.Length];
            // Invalid base64 makes TryFromBase64String return false, and the existing logo is then
            // kept.
            if (Convert.TryFromBase64String(product.IconBase64, base64Buffer, out var bytesWritten))
            {
                var imageBytes = base64Buffer.AsSpan(0, bytesWritten).ToArray();
                // The logo is replaced only when none exists or its bytes differ.
                if (app.GeneralInfo.Logo == null || !imageBytes.SequenceEqual(app.GeneralInfo.Logo.Data))
                {
                    app.GeneralInfo.Logo = MemoryLogoSource.Create(imageBytes);
                }
            }
        }

        app.Deployment.PrimaryInstallerFile = product.MainFile;
        app.Deployment.SilentInstallParams = product.SilentInstallArguments;
        app.Deployment.SilentUninstallParams = product.SilentUninstallArguments;
        app.Deployment.InstallContext = product.InstallContext;
        app.Deployment.Architecture = product.Architecture;
        // A missing remote list leaves the conflicting processes null.
        app.Deployment.ConflictingProcesses = product.ConflictingProcessList?.ToArray();

        if (!string.IsNullOrEmpty(product.MsiProductCode?.ToString()))
        {
            // The code is upper-cased and wrapped in braces, e.g. text "ab12" becomes "{AB12}",
            // and a product code is then marked as required. Without a code, both values keep
            // their earlier contents.
            app.Deployment.MsiProductCode = "{" + product.MsiProductCode.ToString()!.ToUpper() + "}";
            app.Deployment.IsProductCodeRequired = true;
        }

        app.Detection.AppsAndFeaturesName = product.ArpDisplayNameMatch;

        app.AdditionalInformation.Notes = product.Notes;
    }
}
