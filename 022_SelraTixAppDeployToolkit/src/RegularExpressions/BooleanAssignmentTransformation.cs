using System;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.RegularExpressions;

/// <summary>
/// This converts between reading and writing a string formatted as = $false - to and from a boolean.
/// If the string doesn't match expected formats, it falls back to false in reads and string.empty in writes.
/// </summary>
public class BooleanAssignmentTransformation : IValueTransformation<bool>
{
    public bool ToDomain(string fromFile)
    {
        if (fromFile.IsEmpty())
        {
            return false;
        }

        // Strips every leading space, '=' and '$', so " = $true" becomes "true"; anything that is
        // not a bool reads as false.
        string val = fromFile.TrimStart(" =$".ToCharArray()).Trim();
        
        return bool.TryParse(val, out bool result) && result;
    }

    public string ToFile(bool fromDomain)
    {
        if (fromDomain)
        {
            return " = $true";
        }

        // false is written as an empty string, so the assignment is dropped and reads back as
        // false.
        return string.Empty;
    }
}
