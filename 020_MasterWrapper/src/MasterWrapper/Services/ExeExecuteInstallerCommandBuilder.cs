/*
 * Builds PowerShell App Deploy Toolkit commands that run an .exe installer, in the
 * Start-ADTProcess form for AdtVersion.V4 and the Execute-Process form otherwise. Commands built
 * from a raw path embed only the file name. On the install path of a licensed setup, the file is
 * first scanned for installer-framework markers to supply silent switches. Commands built from a
 * MainAction use the path and arguments it carries, quoting each one separately.
 */
using System.Buffers;
using System.Collections.Immutable;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using SelraTix.Commons;
using SelraTix.Database.Services;
using SelraTix.Licensing;
using MasterWrapper.UI.Helpers;

namespace MasterWrapper.Services;

internal partial class ExeExecuteInstallerCommandBuilder(LicenseManager licenseManager) : IExecuteInstallerCommandBuilder
{
    /// <summary>
    /// Marker regexes paired with the silent switches to use when they match. Order matters: within
    /// a chunk, the first entry that matches wins.
    /// </summary>
    private static readonly ImmutableArray<(Regex Pattern, string SilentSetting)> InstallerPatterns =
    [
        (InnoSetupRegex(), "/SP- /VERYSILENT /SUPPRESSMSGBOXES /NORESTART /ALLUSERS"),
        (AdvancedInstallerRegex(), "/exenoui /quiet /norestart"),
        (Install4jRegex(), "-q -Dinstall4j.suppressUnattendedReboot=true"),
        (InstallBuilderRegex(), "--mode unattended --unattendedmodeui none"),
        (InstallShieldRegex(), ""),
        (InstallShieldMSIRegex(), "/S /V/quiet /V/norestart"),
        (SetupFactoryRegex(), "/S"),
        (NsisRegex(), "/S"),
        (SquirrelRegex(), "--silent"),
        (WixRegex(), "/quiet /norestart"),
    ];

    /// <summary>
    /// This is also the size of each chunk that DetectInstallerType decodes and matches on its own.
    /// </summary>
    private const int BufferSize = 65536;
    /// <summary>
    /// DoBuildCommand detects arguments only when a license object is returned.
    /// </summary>
    public bool IsLicensed => licenseManager.GetLicense() is not null;

    /// <summary>
    /// Only this overload scans the file; the uninstall and repair overloads embed an empty
    /// argument string.
    /// </summary>
    public string BuildInstallCommand(string filePath, AdtVersion version)
        => DoBuildCommand(filePath, version, detectArguments: true);

    public string BuildUninstallCommand(string filePath, AdtVersion version)
        => DoBuildCommand(filePath, version);

    public string BuildRepairCommand(string filePath, AdtVersion version)
        => DoBuildCommand(filePath, version);

    public string BuildInstallCommand(MainAction action, AdtVersion version)
        => DoBuildCommand(action, version);

    public string BuildUninstallCommand(MainAction action, AdtVersion version)
        => DoBuildCommand(action, version);

    public string BuildRepairCommand(MainAction action, AdtVersion version)
        => DoBuildCommand(action, version);

    public string SupportedFileExtension() => ".exe";

    public bool RequiresDatabase() => false;

    /// <summary>
    /// Reads the file from start to end in 64 KB chunks and decodes each one as ASCII. Every chunk
    /// is tested against all patterns in table order, and the switches of the first match are
    /// returned. If nothing matches by end of file, the result is an empty string. An InstallShield
    /// match also gives an empty string, but it ends the scan early.
    /// </summary>
    private static string DetectInstallerType(string exePath)
    {
        using var fs = new FileStream(exePath, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, FileOptions.SequentialScan);
        var buffer = new byte[BufferSize];

        for (int bytesRead; (bytesRead = fs.Read(buffer, 0, BufferSize)) > 0;)
        {
            string chunk = Encoding.ASCII.GetString(buffer, 0, bytesRead);

            foreach (var (pattern, silent) in InstallerPatterns)
            {
                if (pattern.IsMatch(chunk))
                    return silent;
            }
        }

        return string.Empty;
    }

    [GeneratedRegex("Inno Setup", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex InnoSetupRegex();

    [GeneratedRegex("AI_SETUPEXEPATH", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex AdvancedInstallerRegex();

    [GeneratedRegex("INSTALL4J_EXEDIR", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex Install4jRegex();

    [GeneratedRegex("<description>BitRock Installer</description>", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex InstallBuilderRegex();

    [GeneratedRegex("<description>InstallShield.Setup</description>", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex InstallShieldRegex();

    [GeneratedRegex(@"InstallShield.+setup.+ex", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex InstallShieldMSIRegex();

    [GeneratedRegex("<description>Setup Factory Run-time</description>", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex SetupFactoryRegex();

    [GeneratedRegex(@"<description>Nullsoft Install System .*</description>", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex NsisRegex();

    [GeneratedRegex(@"Squirrel\\.*\Setup\.pdb", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex SquirrelRegex();

    [GeneratedRegex(@"<description>WiX Toolset Bootstrapper.*</description>", RegexOptions.Compiled | RegexOptions.IgnoreCase)]
    private static partial Regex WixRegex();

    /// <summary>
    /// Only the file name is kept, in single quotes with each ' doubled, so "App's Setup.exe"
    /// becomes 'App''s Setup.exe'. Arguments always go in double quotes, even when empty, giving
    /// -ArgumentList "".
    /// </summary>
    private string DoBuildCommand(string filePathArg, AdtVersion version, bool detectArguments = false)
    {
        string fileName = Path.GetFileName(filePathArg)?.Replace("'", "''");
        string args = string.Empty;

        if (detectArguments && this.IsLicensed)
        {
            args = DetectInstallerType(filePathArg);
        }

        return version == AdtVersion.V4
            ? $"Start-ADTProcess -FilePath '{fileName}' -ArgumentList \"{args}\""
            : $"Execute-Process -Path '{fileName}' -Parameters \"{args}\"";
    }

    /// <summary>
    /// Path and arguments pass through EscapeString and ReplacePathVariables first. A value
    /// containing $ is wrapped in double quotes so PowerShell can expand the variable. Arguments
    /// also take double quotes when they contain a double quote; otherwise single quotes are used.
    /// Null or whitespace arguments leave the argument parameter out entirely.
    /// </summary>
    private string DoBuildCommand(MainAction action, AdtVersion version)
    {
        string filePath = ScriptUtils.EscapeString(action.FilePath, "\"").ReplacePathVariables();
        string filePathWrapper = filePath?.Contains('$') == true ? "\"" : "'";
        string arg = ScriptUtils.EscapeString(action.Arguments, "\"").ReplacePathVariables();
        string argWrapper = arg?.Contains('$') == true || arg?.Contains('"') == true ? "\"" : "'";
        var hasArgs = !string.IsNullOrWhiteSpace(arg);
        if (version == AdtVersion.V4)
        {
            var command = "Start-ADTProcess -FilePath " + ScriptUtils.EncloseString(filePath, filePathWrapper);
            if (hasArgs)
                command += " -ArgumentList " + ScriptUtils.EncloseString(arg, argWrapper);
            return command;
        }
        else
        {
            var command = "Execute-Process -Path " + ScriptUtils.EncloseString(filePath, filePathWrapper);
            if (hasArgs)
                command += " -Parameters " + ScriptUtils.EncloseString(arg, argWrapper);
            return command;
        }
    }
}
