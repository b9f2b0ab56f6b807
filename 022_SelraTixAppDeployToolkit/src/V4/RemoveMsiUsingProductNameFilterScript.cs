/*
 * Holds one condition of an application filter: a property, a comparison and a value. The two maps
 * convert each match type to its PowerShell operator and back; the product-name script uses them
 * when splitting "$_.Property -op value" text and when writing it out again.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
namespace SelraTix.AppDeployToolkit.V4;

public class RemoveMsiUsingProductNameFilterScript
{
    public static readonly ImmutableDictionary<RemoveMsiUsingProductNameFilterMatchType, string> MatchTypeAsPowerShellOperator = new Dictionary<RemoveMsiUsingProductNameFilterMatchType, string>()
    {
        [RemoveMsiUsingProductNameFilterMatchType.Equals] = "-eq",
        [RemoveMsiUsingProductNameFilterMatchType.NotEquals] = "-ne",
        [RemoveMsiUsingProductNameFilterMatchType.Like] = "-like",
        [RemoveMsiUsingProductNameFilterMatchType.NotLike] = "-notlike",
        [RemoveMsiUsingProductNameFilterMatchType.Match] = "-match",
        [RemoveMsiUsingProductNameFilterMatchType.NotMatch] = "-notmatch",
    }.ToImmutableDictionary(entry => entry.Key, entry => entry.Value);

    /// <summary>
    /// Reverse map; building it depends on every operator string being distinct, since a repeated
    /// key would make ToImmutableDictionary throw.
    /// </summary>
    public static readonly ImmutableDictionary<string, RemoveMsiUsingProductNameFilterMatchType> PowerShellOperatorAsMatchType
        = MatchTypeAsPowerShellOperator.ToImmutableDictionary(entry => entry.Value, entry => entry.Key);

    /// <summary>
    /// Names must equal the property names written after "$_.", because parsing uses a
    /// case-sensitive Enum.TryParse and output writes the enum name.
    /// </summary>
    public enum RemoveMsiUsingProductNameFilterProperty
    {
        DisplayName,
        DisplayVersion,
        InstallDate,
        InstallLocation,
        InstallSource,
        Is64BitApplication,
        ProductCode,
        Publisher,
        UninstallString,
    }

    public enum RemoveMsiUsingProductNameFilterMatchType
    {
        Equals,
        NotEquals,
        Like,
        NotLike,
        Match,
        NotMatch,
    }

    /// <summary>
    /// All three are nullable, but the Simple-mode writer dereferences MatchType and Value with
    /// '!', so every filter in the list needs them set.
    /// </summary>
    RemoveMsiUsingProductNameFilterProperty? _property;
    RemoveMsiUsingProductNameFilterMatchType? _matchType;
    string? _value;

    public RemoveMsiUsingProductNameFilterProperty? Property
    {
        get => _property;
        set => _property = value;
    }
    public RemoveMsiUsingProductNameFilterMatchType? MatchType
    {
        get => _matchType;
        set => _matchType = value;
    }
    public string? Value
    {
        get => _value;
        set => _value = value;
    }
}
