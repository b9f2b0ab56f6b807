namespace BriroVex.Models
{
    /// <summary>
    /// A node of a captured tree seen without its item type (CapturedTreeViewSelectionBehavior walks the
    /// parents). Written for its callers; it was missing from the code.
    /// </summary>
    public interface ICapturedTreeNodeBase
    {
        ICapturedTreeNodeBase Parent { get; }
    }
}
