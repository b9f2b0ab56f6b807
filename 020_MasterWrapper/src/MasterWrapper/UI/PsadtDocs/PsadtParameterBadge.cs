/*
 * Immutable pair of badge text and an optional tooltip, which stays null when none is given.
 */
namespace MasterWrapper.UI.PsadtDocs;

internal class PsadtParameterBadge
{
    public PsadtParameterBadge(string text, string? toolTip = null)
    {
        Text = text;
        ToolTip = toolTip;
    }

    public string Text { get; }

    public string? ToolTip { get; }
}
