namespace BriroVex.Models
{
    /// <summary>
    /// A captured registry key. Written for its callers; it was missing from the code.
    /// </summary>
    public class CapturedRegistry : CapturedTreeNode<CapturedRegistry, CapturedRegistryValue>
    {
        public CapturedRegistry(string name)
            : base(name)
        {
        }
    }
}
