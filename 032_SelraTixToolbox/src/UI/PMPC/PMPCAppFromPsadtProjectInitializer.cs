/*
 * Fills a PMPC app's general, deployment and detection fields from the PowerShell App Deployment
 * Toolkit project in the directory of the app's file. The project is opened on a worker thread,
 * and its session variables and package info are then copied onto the app. The list of processes
 * to close is parsed from PowerShell array text into executable names.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SelraTix.AppDeployToolkit;
using pmpc.appcatbroker.client;

namespace SelraTix.Toolbox.UI.PMPC;

internal partial class PMPCAppFromPsadtProjectInitializer : IPMPCAppInitializer
{
    public async Task InitAsync(PMPCApp app)
    {
        var psadtDirectory = Path.GetDirectoryName(app.FullPath!)!;
        var project = await Task.Run(() => AppDeployToolkitProject.Open(psadtDirectory));
        var sessionVariables = project.DeployApplicationPs1File.SessionVariables;

        app.GeneralInfo.Name = sessionVariables.AppName;
        app.GeneralInfo.Vendor = sessionVariables.AppVendor;
        // The language is lower-cased before the key lookup, and a null language goes through
        // unchanged.
        app.GeneralInfo.Language = app.GeneralInfo.GetLanguageKeyOrDefault(sessionVariables.AppLanguage?.ToLower());
        app.Deployment.InstallContext = InstallationBehavior.System;
        // Only the exact, case-sensitive text "x64" selects x64, so "X64", a null value or any
        // other value falls back to x86.
        if ("x64".Equals(sessionVariables.AppArchitecture))
        {
            app.Deployment.Architecture = RequirementArchitecture.x64;
        }
        else
        {
            app.Deployment.Architecture = RequirementArchitecture.x86;
        }

        // Toolkit major version 3 uses the older launcher name, and every other version uses the
        // newer one.
        if (project.MajorVersion == AdtVersion.V3)
        {
            app.Deployment.PrimaryInstallerFile = "Deploy-Application.exe";
        }
        else
        {
            app.Deployment.PrimaryInstallerFile = "Invoke-AppDeployToolkit.exe";
        }
        app.Deployment.SilentInstallParams = "-DeploymentType Install";
        
        app.Detection.Version = sessionVariables.AppVersion;

        app.Deployment.ConflictingProcesses = ExtractConflictingProcesses(project);

        if (project.AppLogo is not null)
        {
            app.GeneralInfo.Logo = MemoryLogoSource.Create(project.AppLogo.Source);
        }

        // Without a package description, one is built from name and version, e.g. "MyApp 1.2".
        app.GeneralInfo.Description = project.PackageInfo.Description ?? $"{app.GeneralInfo.Name} {app.Detection.Version}";
        app.GeneralInfo.InformationUrl = project.PackageInfo.InformationUrl;
        app.AdditionalInformation.Notes = project.PackageInfo.Notes;
    }

    private static string[] ExtractConflictingProcesses(AppDeployToolkitProject project)
    {
        // V41 session variables carry the process list directly, and other projects take it from
        // the welcome-prompt command in the pre-install section, which may be absent.
        if (project.DeployApplicationPs1File.SessionVariables is AppDeployToolkit.V41.AdtSessionVariables sessionVariables)
        {
            return ExtractProcessNames(sessionVariables.AppProcessesToCloseAsString);
        }

        return ExtractProcessNames(project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand?.ProcessesToClose);
    }

    private static string[]? ExtractProcessNames(string? value)
    {
        // Blank text, or the literals "", '', @() and @{}, yield null rather than an empty array.
        if (string.IsNullOrWhiteSpace(value))
        {
            return null!;
        }

        if (value is "\"\"" or "''" or "@()" or "@{}")
        {
            return null!;
        }

        // AdtSessionVariables stores PowerShell array syntax as a user-friendly string.
        value = ArrayStartRegex().Replace(value, string.Empty);
        value = EndBracketRegex().Replace(value, string.Empty);
        // Removes Description = value pairs up to the next comma or closing brace, so their quoted
        // text is not picked up as a process name.
        value = DescriptionRegex().Replace(value, string.Empty);

        const string processNamePattern = """
            (?:
                # Match quoted strings
                (['"])(?<name>(?:(?!\1).)+)\1
                |
                # Match hashtable Name values
                @\{\s*Name\s*=\s*(['"])(?<name>(?:(?!\3).)+)\3[^}]*\}
            )
            """;

        var matches = Regex.Matches(value, processNamePattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

        var names = new List<string>();

        // Example: "@('notepad', \"chrome\")" loses its @( and ) and then yields notepad.exe and
        // chrome.exe.
        foreach (Match match in matches)
        {
            var name = match.Groups["name"].Value;

            if (!string.IsNullOrWhiteSpace(name))
            {
                names.Add(name + ".exe");
            }
        }

        // Distinct uses the default case-sensitive comparison, so "Notepad" and "notepad" both
        // remain.
        return [.. names.Distinct()];
    }

    [GeneratedRegex(@"^\s*@\(\s*")]
    private static partial Regex ArrayStartRegex();

    [GeneratedRegex(@"\s*\)\s*$")]
    private static partial Regex EndBracketRegex();

    [GeneratedRegex(@"Description\s?=\s?[^,\}]+")]
    private static partial Regex DescriptionRegex();
}
