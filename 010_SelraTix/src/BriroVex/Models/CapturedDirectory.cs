namespace BriroVex.Models
{
    /// <summary>
    /// A captured folder. Written for its callers; it was missing from the code.
    /// </summary>
    public class CapturedDirectory : CapturedTreeNode<CapturedDirectory, CapturedFile>
    {
        public CapturedDirectory(string name)
            : base(name)
        {
        }
    }
}
