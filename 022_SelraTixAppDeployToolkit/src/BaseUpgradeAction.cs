/*
 * Wraps a #region ... #endregion block of a script as one upgrade action. The first constructor
 * creates an empty region at a nesting level, and the second adopts a parsed region, taking its
 * name from the first child's text after #region. BuildFragment clears the region and rebuilds it
 * as header, newline, subclass contents, newline and footer, so subclasses only append their own
 * lines. The shared parsers pull product name and version values out of text.
 */
using System;
using SelraTix.AppDeployToolkit.RegularExpressions;

namespace SelraTix.AppDeployToolkit;

public abstract class BaseUpgradeAction
        : IUpgradeAction
{
    /// <summary>
    /// Captures the text after ProductName: up to the first semicolon; ProductName: Foo App; gives
    /// Foo App.
    /// </summary>
    public static readonly RegexGroupParser<String> ProductNameParser = new(@"ProductName:\s*(.*?);", [1], null);

    /// <summary>
    /// Group 2 is empty when only whitespace follows on the line; ProductVersion: 1.2.3 gives
    /// 1.2.3.
    /// </summary>
    public static readonly RegexGroupParser<String> ProductVersionParser = new(@"ProductVersion:(\s*?(?=\r|\n)|\s*(.*[^\r\n]))", [2], null);

    private readonly String _regionName;

    private readonly RegionFragment _region;

    private readonly String _leftPadding;

    protected abstract void BuildFragmentContents();

    public BaseUpgradeAction(String name, int level)
    {
        _leftPadding = ScriptUtils.CalculatePadding(level);
        _regionName = name;
        _region = new RegionFragment(level);
        _region.Children.Add(new TextFragment(_leftPadding + "#region " + name));
        _region.Children.Add(TextFragment.NewLine);
        _region.Children.Add(new TextFragment(_leftPadding + "#endregion"));
    }

    public BaseUpgradeAction(RegionFragment region)
    {
        _regionName = region.Children[0].Text.Trim()["#region".Length..].TrimStart();
        _region = region;
        _leftPadding = ScriptUtils.CalculatePadding(region.Depth);
    }

    public RegionFragment Fragment => _region;

    public string LeftPadding => _leftPadding;

    public void BuildFragment()
    {
        Fragment.Children.Clear();
        Fragment.Children.Add(new TextFragment(LeftPadding + "#region " + _regionName));
        Fragment.Children.Add(TextFragment.NewLine);
        // Subclass output lands between the header and the closing newline and footer.
        this.BuildFragmentContents();
        Fragment.Children.Add(TextFragment.NewLine);
        Fragment.Children.Add(new TextFragment(LeftPadding + "#endregion"));
    }

    /// <summary>
    /// Removes one pair of matching outer quotes and unescapes that quote character; values shorter
    /// than two characters or not quoted come back unchanged.
    /// </summary>
    protected static string? UnEscapeParameter(string? value)
    {
        if (value != null && value.Length >= 2)
        {
            if (value.StartsWith('"') && value.EndsWith('"'))
            {
                return value[1..^1].UnEscapeString("\"");
            }
            else if (value.StartsWith('\'') && value.EndsWith('\''))
            {
                return value[1..^1].UnEscapeString("'");
            }
        }

        return value;
    }
}
