/*
 * Fills an Intune app from a .intunewin package. The package is opened and decoded to a zip
 * archive, and its deployment script is looked for under the version 3 layout and then the version
 * 4 layout. The layout that is left selected then decides where the logo, package-info,
 * description, notes and detection-script entries are looked up. Script session variables and
 * template settings supply the general info, architecture, commands and a registry rule.
 * ReadPackageInfo supplies the description, URL, notes, categories and further detection rules.
 * The decoded package is cleaned up in a finally block once the archive work ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using SelraTix.AppDeployToolkit;
using SelraTix.AppDeployToolkit.Detection;
using SelraTix.Commons;
using SelraTix.Intune;
using SelraTix.Intune.Config;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Graph.Beta.Models;

namespace SelraTix.Toolbox.UI.Intune;

/// <summary>
/// Implements the app initializer contract for .intunewin files, using template settings for
/// commands and packager/owner tokens and passing the dialog manager into every detection rule it
/// creates.
/// </summary>
internal class IntuneAppFromIntuneWinFileInitializer : IIntuneAppInitializer
{
    public IntuneAppFromIntuneWinFileInitializer(IDialogManager dialogManager,
        IIntunePackageTemplateSettings intunePackageTemplateSettings)
    {
        _dialogManager = dialogManager;
        _intunePackageTemplateSettings = intunePackageTemplateSettings;
    }

    private readonly IIntunePackageTemplateSettings _intunePackageTemplateSettings;
    private readonly IDialogManager _dialogManager;

    public async Task InitAsync(IntuneApp app)
    {
        // Opening and decoding run on the thread pool so the calling thread stays free; Decode
        // returns the path of the decoded file, which is read below as a zip archive.
        IntunewinFile intunewinFile = await Task.Run(() => IntunewinFile.Open(app.FullPath));
        string decodedFile = await Task.Run(() => intunewinFile.Decode());
        // The try covers all archive work, so Cleanup runs after the decoded file is read, whether
        // the reads succeed or throw.
        try
        {
            var zipArchive = await Task.Run(() => ZipFile.OpenRead(decodedFile));
            using (zipArchive)
            {
                // The lambda below may replace this with the version 4 layout. Because the
                // variable is captured, that replacement is what the logo, package-info and
                // detection-script lookups use afterwards. If neither script is found, the
                // variable is left at the version 4 layout.
                IAdtFilesAndFolders filesAndFolders = new AdtV3FilesAndFolders();
                DeployApplicationPs1File deployApplicationPs1File = await Task.Run<DeployApplicationPs1File>(() =>
                {
                    // The script path is looked up only as given, without the slash-converted
                    // retry that GetEntry performs.
                    ZipArchiveEntry scriptEntry = zipArchive.GetEntry(filesAndFolders.ADTScriptRelativePath);
                    if (scriptEntry != null)
                    {
                        return new AppDeployToolkit.V3.DeployApplicationPs1File(ReadEntryAsString(scriptEntry));
                    }

                    filesAndFolders = new AdtV4FilesAndFolders();
                    scriptEntry = zipArchive.GetEntry(filesAndFolders.ADTScriptRelativePath);
                    return scriptEntry != null
                        ? new AppDeployToolkit.V41.DeployApplicationPs1File(ReadEntryAsString(scriptEntry))
                        : null;
                });

                // A null script means neither layout matched; name, version, commands and
                // architecture are then left untouched, and only the logo and package-info steps
                // run.
                if (deployApplicationPs1File != null)
                {
                    IAdtSessionVariables variables = deployApplicationPs1File.SessionVariables;
                    app.GeneralInfo.Name = variables.AppName;
                    app.GeneralInfo.Version = variables.AppVersion;
                    app.GeneralInfo.Publisher = variables.AppVendor;
                    // The vendor is passed as publisher and the script author as author, so a
                    // template value of "PSADTAuthor" becomes the script's author while a literal
                    // name is kept as it is.
                    app.GeneralInfo.Packager =
                        ConvertDeveloperOrOwnerValue(_intunePackageTemplateSettings.PackagerValue,
                            variables.AppVendor, variables.AppScriptAuthor);
                    app.GeneralInfo.Owner = ConvertDeveloperOrOwnerValue(
                        _intunePackageTemplateSettings.OwnerValue, variables.AppVendor,
                        variables.AppScriptAuthor);
                    // These are case-sensitive matches: only "x64" or "arm64" pick a single
                    // architecture, and anything else ("X64", "x86" or null) allows both x86 and
                    // x64.
                    if ("x64".Equals(variables.AppArchitecture))
                    {
                        app.Deployment.Requirements.Architecture = WindowsArchitecture.X64;
                    }
                    else if ("arm64".Equals(variables.AppArchitecture))
                    {
                        app.Deployment.Requirements.Architecture = WindowsArchitecture.Arm64;
                    }
                    else
                    {
                        app.Deployment.Requirements.Architecture = WindowsArchitecture.X86 | WindowsArchitecture.X64;
                    }

                    // The concrete script type, not the layout variable, picks which pair of
                    // command templates is used.
                    if (deployApplicationPs1File is AppDeployToolkit.V3.DeployApplicationPs1File)
                    {
                        app.Deployment.CommandLines.InstallationCommandLine =
                            _intunePackageTemplateSettings.PSADTv3InstallCommand;
                        app.Deployment.CommandLines.UninstallationCommandLine =
                            _intunePackageTemplateSettings.PSADTv3UninstallCommand;
                    }
                    else
                    {
                        app.Deployment.CommandLines.InstallationCommandLine =
                            _intunePackageTemplateSettings.PSADTv4InstallCommand;
                        app.Deployment.CommandLines.UninstallationCommandLine =
                            _intunePackageTemplateSettings.PSADTv4UninstallCommand;
                    }

                    // The null-conditional chain yields null when the script has no post-install
                    // section or detection command, so no key is read in that case.
                    string detectionKey = deployApplicationPs1File.PostInstall?.AppDetectionCommand?.DetectionKey;
                    if (detectionKey.IsNotEmpty())
                    {
                        // The key becomes a predefined registry rule that only checks that the key
                        // exists; it is added before any rules that come from package info.
                        app.DetectionRules.Rules.Add(new SelraTix.Toolbox.UI.Detection.RegistryDetectionRule(_dialogManager)
                        {
                            KeyPath = detectionKey,
                            SelectedDetectionMethod = "KeyExists",
                            SelectedOperator = "Equals",
                            IsPredefinedDetection = true,
                        });
                    }
                }

                // The logo is looked up in the selected layout and copied fully into a byte array
                // before the archive is disposed at the end of the using block.
                byte[] bytes = await Task.Run(() =>
                {
                    ZipArchiveEntry logoEntry = GetEntry(zipArchive, filesAndFolders.AppLogoRelativePath);
                    if (logoEntry == null)
                    {
                        return null;
                    }

                    using var memory = new MemoryStream();
                    using Stream entryStream = logoEntry.Open();
                    entryStream.CopyTo(memory);
                    return memory.ToArray();
                });
                if (bytes != null)
                {
                    app.GeneralInfo.Logo = MemoryLogoSource.Create(bytes);
                }

                PackageInfo packageInfo = await Task.Run(() => ReadPackageInfo(zipArchive, filesAndFolders));
                // When package info has no description, name and version are joined with a space:
                // "Foo" and "2.1" give "Foo 2.1", and a null name gives " 2.1".
                app.GeneralInfo.Description =
                    packageInfo.Description ?? (app.GeneralInfo.Name + " " + app.GeneralInfo.Version);
                app.GeneralInfo.InformationUrl = packageInfo.InformationUrl;
                app.AdditionalInformation.Notes = packageInfo.Notes;
                // When categories are listed, every existing category's selection is overwritten:
                // it is selected only if its display name equals one listed entry exactly, and
                // cleared otherwise.
                if (packageInfo.IntuneAppCategories.IsNotEmpty())
                {
                    foreach (SelectableMobileAppCategory category in app.GeneralInfo.Categories)
                    {
                        category.IsSelected = packageInfo.IntuneAppCategories.Any(packageInfoCat =>
                            packageInfoCat == category.Category.DisplayName);
                    }
                }

                // Without package-info detection rules the method returns here; the using and
                // finally blocks still dispose the archive and clean up the package.
                if (!packageInfo.DetectionRules.IsNotEmpty())
                {
                    return;
                }

                foreach (IAppDetectionRule appDetectionRule in packageInfo.DetectionRules)
                {
                    SelraTix.Toolbox.UI.Detection.IAppDetectionRule detectionRule;
                    // Each toolkit detection rule is wrapped in the UI rule type of the same kind,
                    // together with the dialog manager; a rule of any other type is skipped.
                    switch (appDetectionRule)
                    {
                        case MsiDetectionRule msiDetectionRule:
                            detectionRule = new SelraTix.Toolbox.UI.Detection.MsiDetectionRule(_dialogManager,
                                msiDetectionRule);
                            break;
                        case AppDeployToolkit.Detection.FileDetectionRule fileDetectionRule:
                            detectionRule = new SelraTix.Toolbox.UI.Detection.FileDetectionRule(_dialogManager,
                                fileDetectionRule);
                            break;
                        case AppDeployToolkit.Detection.RegistryDetectionRule registryDetectionRule:
                            detectionRule = new SelraTix.Toolbox.UI.Detection.RegistryDetectionRule(_dialogManager,
                                registryDetectionRule);
                            break;
                        case AppDeployToolkit.Detection.ScriptDetectionRule scriptDetectionRule:
                            detectionRule = new SelraTix.Toolbox.UI.Detection.ScriptDetectionRule(_dialogManager,
                                scriptDetectionRule);
                            break;
                        default:
                            detectionRule = null;
                            break;
                    }

                    if (detectionRule != null)
                    {
                        app.DetectionRules.Rules.Add(detectionRule);
                    }
                }
            }
        }
        finally
        {
            intunewinFile.Cleanup();
        }
    }

    /// <summary>
    /// Maps a template token to a value. "CurrentUserName" expands %UserName%, which is left as the
    /// literal text if the variable is undefined. "PSADTAuthor" returns the script author, and
    /// "PSADTPublisher" returns the publisher. Any other value, including null, is returned
    /// unchanged as a fixed name.
    /// </summary>
    private static string ConvertDeveloperOrOwnerValue(string configValue,
        string publisher = null, string appScriptAuthor = null)
    {
        return configValue switch
        {
            "CurrentUserName" => Environment.ExpandEnvironmentVariables("%UserName%"),
            "PSADTAuthor" => appScriptAuthor,
            "PSADTPublisher" => publisher,
            _ => configValue
        };
    }

    /// <summary>
    /// Reads the whole entry as text; StreamReader honours a byte-order mark and otherwise decodes
    /// UTF-8.
    /// </summary>
    private static string ReadEntryAsString(ZipArchiveEntry entry)
    {
        using Stream entryStream = entry.Open();
        using var reader = new StreamReader(entryStream);
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Tries the layout path as stored, then with backslashes turned into forward slashes, so
    /// "Files\\logo.png" is retried as "Files/logo.png" for archives that use either separator.
    /// </summary>
    private static ZipArchiveEntry GetEntry(ZipArchive archive, string relativePath)
    {
        return archive.GetEntry(relativePath) ?? archive.GetEntry(relativePath.Replace('\\', '/'));
    }

    /// <summary>
    /// Builds package info from a serialized support file, or else from separate description and
    /// notes files. It then merges in a detection script if one is packaged. The result is never
    /// null.
    /// </summary>
    private static PackageInfo ReadPackageInfo(ZipArchive zipArchive, IAdtFilesAndFolders filesAndFolders)
    {
        PackageInfo packageInfo;

        ZipArchiveEntry packageInfoEntry = GetEntry(zipArchive, filesAndFolders.PackageInfoSupportFileRelativePath);
        // When the serialized file exists, the separate description and notes files are not read
        // at all.
        if (packageInfoEntry != null)
        {
            using Stream entryStream = packageInfoEntry.Open();
            packageInfo = PackageInfoSerializer.Deserialize(entryStream);
        }
        else
        {
            packageInfo = new PackageInfo();

            ZipArchiveEntry intuneAppDescriptionEntry = GetEntry(zipArchive, filesAndFolders.DescriptionSupportFileRelativePath);
            if (intuneAppDescriptionEntry != null)
            {
                // Only Environment.NewLine sequences become spaces, so on Windows a lone "\n" in
                // the file stays in the description.
                packageInfo.Description = ReadEntryAsString(intuneAppDescriptionEntry)
                    ?.Replace(Environment.NewLine, " ");
            }

            ZipArchiveEntry intuneAppNotesEntry = GetEntry(zipArchive, filesAndFolders.NotesSupportFileRelativePath);
            if (intuneAppNotesEntry != null)
            {
                packageInfo.Notes = ReadEntryAsString(intuneAppNotesEntry);
            }
        }

        ZipArchiveEntry detectionScriptEntry =
            GetEntry(zipArchive, filesAndFolders.DetectionScriptSupportFileRelativePath);
        if (detectionScriptEntry != null)
        {
            // Try to read the detection script content by extracting it to a temp file,
            // and read the detection script signature status (whether the script is signed or not)
            bool signed;
            string detectionScriptContent = null;
            string tempFilePath = AppTempDirManager.GetTempFilePath();
            // The temp path gets a .ps1 extension, replacing whatever extension it had.
            tempFilePath = Path.ChangeExtension(tempFilePath, ".ps1");
            try
            {
                // ExtractToFile does not overwrite, so an existing file at the temp path throws
                // here like any other failure. In that case the content stays null and no script
                // rule is added. If reading succeeds but the certificate step throws, the content
                // is kept and the script counts as unsigned.
                detectionScriptEntry.ExtractToFile(tempFilePath);
                detectionScriptContent = File.ReadAllText(tempFilePath);

                // Constructing a certificate from the file succeeds only when a signer certificate
                // can be read from it, so success counts as signed; the certificate serves only as
                // a probe and is disposed at once.
                var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(tempFilePath);
                cert.Dispose();
                signed = true;
            }
            catch
            {
                signed = false;
            }
            finally
            {
                try
                {
                    // Deletion failures are swallowed so a leftover temp file cannot fail the
                    // import.
                    File.Delete(tempFilePath);
                }
                catch
                {
                    // ignore
                }
            }

            if (detectionScriptContent.IsNotEmpty())
            {
                // Update the existing script detection rule or create a new one.
                ScriptDetectionRule scriptDetectionRule;
                // Deserialized info may have no rule list, so one is created before a rule can be
                // added.
                packageInfo.DetectionRules ??= new List<IAppDetectionRule>();
                scriptDetectionRule = packageInfo.DetectionRules.OfType<ScriptDetectionRule>().FirstOrDefault();
                // An existing script rule only gets its script text replaced, and its
                // signature-check flag stays as deserialized. A new rule enforces the signature
                // check only when the script probed as signed, and it is marked as not 32-bit.
                if (scriptDetectionRule != null)
                {
                    scriptDetectionRule.DetectionScript = detectionScriptContent;
                }
                else
                {
                    packageInfo.DetectionRules.Add(new ScriptDetectionRule
                    {
                        EnforceSignatureCheck = signed,
                        Is32bit = false,
                        DetectionScript = detectionScriptContent,
                    });
                }
            }
        }

        return packageInfo;
    }
}
