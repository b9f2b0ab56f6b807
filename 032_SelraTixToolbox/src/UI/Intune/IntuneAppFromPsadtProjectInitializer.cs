/*
 * Fills an IntuneApp from the PowerShell App Deployment Toolkit project in the folder that holds
 * the app's file. It reads the project's session variables, package info and detection data, then
 * sets general info, owner and packager, architecture, install and uninstall commands, logo,
 * categories and detection rules. Install commands and values for packager and owner come from the
 * injected template settings. Detection rules are added last, through MapDetectionRules, and are
 * appended to any rules the app already has.
 */
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;
using SelraTix.Intune.Config;
using SelraTix.Logging;
using SelraTix.Toolbox.UI.Detection;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Graph.Beta.Models;
using AdtDetection = SelraTix.AppDeployToolkit.Detection;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneAppFromPsadtProjectInitializer : IIntuneAppInitializer
{
    private readonly IIntunePackageTemplateSettings _intunePackageTemplateSettings;
    private readonly IDialogManager _dialogManager;

    public IntuneAppFromPsadtProjectInitializer(IDialogManager dialogManager, IIntunePackageTemplateSettings intunePackageTemplateSettings
        )
    {
        _intunePackageTemplateSettings = intunePackageTemplateSettings;
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// Opens the project on a worker thread through Task.Run, so the calling thread is not blocked
    /// while the project files are read. All later steps depend on the project that is returned.
    /// </summary>
    public async Task InitAsync(IntuneApp app)
    {
        var psadtDirectory = Path.GetDirectoryName(app.FullPath)!;

        var project = await Task.Run(() => AppDeployToolkitProject.Open(psadtDirectory));

        var sessionVariables = project.DeployApplicationPs1File.SessionVariables;

        app.GeneralInfo.Name = sessionVariables.AppName;
        app.GeneralInfo.Version = sessionVariables.AppVersion;
        app.GeneralInfo.Publisher = sessionVariables.AppVendor;

        // Packager and owner both pass their template value through the same converter, together
        // with the vendor and the script author, so the template decides which of those values is
        // used.
        app.GeneralInfo.Packager = IIntuneAppInitializer.ConvertDeveloperOrOwnerValue(
            _intunePackageTemplateSettings.PackagerValue, sessionVariables.AppVendor,
            sessionVariables.AppScriptAuthor);

        app.GeneralInfo.Owner = IIntuneAppInitializer.ConvertDeveloperOrOwnerValue(
            _intunePackageTemplateSettings.OwnerValue, sessionVariables.AppVendor,
            sessionVariables.AppScriptAuthor);

        // String.Equals is an exact, case-sensitive match, so "X64" or an empty value falls to the
        // last branch.
        if ("x64".Equals(sessionVariables.AppArchitecture))
        {
            app.Deployment.Requirements.Architecture = WindowsArchitecture.X64;
        }
        else if ("arm64".Equals(sessionVariables.AppArchitecture))
        {
            app.Deployment.Requirements.Architecture = WindowsArchitecture.Arm64;
        }
        else
        {
            // Any architecture other than exactly "x64" or "arm64" allows both x86 and x64,
            // combined as flags.
            app.Deployment.Requirements.Architecture = WindowsArchitecture.X86 | WindowsArchitecture.X64;
        }

        // Only a V3 project gets the v3 commands. Every other major version gets the v4 commands.
        if (project.MajorVersion == AdtVersion.V3)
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

        if (project.AppLogo != null)
        {
            app.GeneralInfo.Logo = MemoryLogoSource.Create(project.AppLogo.Source);
        }

        // Intune: The property "Description" does not allow a NULL value, therefore use description or app name & version.
        app.GeneralInfo.Description = project.PackageInfo.Description ??
                                      (app.GeneralInfo.Name + " " + app.GeneralInfo.Version);

        app.GeneralInfo.InformationUrl = project.PackageInfo.InformationUrl;

        app.AdditionalInformation.Notes = project.PackageInfo.Notes;

        // Categories change only when the package info lists some. Each existing category is then
        // selected when its display name exactly matches a listed name, and deselected otherwise.
        // Listed names with no matching category are ignored.
        if (project.PackageInfo.IntuneAppCategories.IsNotEmpty())
        {
            foreach (var category in app.GeneralInfo.Categories)
            {
                category.IsSelected = project.PackageInfo.IntuneAppCategories.Any(packageInfoCat => packageInfoCat == category.Category.DisplayName);
            }
        }


        MapDetectionRules(app, project);
    }

    /// <summary>
    /// Appends rules to the app's existing rule list and does not clear it first. A non-empty
    /// detection key adds a predefined key-exists registry rule first, and the package-info rules
    /// follow in their original order.
    /// </summary>
    private void MapDetectionRules(IntuneApp app, AppDeployToolkitProject project)
    {
        if (project.DetectionKey.IsNotEmpty())
        {
            app.DetectionRules.Rules.Add(new RegistryDetectionRule(_dialogManager)
            {
                KeyPath = project.DetectionKey,
                SelectedDetectionMethod = "KeyExists",
                SelectedOperator = "Equals",
                IsPredefinedDetection = true
            });
        }

        if (project.PackageInfo.DetectionRules.IsNotEmpty())
        {
            foreach (var detectionRule in project.PackageInfo.DetectionRules)
            {
                // Converts each toolkit rule into the matching UI rule type. An unrecognised rule
                // type yields null and is skipped, so it is dropped without an error.
                IAppDetectionRule? rule = detectionRule switch
                {
                    AdtDetection.MsiDetectionRule msi => new MsiDetectionRule(_dialogManager, msi),
                    AdtDetection.FileDetectionRule file => new FileDetectionRule(_dialogManager, file),
                    AdtDetection.RegistryDetectionRule reg => new RegistryDetectionRule(_dialogManager, reg),
                    AdtDetection.ScriptDetectionRule script => new ScriptDetectionRule(_dialogManager, script),
                    _ => null
                };

                if (rule != null)
                {
                    app.DetectionRules.Rules.Add(rule);
                }
            }
        }
    }
}
