/*
 * Holds the leaf fragment for one piece of script text, the region composite, and the pair a
 * text-line search returns.
 */
using SelraTix.AppDeployToolkit.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public class TextLineSearchMatch
{
    public CompositeTextFragment? CompositeOwner { get; set; }

    public TextFragment? TextLine { get; set; }
}

public class TextFragment(string line) : ITextFragment
{
    public string Text { get; set; } = line;

    public override string ToString()
    {
        return Text;
    }

    public static readonly TextFragment NewLine = new(Environment.NewLine);
}

public class RegionFragment(int depth) : CompositeTextFragment(depth)
{
    /// <summary>
    /// The name is read from the region's first child, the marker comment: '  #region Install Apps
    /// ' gives 'Install Apps'.
    /// </summary>
    public string RegionName => Children[0].Text.TrimStart()[RegionMarker.Length..].Trim();

    public static readonly string RegionMarker = "#region";

    public static readonly string EndRegionMarker = "#endregion";
}
