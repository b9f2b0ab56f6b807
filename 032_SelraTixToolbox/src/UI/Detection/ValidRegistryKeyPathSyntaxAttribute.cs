using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace SelraTix.Toolbox.UI.Detection;

/// <summary>
/// Fails for a key path written in PowerShell drive form, with a colon after the hive name
/// ("HKLM:\Software\App"); Intune takes "HKLM\Software\App". Null and empty pass (Required
/// reports them).
/// </summary>
internal partial class ValidRegistryKeyPathSyntaxAttribute : ValidationAttribute
{
    public override bool IsValid(object? value)
    {
        return value is not string keyPath || !HiveWithColonRegex().IsMatch(keyPath);
    }

    [GeneratedRegex(@"^\s*HK[A-Z_]*:", RegexOptions.IgnoreCase)]
    private static partial Regex HiveWithColonRegex();
}
