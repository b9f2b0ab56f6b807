namespace BriroVex.Models
{
    /// <summary>
    /// When a captured node or item is shown (CapturedTreeVisibilityConverter): always, only while it
    /// is included, or only while it is excluded.
    /// </summary>
    public enum CapturedTreeVisibility
    {
        Visible,
        VisibleIfIncluded,
        VisibleIfExcluded
    }
}
