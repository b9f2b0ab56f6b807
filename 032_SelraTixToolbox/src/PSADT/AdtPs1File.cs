/*
 * Reads a PowerShell App Deployment Toolkit script from text and pulls out its app metadata and a
 * detection registry key, all inside the constructor, so every property is fixed once the object
 * is built. The metadata comes from the regexes of the given IAdtConfig, each taking capture group
 * 2 as the value. The key comes from the line right after a '## Master Wrapper detection' marker,
 * when that line is the config's Set- or Remove- registry command; otherwise DetectionKey stays
 * null.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace SelraTix.Toolbox.PSADT;

public class AdtPs1File
{
    public AdtPs1File(string psScript, IAdtConfig config)
    {
        AdtConfig = config;

        // We're using regex due to PS scripts being case-insensitive.
        AppName = RegexMatch(psScript, config.AppNameRegex, 2);
        AppVersion = RegexMatch(psScript, config.AppVersionRegex, 2);
        AppVendor = RegexMatch(psScript, config.AppVendorRegex, 2);
        AppScriptAuthor = RegexMatch(psScript, config.AppScriptAuthorRegex, 2);
        AppArch = RegexMatch(psScript, config.AppArchRegex, 2);

        // Read line by line until reaching wrapper detection section.
        using var reader = new StringReader(psScript);
        string line;
        bool inWrapperDetectionSection = false;
        while ((line = reader.ReadLine()) != null)
        {
            line = line.TrimStart();

            // First, figure out if we're in the wrapper detection section or not, as well as the position of line(s) of use.
            if (line.StartsWith("## Master Wrapper detection"))
            {
                inWrapperDetectionSection = true;
                continue;
            }

            if (!inWrapperDetectionSection)
            {
                continue;
            }

            // Check that line is relevant.
            if (line.StartsWith("Set-" + config.RegistryKeyCommand + " -Key", StringComparison.OrdinalIgnoreCase))
            {
                line = line.Substring(("Set-" + config.RegistryKeyCommand + " -Key").Length);
            }
            else if (line.StartsWith("Remove-" + config.RegistryKeyCommand + " -Key", StringComparison.OrdinalIgnoreCase))
            {
                line = line.Substring(("Remove-" + config.RegistryKeyCommand + " -Key").Length);
            }
            else
            {
                // Any other line, blank ones included, ends the search, so the registry command
                // must directly follow the marker.
                break;
            }

            // Example: Set-RegistryKey -Key "HKLM:\Software\Wrapper" leaves
            // HKLM:\Software\Wrapper.
            DetectionKey = line.Trim().Trim('"').Trim();
            break;
        }
    }

    public IAdtConfig AdtConfig { get; }

    public string AppName { get; }

    public string AppVersion { get; }

    public string AppVendor { get; }

    public string AppScriptAuthor { get; }

    public string AppArch { get; }

    public string DetectionKey { get; }

    private static string RegexMatch(string input, string pattern, int group)
    {
        var match = Regex.Match(input, pattern, RegexOptions.IgnoreCase);
        // No match, or a pattern with too few groups, yields null instead of throwing.
        if (match.Success && match.Groups.Count > group)
        {
            return match.Groups[group].Value;
        }

        return null;
    }
}
