using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Intune.Config;
using SelraTix.Toolbox.Helpers;
using Microsoft.Graph.Beta.Models;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppFromExeInitializer : IIntuneAppInitializer
{
    private readonly IIntunePackageTemplateSettings _intunePackageTemplateSettings;
    public IntuneAppFromExeInitializer(IIntunePackageTemplateSettings intunePackageTemplateSettings)
    {
        _intunePackageTemplateSettings = intunePackageTemplateSettings;
    }

    public async Task InitAsync(IntuneApp app)
    {
        var filePath = app.FullPath;

        //Version info
        var fileVersionInfo = await Task.Run(() => FileVersionInfo.GetVersionInfo(filePath));
        var is64bitAppName = Match.Empty;

        //Publisher
        try
        {
            using var singedFileCertificate = await Task.Run((() => X509Certificate.CreateFromSignedFile(filePath)));
            var publisherMatch = CompanyNameRegex().Match(singedFileCertificate.Subject);
            // Group 1 is the subject text after CN= up to the next comma, e.g. "CN=Example Ltd,
            // O=Example Ltd" gives "Example Ltd".
            if (publisherMatch.Success) app.GeneralInfo.Publisher = publisherMatch.Groups[1].Value.Trim('"').Trim();
        }
        catch
        {
            if (fileVersionInfo.LegalCopyright.IsNotEmpty())
                app.GeneralInfo.Publisher = CopyrightRegEx().Replace(fileVersionInfo.LegalCopyright, string.Empty).Trim();
        }

        //Try to get the app name and architecture from the version info
        if (fileVersionInfo.ProductName.IsNotEmpty())
        {
            app.GeneralInfo.Name = fileVersionInfo.ProductName?.Trim();
            // Kept so the architecture check below can also use a 64-bit hint found in the product
            // name.
            is64bitAppName = X64Regex().Match(app.GeneralInfo.Name);
        }

        //Try to get the app name from the file name
        if (app.GeneralInfo.Name.IsEmpty())
        {
            // Runs only when version info gave no product name, so the name falls back to the file
            // name without extension.
            app.GeneralInfo.Name = Path.GetFileNameWithoutExtension(filePath);
        }

        //Version
        if (fileVersionInfo.ProductVersion.IsNotEmpty())
        {
            app.GeneralInfo.Version = fileVersionInfo.ProductVersion?.Trim();
        }
        else if (fileVersionInfo.FileVersion.IsNotEmpty())
        {
            app.GeneralInfo.Version = fileVersionInfo.FileVersion?.Trim();
        }

        //Architechture
        if (X64Regex().Match(Path.GetFileName(filePath)).Success || is64bitAppName.Success || FileSystemHelpers.Is64bit(filePath))
        {
            app.Deployment.Requirements.Architecture = WindowsArchitecture.X64;
        }
        else
        {
            app.Deployment.Requirements.Architecture = WindowsArchitecture.X86 | WindowsArchitecture.X64;
        }
        
        // Must follow the publisher step, since both values are converted using the publisher
        // found above.
        app.GeneralInfo.Packager = IIntuneAppInitializer.ConvertDeveloperOrOwnerValue(_intunePackageTemplateSettings.PackagerValue, app.GeneralInfo.Publisher);
        app.GeneralInfo.Owner = IIntuneAppInitializer.ConvertDeveloperOrOwnerValue(_intunePackageTemplateSettings.OwnerValue, app.GeneralInfo.Publisher);
        
        //Installation
        app.Deployment.CommandLines.InstallationCommandLine = app.FileName;
        
        //Uninstallation
        app.Deployment.CommandLines.UninstallationCommandLine = app.FileName;
        
        app.GeneralInfo.Logo = await Task.Run(() => FileLogoSource.Create(filePath));
    }
    
    [GeneratedRegex("CN=([^,]+)")]
    private static partial Regex CompanyNameRegex();
    
    [GeneratedRegex(@"(?:Copyright|\(c\)|©|All\s+rights\s+reserved\.?|\d{4}-20\d{2}|20\d{2}|(?<!Inc)\.)", RegexOptions.IgnoreCase, "en-US")]
    private static partial Regex CopyrightRegEx();
    
    [GeneratedRegex("x64|64.*bit|win64")]
    private static partial Regex X64Regex();
}
