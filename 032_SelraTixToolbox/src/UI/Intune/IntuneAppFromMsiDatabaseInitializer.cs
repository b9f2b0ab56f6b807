/*
 * Fills an Intune app from a Windows Installer database that a subclass opens. A patch takes its
 * name, publisher, URL and description from the patch metadata table and its version from the
 * patch sequence table, gets a /p install command, and returns. Otherwise the Property table and
 * summary information give the general info and architecture. The product code gives an uninstall
 * command and an MSI detection rule, and the icon named by ARPPRODUCTICON becomes the logo. For a
 * transform, the base MSI is installed with TRANSFORMS pointing at the app file. The database is
 * closed in a finally block whichever path is taken.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Intune.Config;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Graph.Beta.Models;

namespace SelraTix.Toolbox.UI.Intune;

internal abstract class IntuneAppFromMsiDatabaseInitializer : IIntuneAppInitializer
{
    /// <summary>
    /// Maps summary-information Platform values to architectures using case-sensitive keys; "Intel"
    /// and "Intel64" both allow x86 and x64, and unlisted values fall back to that same pair in
    /// InitAsync.
    /// </summary>
    private static readonly ImmutableDictionary<string, WindowsArchitecture> ArchitectureMapping =
        new[]
        {
            new { Key = "Arm64", Value = WindowsArchitecture.Arm64 },
            new { Key = "Intel", Value = WindowsArchitecture.X86 | WindowsArchitecture.X64 },
            new { Key = "Intel64", Value = WindowsArchitecture.X86 | WindowsArchitecture.X64 },
            new { Key = "x64", Value = WindowsArchitecture.X64 },
        }.ToImmutableDictionary(x => x.Key, x => x.Value);

    private readonly IIntunePackageTemplateSettings _intunePackageTemplateSettings;
    private readonly IDialogManager _dialogManager;

    public IntuneAppFromMsiDatabaseInitializer(IDialogManager dialogManager,
        IIntunePackageTemplateSettings intunePackageTemplateSettings)
    {
        _intunePackageTemplateSettings = intunePackageTemplateSettings;
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// Subclasses find and open the database for the app file; InitAsync closes whatever is
    /// returned here.
    /// </summary>
    protected abstract Task<MsiDatabase> OpenDatabaseAsync(string path);

    public async Task InitAsync(IntuneApp app)
    {
        MsiDatabase database = await OpenDatabaseAsync(app.FullPath);
        try
        {
            // Check if the database is a Windows Installer Patch 
            // via https://learn.microsoft.com/en-us/windows/win32/msi/patching, database.SummaryInfo.Type
            if (database.IsMsp)
            {
                // https://learn.microsoft.com/en-us/windows/win32/msi/pcpatchmetadata-table
                // https://learn.microsoft.com/en-us/windows/win32/msi/patchmetadata-table
                MsiDataTable mspMetadataTable = database.FindTable("MsiPatchMetadata");

                // Each lookup is null-conditional, so a missing table or row leaves the field
                // null. The display name also loses every CR and LF before trimming, so
                // "My\r\nApp" becomes "MyApp".
                app.GeneralInfo.Name =
                    mspMetadataTable?.FindRows().Where("Property", "DisplayName")
                        .GetSingleResult()?["Value"].ValueAsString().Replace("\r", string.Empty)
                        .Replace("\n", string.Empty)
                        .Trim();
                app.GeneralInfo.Publisher =
                    mspMetadataTable?.FindRows().Where("Property", "ManufacturerName")
                        .GetSingleResult()?["Value"].ValueAsString().Trim();
                app.GeneralInfo.InformationUrl =
                    mspMetadataTable?.FindRows().Where("Property", "MoreInfoURL")
                        .GetSingleResult()?["Value"].ValueAsString().Trim();
                app.GeneralInfo.Description =
                    mspMetadataTable?.FindRows().Where("Property", "Description")
                        .GetSingleResult()?["Value"].ValueAsString().Trim();

                // https://learn.microsoft.com/en-us/windows/win32/msi/pcpatchsequence-table
                // https://learn.microsoft.com/en-us/windows/win32/msi/patchsequence-table
                MsiDataTable mspSequenceTable = database.FindTable("MsiPatchSequence");
                // The patch version is the Sequence value of the single sequence row, not a
                // product version.
                app.GeneralInfo.Version =
                    mspSequenceTable?.FindRows().GetSingleResult()?["Sequence"].ValueAsString().Trim();

                // The patch path sets no uninstall command, detection rule or owner; the
                // architecture is x86 and x64 regardless of summary info, and the packager is
                // always the current user.
                app.Deployment.CommandLines.InstallationCommandLine = $"msiexec.exe /p \"{app.FileName}\" /qn";
                app.Deployment.Requirements.Architecture = WindowsArchitecture.X86 | WindowsArchitecture.X64;
                app.GeneralInfo.Packager = Environment.ExpandEnvironmentVariables("%UserName%");
                return;
            }

            // Else it should be a Windows Installer Database

            MsiDataTable propertyTable = database.FindTable("Property");

            app.GeneralInfo.Name = propertyTable?.FindRows().Where("Property", "ProductName")
                .GetSingleResult()?["Value"].ValueAsString().Trim();
            app.GeneralInfo.Version = propertyTable?.FindRows().Where("Property", "ProductVersion")
                .GetSingleResult()?["Value"].ValueAsString().Trim();
            app.GeneralInfo.Publisher = propertyTable?.FindRows().Where("Property", "Manufacturer")
                .GetSingleResult()?["Value"].ValueAsString().Trim();
            // A Platform of "x64" gives X64 only and "Arm64" gives Arm64; any unlisted value, such
            // as "X64" in another case, allows x86 and x64.
            app.Deployment.Requirements.Architecture =
                ArchitectureMapping.TryGetValue(database.SummaryInfo.Platform, out WindowsArchitecture arch)
                    ? arch
                    : WindowsArchitecture.X86 | WindowsArchitecture.X64;
            app.GeneralInfo.Description = database.SummaryInfo.Comments;

            string productCode = propertyTable?.FindRows().Where("Property", "ProductCode")
                .GetSingleResult()?["Value"].ValueAsString().Trim();
            // For a transform the app file is the MST, so the command runs the base MSI by file
            // name and passes the MST through TRANSFORMS. Both are bare file names, so they must
            // sit in the same folder when the command runs.
            if (!database.IsTransform)
            {
                app.Deployment.CommandLines.InstallationCommandLine = $"msiexec.exe /i \"{app.FileName}\" /qn";
            }
            else
            {
                app.Deployment.CommandLines.InstallationCommandLine =
                    $"msiexec.exe /i \"{Path.GetFileName(database.MsiFilePath)}\" TRANSFORMS=\"{app.FileName}\" /qn";
            }

            // Without a product code, no uninstall command or detection rule is set; with one, the
            // rule passes when the installed version is at least the version read above.
            if (productCode.IsNotEmpty())
            {
                app.Deployment.CommandLines.UninstallationCommandLine = $"msiexec.exe /x \"{productCode}\" /qn";
                app.DetectionRules.Rules.Add(new SelraTix.Toolbox.UI.Detection.MsiDetectionRule(_dialogManager)
                {
                    ProductCode = productCode,
                    ProductVersion = app.GeneralInfo.Version,
                    ShouldCheckVersion = true,
                    SelectedOperator = "GreaterThanOrEqualTo",
                });
            }

            // A transform always takes the current user as packager; an MSI uses the summary
            // information's LastSavedBy and falls back to the current user when that is empty.
            string packagerUsername = Environment.ExpandEnvironmentVariables("%UserName%");
            if (!database.IsTransform)
            {
                packagerUsername = database.SummaryInfo.LastSavedBy;
                if (packagerUsername.IsEmpty())
                {
                    packagerUsername = Environment.ExpandEnvironmentVariables("%UserName%");
                }
            }

            // The publisher goes in the second parameter and the packager username in the third.
            app.GeneralInfo.Packager =
                IIntuneAppInitializer.ConvertDeveloperOrOwnerValue(_intunePackageTemplateSettings.PackagerValue,
                    app.GeneralInfo.Publisher, packagerUsername);
            app.GeneralInfo.Owner =
                IIntuneAppInitializer.ConvertDeveloperOrOwnerValue(_intunePackageTemplateSettings.OwnerValue,
                    app.GeneralInfo.Publisher, packagerUsername);
            app.GeneralInfo.InformationUrl = propertyTable?.FindRows().Where("Property", "ARPURLINFOABOUT")
                .GetSingleResult()?["Value"].ValueAsString().Trim();

            string logoName = propertyTable?.FindRows().Where("Property", "ARPPRODUCTICON")
                .GetSingleResult()?["Value"].ValueAsString();
            // ARPPRODUCTICON names a row of the Icon table whose Data column holds the icon; a
            // value that is not a stream leaves the logo unset.
            if (logoName.IsNotEmpty())
            {
                object iconData = database.FindTable("Icon")
                    ?.FindRows().Where("Name", logoName)
                    .GetSingleResult()?["Data"].Value;

                // Check if the object is a stream
                if (iconData is Stream iconStream)
                {
                    // Extract the icon as a stream
                    await using (iconStream)
                    {
                        // Extraction runs on the thread pool, and a null result leaves the logo
                        // unset. The extracted stream and the icon data stream are both disposed
                        // before the finally block closes the database.
                        await using MemoryStream? icon = await Task.Run(() =>
                            IconExtractor.ExtractIconAsStream(iconStream));
                        if (icon != null)
                        {
                            app.GeneralInfo.Logo = MemoryLogoSource.Create(icon.ToArray());
                        }

                        return;
                    }
                }
            }
        }
        finally
        {
            database.Close();
        }
    }
}
