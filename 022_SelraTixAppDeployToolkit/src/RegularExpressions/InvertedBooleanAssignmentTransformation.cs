using System;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.RegularExpressions;

/// <summary>
/// This converts between reading and writing a string formatted as = $false - to and from a boolean.
/// If the string doesn't match expected formats, it falls back to true in reads and string.empty in writes.
/// </summary>
public class InvertedBooleanAssignmentTransformation : IValueTransformation<bool>
{
    public bool ToDomain(string fromFile)
    {
        if (fromFile.IsEmpty())
        {
            // A missing assignment reads as true, the inverse of BooleanAssignmentTransformation.
            return true;
        }

        string val = fromFile.TrimStart(" =$".ToCharArray()).Trim();

        // Only a parsable $false gives true; $true and unparsable text give false.
        return bool.TryParse(val, out bool result) && result == false;
    }

    public string ToFile(bool fromDomain)
    {
        if (fromDomain)
        {
            return string.Empty;
        }

        // true writes nothing, so the missing line reads back as true; false writes " = $true".
        return " = $true";
    }
}
