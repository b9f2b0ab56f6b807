namespace BriroVex.Models
{
    /// <summary>
    /// A captured registry key.
    /// </summary>
    public class CapturedRegistry : CapturedTreeNode<CapturedRegistry, CapturedRegistryValue>
    {
        public CapturedRegistry(string name)
            : base(name)
        {
        }
    }
}
