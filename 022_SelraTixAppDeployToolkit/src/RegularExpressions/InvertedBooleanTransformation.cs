using System;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.RegularExpressions;

/// <summary>
/// This converts between reading and writing a string formatted as $false - to and from a boolean -
/// with the read value inverted because the grammar has a double negative. For instance:
/// ```$enabled = $true - to and from a boolean = false`.
/// If the string doesn't match expected formats, it falls back to true in reads.
/// </summary>
public class InvertedBooleanTransformation : IValueTransformation<bool>
{
    public bool ToDomain(string fromFile)
    {
        // Unparsable text and $false both read true; only $true reads false.
        return (bool.TryParse(fromFile.TrimStart('$'), out bool result) && result) == false;
    }

    public string ToFile(bool fromDomain)
    {
        // The domain value is negated before writing, so true is written as $false.
        return $"${(!fromDomain).ToString().ToLower()}";
    }
}
