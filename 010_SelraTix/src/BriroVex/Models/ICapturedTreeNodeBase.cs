namespace BriroVex.Models
{
    /// <summary>
    /// A node of a captured tree seen without its item type (CapturedTreeViewSelectionBehavior walks the
    /// parents).
    /// </summary>
    public interface ICapturedTreeNodeBase
    {
        ICapturedTreeNodeBase Parent { get; }
    }
}
