using System;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.RegularExpressions;

/// <summary>
/// This converts between reading and writing a string formatted as $false - to and from a boolean.
/// If the string doesn't match expected formats, it falls back to false in reads.
/// </summary>
public class BooleanTransformation : IValueTransformation<bool>
{
    public bool ToDomain(string fromFile)
    {
        // Only leading '$' characters are removed; text such as "$yes" reads false. A null input
        // would throw here.
        return bool.TryParse(fromFile.TrimStart('$'), out bool result) && result;
    }

    public string ToFile(bool fromDomain)
    {
        // Writes $true or $false in lower case, which PowerShell requires for its automatic
        // variables.
        return $"${fromDomain.ToString().ToLower()}";
    }
}
